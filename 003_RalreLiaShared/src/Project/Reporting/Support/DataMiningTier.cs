using System.Collections.Generic;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// One module's part of a data-mining report: the fields to show (and those whose history to
    /// show), the custom fields by id or by form path, and option names such as
    /// "Opt_DeduplicateRows".
    /// </summary>
    public class DataMiningTier
    {
        public int ModuleId { get; set; }
        public List<string> FieldList { get; set; } = new List<string>();
        public List<string> FieldHistoryList { get; set; } = new List<string>();
        public List<int> CustomFieldIdsList { get; set; } = new List<int>();
        public List<int> CustomFieldIdsHistoryList { get; set; } = new List<int>();
        public List<string> CustomFieldPathsList { get; set; } = new List<string>();
        public List<string> CustomFieldPathsHistoryList { get; set; } = new List<string>();
        public List<string> OptionsList { get; set; } = new List<string>();
    }
}
