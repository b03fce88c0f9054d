/*
 * Numbers the custom form tabs for each item type and names the kinds of tab. From Applications
 * through DeploymentUnit, each group starts at a multiple of ten and each value equals that start
 * plus the matching CustomFromBaseTypes offset. For example, UserMigrationConnectors is 23, which
 * is 20 plus Connectors 3.
 */
namespace RalreLia.Shared.Project.CustomForms
{

    public enum CustomFormEnum
    {
        ExtensionConnectorSettings = 1,
        ExtensionServicingSettings = 2,
        ExtensionPluginSettings = 3,
        ExtensionCustomSettings = 4,

        //Applications
        ApplicationDiscovery = 10,
        ApplicationCustomTab1 = 11,
        ApplicationCustomTab2 = 12,
        ApplicationConnectors = 13,
        ApplicationServicePlans = 14,
        ApplicationHiddenTab = 15,

        //User Migrations
        UserMigrationDiscovery = 20,
        UserMigrationCustomTab1 = 21,
        UserMigrationCustomTab2 = 22,
        UserMigrationConnectors = 23,
        UserMigrationServicePlans = 24,
        UserMigrationHiddenTab = 25,

        //Device Migrations
        DeviceMigrationDiscovery = 30,
        DeviceMigrationCustomTab1 = 31,
        DeviceMigrationCustomTab2 = 32,
        DeviceMigrationConnectors = 33,
        DeviceMigrationServicePlans = 34,
        DeviceMigrationHiddenTab = 35,

        //Mailboxes
        MailboxDiscovery = 40,
        MailboxCustomTab1 = 41,
        MailboxCustomTab2 = 42,
        MailboxConnectors = 43,
        MailboxServicePlans = 44,
        MailboxHiddenTab = 45,


        //Bespoke
        BespokeDiscovery = 50,
        BespokeCustomTab1 = 51,
        BespokeCustomTab2 = 52,
        BespokeConnectors = 53,
        BespokeServicePlans = 54,
        BespokeHiddenTab = 55,



        //DeploymentUnit
        DeploymentUnitDiscovery = 60,
        DeploymentUnitCustomTab1 = 61,
        DeploymentUnitCustomTab2 = 62,
        DeploymentUnitConnectors = 63,
        DeploymentUnitServicePlans = 64,
        DeploymentUnitHiddenTab = 65,

        //Defects
        DefectDiscovery = 76,
        DefectCustomTab1 = 77,
        DefectCustomTab2 = 78,
        DefectHiddenTab = 79,
        DefectServicePlans = 74,
        DefectConnectors = 75,

        //Tasks
        TaskDiscovery = 85,
        /// <summary>
        /// Tasks has only three members, and its ServicePlans value of 84 sits below Discovery at
        /// 85.
        /// </summary>
        TaskServicePlans = 84,
        TaskConnectors = 86,

        //Contacts
        ContactDiscovery = 90,
        ContactServicePlans = 91,
        ContactConnectors = 92,

        /// <summary>
        /// TestSignOffTab takes 80, which lies between the Defect and Task groups.
        /// </summary>
        TestSignOffTab = 80,
        /// <summary>
        /// Invalid is 9999, well away from every group's values.
        /// </summary>
        Invalid = 9999,
    }

    public enum CustomFromBaseTypes
    {
        Discovery = 0,
        CustomTab1 = 1,
        CustomTab2 = 2,
        Connectors = 3,
        ServicePlans = 4,
        HiddenTab = 5,
        /// <summary>
        /// Blueprints has no matching member in CustomFormEnum.
        /// </summary>
        Blueprints = 6,
    }


}
