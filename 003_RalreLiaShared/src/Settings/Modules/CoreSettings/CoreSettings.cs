using System.Collections.Generic;
using System.Linq;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Shared.Settings.Modules.CoreSettings
{
    /// <summary>
    /// Project-wide settings: identity, the settings dictionaries, cross-project sharing, link tags
    /// and the names and visibility of each main module.
    /// </summary>
    public class CoreSettings
    {
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string CustomerId { get; set; }

        /// <summary>
        /// Base address of the public web pages (portal, self-scheduling).
        /// </summary>
        public string PublicUrl { get; set; }

        public Dictionary<string, string> GeneralSettings { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> GlobalSettings { get; set; } = new Dictionary<string, string>();

        public List<ProjectCrossProjectDto> CrossProjectSettings { get; set; } = new List<ProjectCrossProjectDto>();

        /// <summary>
        /// Module ids that are shared into this project from another one.
        /// </summary>
        public List<int> IsCrossProjectModuleChild { get; set; } = new List<int>();

        public List<MenuItemViewDto> LinkTagsVisible { get; set; } = new List<MenuItemViewDto>();
        public List<MenuItemViewDto> CombinedLinkTagsVisible { get; set; } = new List<MenuItemViewDto>();
        public List<PortalWrapper> PortalWrappers { get; set; } = new List<PortalWrapper>();

        public MainModuleSettings Dashboard { get; set; } = new MainModuleSettings();
        public MainModuleSettings Applications { get; set; } = new MainModuleSettings();
        public MainModuleSettings UserMigrations { get; set; } = new MainModuleSettings();
        public MainModuleSettings Devices { get; set; } = new MainModuleSettings();
        public MainModuleSettings Mailboxes { get; set; } = new MainModuleSettings();
        public MainModuleSettings BespokeModule { get; set; } = new MainModuleSettings();
        public MainModuleSettings DeploymentUnits { get; set; } = new MainModuleSettings();
        public MainModuleSettings Defects { get; set; } = new MainModuleSettings();
        public MainModuleSettings Tasks { get; set; } = new MainModuleSettings();
        public MainModuleSettings Contacts { get; set; } = new MainModuleSettings();

        /// <summary>
        /// The module settings in a fixed order; filter and sort by IsVisible and Order for menus.
        /// </summary>
        public List<MainModuleSettings> MainModules()
        {
            return new List<MainModuleSettings>
            {
                Dashboard, Applications, UserMigrations, Devices, Mailboxes, BespokeModule, DeploymentUnits, Defects, Tasks, Contacts
            }.Where(x => x != null).ToList();
        }

        /// <summary>
        /// Null for a module that has no main settings.
        /// </summary>
        public MainModuleSettings GetModuleSettings(ModuleType module) => module switch
        {
            ModuleType.Applications => Applications,
            ModuleType.UserMigrations => UserMigrations,
            ModuleType.Devices => Devices,
            ModuleType.Mailboxes => Mailboxes,
            ModuleType.BespokeModule => BespokeModule,
            ModuleType.DeploymentUnits => DeploymentUnits,
            ModuleType.Defects => Defects,
            ModuleType.Tasks => Tasks,
            ModuleType.Contacts => Contacts,
            _ => null
        };
    }
}
