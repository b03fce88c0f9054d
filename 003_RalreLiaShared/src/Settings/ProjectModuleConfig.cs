using Newtonsoft.Json;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Settings.ModuleParts;

namespace RalreLia.Shared.Settings
{
    /// <summary>
    /// One module's view of the project settings: its entry in ProjectSettings.Core. It holds no
    /// copy, so edits made through it are edits of Core.
    /// </summary>
    public class ProjectModuleConfig
    {
        private readonly ProjectSettings _project;

        public ModuleType Module { get; }

        public ProjectModuleConfig(ProjectSettings project, ModuleType module)
        {
            _project = project;
            Module = module;
        }

        /// <summary>
        /// Null when the project has no settings for the module.
        /// </summary>
        [JsonIgnore]
        public SettingsCollection Settings =>
            _project?.Core != null && _project.Core.TryGetValue((int)Module, out var settings) ? settings : null;

        public SettingsCollection Core() => Settings;
    }
}
