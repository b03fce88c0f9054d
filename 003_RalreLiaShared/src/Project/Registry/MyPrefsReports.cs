using System;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// The signed-in user's subscription to a saved data-mining report, sent on a schedule.
    /// </summary>
    public class MyPrefsReports : MsRegistryItem
    {
        public int AlertId { get; set; }
        public int ReportId { get; set; }
        public ScheduleInterval Interval { get; set; }
        public DateTime? NextSendDate { get; set; }
    }
}
