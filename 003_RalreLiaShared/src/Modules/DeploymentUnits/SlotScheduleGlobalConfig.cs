using System;
using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Modules.DeploymentUnits
{
    /// <summary>
    /// A recurring slot rule for self-scheduling: NumOfSlots slots between StartTime and EndTime
    /// on each selected weekday, optionally limited to the ValidFromOverride to ValidToOverride
    /// date range. IsValid and ValidationMessage are written by DeployUnitModuleConfig's
    /// ValidateSlotConfig.
    /// </summary>
    public class SlotScheduleGlobalConfig : ExtUpdateNotifyErrorInfo
    {
        private TimeSpan _startTime;
        private TimeSpan _endTime;
        private int _numOfSlots;
        private DateTime? _validFromOverride;
        private DateTime? _validToOverride;
        private bool _monday;
        private bool _tuesday;
        private bool _wednesday;
        private bool _thursday;
        private bool _friday;
        private bool _saturday;
        private bool _sunday;
        private bool _deleteThis;

        /// <summary>
        /// Id is a plain property, while the rule fields below go through SetField.
        /// </summary>
        public int Id { get; set; }

        public TimeSpan StartTime { get => _startTime; set => SetField(ref _startTime, value); }
        public TimeSpan EndTime { get => _endTime; set => SetField(ref _endTime, value); }
        /// <summary>
        /// Nothing in this class checks that NumOfSlots is positive or that EndTime is after
        /// StartTime.
        /// </summary>
        public int NumOfSlots { get => _numOfSlots; set => SetField(ref _numOfSlots, value); }
        /// <summary>
        /// Both overrides are nullable. Either end of the date range may be left open.
        /// </summary>
        public DateTime? ValidFromOverride { get => _validFromOverride; set => SetField(ref _validFromOverride, value); }
        public DateTime? ValidToOverride { get => _validToOverride; set => SetField(ref _validToOverride, value); }

        public bool Monday { get => _monday; set => SetField(ref _monday, value); }
        public bool Tuesday { get => _tuesday; set => SetField(ref _tuesday, value); }
        public bool Wednesday { get => _wednesday; set => SetField(ref _wednesday, value); }
        public bool Thursday { get => _thursday; set => SetField(ref _thursday, value); }
        public bool Friday { get => _friday; set => SetField(ref _friday, value); }
        public bool Saturday { get => _saturday; set => SetField(ref _saturday, value); }
        public bool Sunday { get => _sunday; set => SetField(ref _sunday, value); }

        /// <summary>
        /// DeleteThis is only a flag; nothing in this class removes the rule.
        /// </summary>
        public bool DeleteThis { get => _deleteThis; set => SetField(ref _deleteThis, value); }

        /// <summary>
        /// A rule counts as valid with an empty message until something writes these two.
        /// </summary>
        public bool IsValid { get; set; } = true;
        public string ValidationMessage { get; set; } = "";
    }
}
