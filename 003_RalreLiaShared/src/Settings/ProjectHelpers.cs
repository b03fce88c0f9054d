using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Settings
{
    /// <summary>
    /// Module names as the project has configured them, for report headers and menus.
    /// </summary>
    public class ProjectHelpers
    {
        private readonly ProjectSettings _project;

        public ProjectHelpers(ProjectSettings project)
        {
            _project = project;
        }

        /// <summary>
        /// The configured plural name, or the module type name when the project has none.
        /// </summary>
        public string GetModulePluralName(int moduleId)
        {
            var name = GetSettings(moduleId)?.ModuleSettings?.PluralName;
            return string.IsNullOrWhiteSpace(name) ? ((ModuleType)moduleId).ToString() : name;
        }

        public string GetModuleSingularName(int moduleId)
        {
            var name = GetSettings(moduleId)?.ModuleSettings?.SingularName;
            return string.IsNullOrWhiteSpace(name) ? ((ModuleType)moduleId).ToString() : name;
        }

        /// <summary>
        /// The module type name, which prefixes report column names, e.g. "Devices".
        /// </summary>
        public string GetModuleInternalName(int moduleId)
        {
            return ((ModuleType)moduleId).ToString();
        }

        /// <summary>
        /// The id column of a module, without the module prefix, e.g. "DeviceId".
        /// </summary>
        public static string GetIdColumnName(int moduleId)
        {
            return ModuleTypeHelper.GetModuleIdFieldName(moduleId, false);
        }

        /// <summary>
        /// The prefixed id column of a module in report results, e.g. "Devices_DeviceId" or
        /// "Tasks_TaskId".
        /// </summary>
        public static string GetPrefixedIdColumnName(int moduleId)
        {
            return $"{(ModuleType)moduleId}_{GetIdColumnName(moduleId)}";
        }

        private ModuleParts.SettingsCollection GetSettings(int moduleId)
        {
            return _project?.Core != null && _project.Core.TryGetValue(moduleId, out var settings) ? settings : null;
        }
    }
}
