using System;
using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Modules.DeploymentUnits
{
    /// <summary>
    /// A day on which no slots are offered, e.g. a public holiday.
    /// </summary>
    public class SlotScheduleSuspendedDay : ExtUpdateNotifyErrorInfo
    {
        private DateTime _suspendedDate;
        private string _reason;
        private bool _deleteThis;

        public int Id { get; set; }
        public DateTime SuspendedDate { get => _suspendedDate; set => SetField(ref _suspendedDate, value); }
        public string Reason { get => _reason; set => SetField(ref _reason, value); }
        public bool DeleteThis { get => _deleteThis; set => SetField(ref _deleteThis, value); }
    }
}
