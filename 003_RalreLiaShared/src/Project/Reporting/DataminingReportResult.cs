using System.Collections.Generic;
using System.Data;
using RalreLia.Shared.Project.Reporting.Support;

namespace RalreLia.Shared.Project.Reporting
{
    /// <summary>
    /// The rows a data-mining report returned, with a description of each column keyed by the
    /// column's ordinal in Data, and the saved column layouts. A failed or cancelled run
    /// carries no Data and an ErrorMsg.
    /// </summary>
    public class DataminingReportResult
    {
        public class ColumnInfo
        {
            public int ModuleId { get; set; }
            public string InternalName { get; set; }
            public string DisplayName { get; set; }

            /// <summary>
            /// The internal name prefixed with the module name, e.g. "Devices_HostName", unique
            /// across the tiers of a report.
            /// </summary>
            public string PrefixedName { get; set; }
        }

        public DataTable Data { get; set; }
        public Dictionary<int, ColumnInfo> Columns { get; set; } = new Dictionary<int, ColumnInfo>();
        public List<LayoutColumn> ColumnLayouts { get; set; } = new List<LayoutColumn>();
        public bool IsSuccess { get; set; } = true;
        public string ErrorMsg { get; set; }

        public void SetErrorMsg(string message)
        {
            IsSuccess = false;
            ErrorMsg = message;
        }
    }
}
