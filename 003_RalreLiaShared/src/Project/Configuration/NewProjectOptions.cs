/*
 * Describes what a new project is set up with: a ConfigType choice plus six on/off flags for basic
 * config, processes, menu items, custom forms, surveys and roles.
 */
namespace RalreLia.Shared.Project.Configuration
{
    public class NewProjectOptions
    {
        public ConfigType UseConfig { get; set; }

        public bool BasicConfig { get; set; }
        public bool Processes { get; set; }
        public bool MenuItems { get; set; }
        public bool CustomForms { get; set; }
        public bool Surveys { get; set; }
        public bool Roles { get; set; }

        /// <summary>
        /// Only Internal turns options on, all of them. Custom and NoConfig leave every option
        /// false.
        /// </summary>
        public NewProjectOptions(ConfigType useConfig)
        {
            UseConfig = useConfig;
            if (UseConfig == ConfigType.Internal)
            {
                BasicConfig = true;
                Processes = true;
                MenuItems = true;
                CustomForms = true;
                Surveys = true;
                Roles = true;
            }

        }

        /// <summary>
        /// Leaves every flag false and UseConfig at the enum default 0, which is none of Internal,
        /// Custom or NoConfig.
        /// </summary>
        public NewProjectOptions()
        {
        }

        public enum ConfigType
        {
            Internal = 1,
            Custom = 2,
            NoConfig = 3
        }
    }
}
