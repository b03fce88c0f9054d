using System;
using System.Collections.Generic;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Adds the time each item spent per process (or per process status, or as a list) to a
    /// report, counted in whole days, in working time between StartTimeOfDay and EndTimeOfDay, or
    /// in hours or minutes, leaving out the excluded statuses, weekdays, dates and date ranges.
    /// </summary>
    public class TimeInProcessTier
    {
        public enum DisplayModes
        {
            Process,
            Status,
            List
        }

        public enum UnitModes
        {
            Day24Hours,
            WorkDay,
            Hours,
            Minutes
        }

        public class ExcludeDateRange
        {
            public DateTime FromDate { get; set; }
            public DateTime ToDate { get; set; }
        }

        public DisplayModes DisplayMode { get; set; }
        public UnitModes UnitMode { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public DateTime? StartTimeOfDay { get; set; }
        public DateTime? EndTimeOfDay { get; set; }
        public List<ProcessStatus> ExcludeStatus { get; set; } = new List<ProcessStatus>();
        public List<DayOfWeek> ExcludeDayOfWeek { get; set; } = new List<DayOfWeek>();
        public List<DateTime> ExcludeDates { get; set; } = new List<DateTime>();
        public List<ExcludeDateRange> ExcludeDateRanges { get; set; } = new List<ExcludeDateRange>();
    }
}
