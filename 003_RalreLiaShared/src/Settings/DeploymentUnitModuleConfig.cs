using System.Collections.Generic;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.DeploymentUnits;

namespace RalreLia.Shared.Settings
{
    /// <summary>
    /// The deployment unit module's settings plus, per target module id, how deployment units
    /// schedule that module's items.
    /// </summary>
    public class DeploymentUnitModuleConfig : ProjectModuleConfig
    {
        private readonly ProjectSettings _project;

        public DeploymentUnitModuleConfig(ProjectSettings project) : base(project, ModuleType.DeploymentUnits)
        {
            _project = project;
        }

        public Dictionary<int, DeployUnitModuleConfig> ModuleConfig => _project.DeployUnitModuleConfigs;
    }
}
