using System.Collections.Generic;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// How one module decides readiness: which processes, sub-processes and items count as ready
    /// or out of scope, and which links and dependencies are followed.
    /// </summary>
    public class ReadinessTier
    {
        public int ModuleId { get; set; }
        public List<string> FieldList { get; set; } = new List<string>();
        public bool IncludeArchivedOrDeleted { get; set; }
        public bool IncludePendingApplications { get; set; }
        public bool ExcludeCoreApplications { get; set; }
        public bool IncludeDependencies { get; set; }
        public bool CrossModuleDependencies { get; set; }
        public bool UseStatusForReadiness { get; set; }
        public List<int> IncludeLinkTagIds { get; set; } = new List<int>();
        public List<int> ExcludeLinkTagIds { get; set; } = new List<int>();
        public List<int> ReadyProcessIds { get; set; } = new List<int>();
        public List<int> OutOfScopeProcessIds { get; set; } = new List<int>();
        public List<int> ReadySubProcessIds { get; set; } = new List<int>();
        public List<int> OutOfScopeSubProcessIds { get; set; } = new List<int>();
        public List<int> ReadyItemIds { get; set; } = new List<int>();
        public List<int> OutOfScopeItemIds { get; set; } = new List<int>();
    }
}
