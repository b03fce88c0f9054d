using System.Collections.Generic;

namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// The items the requested items depend on (and, when asked, those that depend on them), one
    /// row per item and depth.
    /// </summary>
    public class DependencyReport
    {
        public List<DependencyItem> Items { get; set; } = new List<DependencyItem>();

        public class DependencyItem
        {
            public string Module { get; set; }
            public int ModuleId { get; set; }
            public int ProjectId { get; set; }
            public int InstanceId { get; set; }
            public string ItemName { get; set; }
            public string Process { get; set; }
            public int Depth { get; set; }
            public bool IsTopLevel { get; set; }
            public bool IsDependency { get; set; }
            public string TierDepth { get; set; }
        }
    }
}
