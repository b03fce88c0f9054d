 /*
  * Holds the settings for a blueprint readiness report request: module, report type, chosen
  * blueprint and folder ids, readiness tiers and a side-by-side what-if flag. Both constructors
  * start the id lists empty rather than null. SetReportType turns a text value into a report type.
  */
 using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Reporting.Support;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalreLia.Shared.Project.Reporting
{
    public class BlueprintReadinessReportRequest : INotifyPropertyChanged
    {
        public int ModuleId { get; set; }
        public BlueprintReadinessReportType ReportType { get; set; }
        public List<int> BlueprintIds { get; set; }
        public List<int> FolderIds { get; set; }
        public ReadinessTier ReadinessTier { get; set; }
        public ReadinessTier DefaultReadiness { get; set; }
        public bool CalcWhatIfSideBySide { get; set; }

        public BlueprintReadinessReportRequest(int moduleId, BlueprintReadinessReportType reportType)
        {
            ModuleId = moduleId;
            ReportType = reportType;
            BlueprintIds = new List<int>();
            FolderIds = new List<int>();
        }

        /// <summary>
        /// ModuleId stays 0 here, and ReportType starts as Exact.
        /// </summary>
        public BlueprintReadinessReportRequest()
        {
            ReportType = BlueprintReadinessReportType.Exact;
            BlueprintIds = new List<int>();
            FolderIds = new List<int>();
        }

        public void SetReportType(string reportType)
        {
            // Lowercasing makes the match ignore case, so "SubAllLevels" selects SubAllLevels.
            reportType = reportType.TrimSafe().ToLower();
            // Exact is set first, so any text not matched below falls back to Exact.
            ReportType = BlueprintReadinessReportType.Exact;

            if (reportType == "exact")
            {
                ReportType = BlueprintReadinessReportType.Exact;
            }
            if (reportType == "sub1level")
            {
                ReportType = BlueprintReadinessReportType.Sub1Level;
            }
            if (reportType == "suballlevels")
            {
                ReportType = BlueprintReadinessReportType.SubAllLevels;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When called from a property setter with no argument, CallerMemberName fills in that
        /// property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    } 
}
