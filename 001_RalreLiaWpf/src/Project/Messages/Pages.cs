/*
 * Gathers the page name constants used for navigation, and maps a module type to its page through
 * ModulePage. NavigateToPage is a nested data class that carries one page name. The constants are
 * plain strings, so a caller that passes a name directly must use one of these values exactly.
 */
using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.Project.Messages
{
    public class Pages
    {
        public const string Dashboard = "DashboardPage";
        public const string DashboardDesigner = "DashboardDesigner";

        public const string Applications = "ApplicationsPage";
        public const string UserMigrations = "UserMigrationsPage";
        public const string Devices = "DevicesPage";
        public const string Mailboxes = "MailboxesPage";
        public const string Bespoke = "BespokePage";
        public const string DeploymentUnits = "DeploymentUnitsPage";
        public const string Defects = "DefectsPage";
        public const string Contacts = "ContactsPage";

        public const string ImportData = "ImportDataPage";
        public const string ImportLinks = "ImportLinksPage";
        public const string ImportSurveys = "ImportSurveysPage";
        public const string EmailQueue = "EmailQueuePage";

        public const string TaskManager = "TaskManagerPage";
        public const string Administration = "AdministrationView";
        public const string MyPreferences = "MyPreferencesView";

        /// <summary>
        /// Returns the page constant for a module. ModuleType.RalreLia maps to the Administration
        /// view. DashboardDesigner, ImportLinks, ImportSurveys and MyPreferences have no module
        /// mapping here, so they can only be reached through their constants. Any other module type
        /// falls to the default branch rather than to a page name.
        /// </summary>
        public static string ModulePage(ModuleType module)
        {
            switch (module)
            {
                case ModuleType.Dashboard:
                    return Dashboard;
                case ModuleType.Applications:
                    return Applications;
                case ModuleType.UserMigrations:
                    return UserMigrations;
                case ModuleType.Devices:
                    return Devices;
                case ModuleType.Mailboxes:
                    return Mailboxes;
                case ModuleType.BespokeModule:
                    return Bespoke;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnits;
                case ModuleType.Defects:
                    return Defects;
                case ModuleType.RalreLia:
                    return Administration;
                case ModuleType.Contacts:
                    return Contacts;
                case ModuleType.ImportData:
                    return ImportData;
                case ModuleType.EmailQueue:
                    return EmailQueue;
                case ModuleType.Tasks:
                    return TaskManager;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Carries only the target page string. Passing ModulePage's result for an unmapped module
        /// gives a message with no real page name.
        /// </summary>
        public class NavigateToPage
        {
            public string Page { get; set; }

            public NavigateToPage(string page)
            {
                Page = page;
            }
        }
    }
}
