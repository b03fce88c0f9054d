using System.Collections.Generic;

namespace RalreLia.Wpf.Project.Messages
{
    /// <summary>
    /// Sent by LinkTabInstance with its own tab number each time one of its include options
    /// actually changes.
    /// </summary>
    public class TriggerAutoLinksViewMsg
    {
        public int LinkTabNumber { get; set; }

        public TriggerAutoLinksViewMsg(int linkTabNumber)
        {
            LinkTabNumber = linkTabNumber;
        }
    }

    public class RunDataMiningReportMessage
    {
        // supports being sent over socket
        public RunDataMiningReportMessage() { }
        public RunDataMiningReportMessage(int reportId) 
        { 
            ReportId = reportId;
        }
        public int ReportId { get; set; }
    }

    public class ScrollCalAppointmentsIntoView
    {
        /// <summary>
        /// False unless set after construction, since the constructor assigns nothing.
        /// </summary>
        public bool ScrollNow { get; set; }
        public ScrollCalAppointmentsIntoView()
        {
            
        }
    }

    // Sent from the Associated Items view when instances linked with checkboxes
    // Use by the Link Instance Window to select the WPF grid checkboxes for the object the checkboxes were changed for.
    public class SelectGridItemsByIdsMsg
    {
        public int ModuleId { get; set; }
        public List<int> InstanceIds { get; set; }

        public SelectGridItemsByIdsMsg(int moduleId, List<int> instanceIds)
        {
            ModuleId = moduleId;
            InstanceIds = instanceIds;
        }
    }
}
