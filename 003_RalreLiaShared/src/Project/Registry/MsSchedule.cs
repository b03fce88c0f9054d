using System;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// A schedule that scheduled scripts are attached to: it fires every Interval from StartDate.
    /// </summary>
    public class MsSchedule : MsRegistryItem
    {
        public int ScheduleId { get; set; }

        [Required(ErrorMessage = "Schedule Name is required")]
        [StringLength(256, ErrorMessage = "Schedule Name Max Length is 256")]
        public string Name { get; set; }
        public ScheduleInterval Interval { get; set; }
        public DateTime? StartDate { get; set; }
        public bool IsEnabled { get; set; }
    }
}
