using System.Collections.Generic;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Narrows a report to the items given by id or by name, as the named filter
    /// ("byids", "byname") runs them.
    /// </summary>
    public class DrmSubFilter
    {
        public int ModuleId { get; set; }
        public bool IsById { get; set; }
        public string FilterName { get; set; }
        public SearchByMode SubFilterMode { get; set; }
        public List<int> Ids { get; set; } = new List<int>();
        public List<string> Names { get; set; } = new List<string>();
    }
}
