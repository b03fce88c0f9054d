using System;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// The signed-in user's subscription to a dashboard, sent on a schedule.
    /// </summary>
    public class MyPrefsDashboards : MsRegistryItem
    {
        public int AlertId { get; set; }
        public int DashboardId { get; set; }
        public ScheduleInterval Interval { get; set; }
        public DateTime? NextSendDate { get; set; }
    }
}
