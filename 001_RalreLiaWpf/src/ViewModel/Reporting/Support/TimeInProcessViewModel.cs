/*
 * Holds the options of a time-in-process report panel as bindable properties and converts them to
 * and from a TimeInProcessTier. GeTier builds a new tier from the current flags, dates and lists,
 * and SetTier loads a tier back into the same properties, so one is the reverse of the other for
 * the values both handle. The display mode and the time unit are each kept as several separate
 * booleans and collapsed into one enum value on the way out. Commands generated from the
 * [RelayCommand] methods edit the exclude lists and clear date fields, and ClosePanelCommand
 * raises OnClosePanel for whatever hosts the panel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telerik.Windows.Diagrams.Core;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Reporting.Support;
using System.Collections.ObjectModel;

namespace RalreLia.Wpf.ViewModel.Reporting.Support
{
    public partial class TimeInProcessViewModel : ObservableObject
    {
        /// <summary>
        /// Backing fields that start at false or null. The fields with other starting values are
        /// declared further down and set the panel's defaults.
        /// </summary>
        private bool _isDisplayProcess;
        private bool _isDisplayList;
        private bool _isUnitHour;
        private bool _isUnitMinute;
        private bool _excludeStatusInactive;
        private bool _excludeStatusInProgress;
        private bool _excludeStatusOnHold;
        private bool _excludeStatusReady;
        private bool _excludeStatusOutOfScope;
        private bool _excludeDowMonday;
        private bool _excludeDowTuesday;
        private bool _excludeDowWednesday;
        private bool _excludeDowThursday;
        private bool _excludeDowFriday;
        private DateTime? _fromDate;
        private DateTime? _toDate;
        private DateTime? _excludeDateRangeFrom;
        private DateTime? _excludeDateRangeTo;

        /// <summary>
        /// Raised only by ClosePanel. With no subscriber, closing the panel does nothing.
        /// </summary>
        public event EventHandler? OnClosePanel;

        public TimeInProcessViewModel()
        {
            // ClosePanelCommand is created by hand here. The other commands come from the
            // [RelayCommand] source generator, which is why the class is partial.
            WireCommands();
        }
        
        /// <summary>
        /// SetProperty raises PropertyChanged only when the new value differs, so setting a flag to
        /// its current value notifies nothing.
        /// </summary>
        public bool IsDisplayStatus { get => _isDisplayStatus; set => SetProperty(ref _isDisplayStatus, value); }
        public bool IsDisplayProcess { get => _isDisplayProcess; set => SetProperty(ref _isDisplayProcess, value); }
        public bool IsDisplayList { get => _isDisplayList; set => SetProperty(ref _isDisplayList, value); }
        public bool IsUnit24Day { get => _isUnit24Day; set => SetProperty(ref _isUnit24Day, value); }
        public bool IsUnitWorkDay { get => _isUnitWorkDay; set => SetProperty(ref _isUnitWorkDay, value); }
        public bool IsUnitHour { get => _isUnitHour; set => SetProperty(ref _isUnitHour, value); }
        public bool IsUnitMinute { get => _isUnitMinute; set => SetProperty(ref _isUnitMinute, value); }

        public bool ExcludeStatusInactive { get => _excludeStatusInactive; set => SetProperty(ref _excludeStatusInactive, value); }
        public bool ExcludeStatusInProgress { get => _excludeStatusInProgress; set => SetProperty(ref _excludeStatusInProgress, value); }
        public bool ExcludeStatusOnHold { get => _excludeStatusOnHold; set => SetProperty(ref _excludeStatusOnHold, value); }
        public bool ExcludeStatusReady { get => _excludeStatusReady; set => SetProperty(ref _excludeStatusReady, value); }
        public bool ExcludeStatusOutOfScope { get => _excludeStatusOutOfScope; set => SetProperty(ref _excludeStatusOutOfScope, value); }

        public bool ExcludeDowMonday { get => _excludeDowMonday; set => SetProperty(ref _excludeDowMonday, value); }
        public bool ExcludeDowTuesday { get => _excludeDowTuesday; set => SetProperty(ref _excludeDowTuesday, value); }
        public bool ExcludeDowWednesday { get => _excludeDowWednesday; set => SetProperty(ref _excludeDowWednesday, value); }
        public bool ExcludeDowThursday { get => _excludeDowThursday; set => SetProperty(ref _excludeDowThursday, value); }
        public bool ExcludeDowFriday { get => _excludeDowFriday; set => SetProperty(ref _excludeDowFriday, value); }
        public bool ExcludeDowSaturday { get => _excludeDowSaturday; set => SetProperty(ref _excludeDowSaturday, value); }
        public bool ExcludeDowSunday { get => _excludeDowSunday; set => SetProperty(ref _excludeDowSunday, value); }

        /// <summary>
        /// Only these two are read into the tier as working hours. ClearWorkingTimes sets both to
        /// null.
        /// </summary>
        public DateTime? StartTimeOfDay { get => _startTimeOfDay; set => SetProperty(ref _startTimeOfDay, value); }
        public DateTime? EndTimeOfDay { get => _endTimeOfDay; set => SetProperty(ref _endTimeOfDay, value); }

        public DateTime? FromDate { get => _fromDate; set => SetProperty(ref _fromDate, value); }
        public DateTime? ToDate { get => _toDate; set => SetProperty(ref _toDate, value); }

        /// <summary>
        /// GeTier reads from these lists and SetTier clears and refills them in place, so the
        /// collection instance a view is bound to stays the same across SetTier.
        /// </summary>
        public ObservableCollection<DateTime> ExcludeDates { get; set; } = new BaseCollection<DateTime>();
        /// <summary>
        /// Staging values for the next AddExcludeDateRange. They are not copied into the tier
        /// directly.
        /// </summary>
        public DateTime? ExcludeDateRangeFrom { get => _excludeDateRangeFrom; set => SetProperty(ref _excludeDateRangeFrom, value); }
        public DateTime? ExcludeDateRangeTo { get => _excludeDateRangeTo; set => SetProperty(ref _excludeDateRangeTo, value); }
        public ObservableCollection<TimeInProcessTier.ExcludeDateRange> ExcludeDateRanges { get; set; } = new BaseCollection<TimeInProcessTier.ExcludeDateRange>();

        /// <summary>
        /// Neither GeTier nor SetTier reads or writes these two lists, so process limits are not
        /// carried in the tier by this class.
        /// </summary>
        public ObservableCollection<int> LimitToProcessIds { get; set; } = new BaseCollection<int>();
        public ObservableCollection<int> LimitToSubProcessIds { get; set; } = new BaseCollection<int>();

        /// <summary>
        /// Initial values give a fresh panel Status display, both 24-hour-day and work-day units
        /// checked, Saturday and Sunday excluded, and working hours of 08:00 to 17:00. The hours
        /// sit on a fixed date of 1 Jan 2000.
        /// </summary>
        private bool _isDisplayStatus = true;
        private bool _isUnit24Day = true;
        private bool _isUnitWorkDay = true;
        private bool _excludeDowSaturday = true;
        private bool _excludeDowSunday = true;
        private DateTime? _startTimeOfDay = new DateTime(2000, 1, 1, 8, 0, 0);
        private DateTime? _endTimeOfDay = new DateTime(2000, 1, 1, 17, 0, 0);

        /// <summary>
        /// Builds a new tier on each call. Several flags in a group may be true at once, and the
        /// later check then overwrites the earlier one.
        /// </summary>
        public TimeInProcessTier GeTier()
        {
            var tier = new TimeInProcessTier();

            if (IsDisplayStatus)
            {
                tier.DisplayMode = TimeInProcessTier.DisplayModes.Status;
            }
            if (IsDisplayProcess)
            {
                tier.DisplayMode = TimeInProcessTier.DisplayModes.Process;
            }
            if (IsDisplayList)
            {
                tier.DisplayMode = TimeInProcessTier.DisplayModes.List;
            }
            // With the default fields, IsUnit24Day and IsUnitWorkDay are both true, so UnitMode is
            // first set to Day24Hours and then overwritten with WorkDay. If no unit flag is true,
            // UnitMode keeps whatever a new TimeInProcessTier starts with.
            if (IsUnit24Day)
            {
                tier.UnitMode = TimeInProcessTier.UnitModes.Day24Hours;
            }
            if (IsUnitWorkDay)
            {
                tier.UnitMode = TimeInProcessTier.UnitModes.WorkDay;
            }
            if (IsUnitHour)
            {
                tier.UnitMode = TimeInProcessTier.UnitModes.Hours;
            }
            if (IsUnitMinute)
            {
                tier.UnitMode = TimeInProcessTier.UnitModes.Minutes;
            }

            // Passed through unchanged, including nulls. No check is made here that FromDate is
            // not after ToDate.
            tier.FromDate = FromDate;
            tier.ToDate = ToDate;

            tier.StartTimeOfDay = StartTimeOfDay;
            tier.EndTimeOfDay = EndTimeOfDay;

            // Each checked flag adds one status. If every flag is false, nothing is added here.
            if (ExcludeStatusInactive)
            {
                tier.ExcludeStatus.Add(ProcessStatus.Inactive);
            }
            if (ExcludeStatusInProgress)
            {
                tier.ExcludeStatus.Add(ProcessStatus.InProgress);
            }
            if (ExcludeStatusOnHold)
            {
                tier.ExcludeStatus.Add(ProcessStatus.OnHold);
            }
            if (ExcludeStatusReady)
            {
                tier.ExcludeStatus.Add(ProcessStatus.Ready);
            }
            if (ExcludeStatusOutOfScope)
            {
                tier.ExcludeStatus.Add(ProcessStatus.OutOfScope);
            }

            if (ExcludeDowMonday)
            {
                tier.ExcludeDayOfWeek.Add(DayOfWeek.Monday);
            }
            if (ExcludeDowTuesday)
            {
                tier.ExcludeDayOfWeek.Add(DayOfWeek.Tuesday);
            }
            if (ExcludeDowWednesday)
            {
                tier.ExcludeDayOfWeek.Add(DayOfWeek.Wednesday);
            }
            if (ExcludeDowThursday)
            {
                tier.ExcludeDayOfWeek.Add(DayOfWeek.Thursday);
            }
            if (ExcludeDowFriday)
            {
                tier.ExcludeDayOfWeek.Add(DayOfWeek.Friday);
            }
            if (ExcludeDowSaturday)
            {
                tier.ExcludeDayOfWeek.Add(DayOfWeek.Saturday);
            }
            if (ExcludeDowSunday)
            {
                tier.ExcludeDayOfWeek.Add(DayOfWeek.Sunday);
            }

            // Appends onto the lists of the brand-new tier, so the tier holds the same entries in
            // the same order as the panel.
            foreach (var date in ExcludeDates)
            {
                tier.ExcludeDates.Add(date);
            }

            foreach (var date in ExcludeDateRanges)
            {
                tier.ExcludeDateRanges.Add(date);
            }

            return tier;
        }

        public void SetTier(TimeInProcessTier tier)
        {
            // Exactly one display flag becomes true when DisplayMode matches one of the three
            // listed values. A value matching none clears all three, and GeTier would then leave
            // the new tier's own DisplayMode in place.
            IsDisplayStatus = tier.DisplayMode == TimeInProcessTier.DisplayModes.Status;
            IsDisplayProcess = tier.DisplayMode == TimeInProcessTier.DisplayModes.Process;
            IsDisplayList = tier.DisplayMode == TimeInProcessTier.DisplayModes.List;

            // Unlike the defaults, loading a tier leaves at most one unit flag true, so GeTier
            // followed by SetTier turns 24-hour-day and work-day both checked into work-day alone.
            IsUnit24Day = tier.UnitMode == TimeInProcessTier.UnitModes.Day24Hours;
            IsUnitWorkDay = tier.UnitMode == TimeInProcessTier.UnitModes.WorkDay;
            IsUnitHour = tier.UnitMode == TimeInProcessTier.UnitModes.Hours;
            IsUnitMinute = tier.UnitMode == TimeInProcessTier.UnitModes.Minutes;

            FromDate = tier.FromDate;
            ToDate = tier.ToDate;

            StartTimeOfDay = tier.StartTimeOfDay;
            EndTimeOfDay = tier.EndTimeOfDay;

            // An exclusion missing from the tier's list sets the matching flag to false, so
            // loading a tier overwrites every checkbox in these groups, not only the checked ones.
            ExcludeStatusInactive = tier.ExcludeStatus.Contains(ProcessStatus.Inactive);
            ExcludeStatusInProgress = tier.ExcludeStatus.Contains(ProcessStatus.InProgress);
            ExcludeStatusOnHold = tier.ExcludeStatus.Contains(ProcessStatus.OnHold);
            ExcludeStatusReady = tier.ExcludeStatus.Contains(ProcessStatus.Ready);
            ExcludeStatusOutOfScope = tier.ExcludeStatus.Contains(ProcessStatus.OutOfScope);

            ExcludeDowMonday = tier.ExcludeDayOfWeek.Contains(DayOfWeek.Monday);
            ExcludeDowTuesday = tier.ExcludeDayOfWeek.Contains(DayOfWeek.Tuesday);
            ExcludeDowWednesday = tier.ExcludeDayOfWeek.Contains(DayOfWeek.Wednesday);
            ExcludeDowThursday = tier.ExcludeDayOfWeek.Contains(DayOfWeek.Thursday);
            ExcludeDowFriday = tier.ExcludeDayOfWeek.Contains(DayOfWeek.Friday);
            ExcludeDowSaturday = tier.ExcludeDayOfWeek.Contains(DayOfWeek.Saturday);
            ExcludeDowSunday = tier.ExcludeDayOfWeek.Contains(DayOfWeek.Sunday);

            // The lists are cleared first, so loading a tier replaces any dates or ranges already
            // in the panel. Duplicates from the tier are not filtered, unlike
            // AddExcludeDate.
            ExcludeDates.Clear();
            foreach (var date in tier.ExcludeDates)
            {
                ExcludeDates.Add(date);
            }

            ExcludeDateRanges.Clear();
            foreach (var range in tier.ExcludeDateRanges)
            {
                ExcludeDateRanges.Add(range);
            }
        }

        private void WireCommands()
        {
            ClosePanelCommand = new RelayCommand(ClosePanel);
        }

        public RelayCommand? ClosePanelCommand { get; private set; }
        public void ClosePanel()
        {
            OnClosePanel?.Invoke(this, EventArgs.Empty);
        }

        [RelayCommand]
        private void ClearWorkingTimes()
        {
            StartTimeOfDay = null;
            EndTimeOfDay = null;
        }

        [RelayCommand]
        private void ClearStartFromDate()
        {
            FromDate = null;
            ToDate = null;
        }

        [RelayCommand]
        private void AddExcludeDate(DateTime? date)
        {
            if (date == null)
            {
                return;
            }
            if (ExcludeDates.Contains(date.Value))
            {
                return;
            }
            ExcludeDates.Add(date.Value);
        }

        [RelayCommand]
        private void RemoveExcludeDate(object date)
        {
            if (date is DateTime dateTime)
            {
                ExcludeDates.Remove(dateTime);
            }
        }

        /// <summary>
        /// Ranges are added only when both ends are set and To is not earlier than From. From equal
        /// to To is accepted as a one-day range, and a To one day before From is silently dropped.
        /// </summary>
        [RelayCommand]
        private void AddExcludeDateRange()
        {
            if (ExcludeDateRangeTo == null)
            {
                return;
            }
            if (ExcludeDateRangeFrom == null)
            {
                return;
            }
            if (ExcludeDateRangeTo < ExcludeDateRangeFrom)
            {
                return;
            }
            // Rejects a second range with exactly the same From and To. Overlapping but different
            // ranges are all kept.
            if (ExcludeDateRanges.Any(x => x.ToDate == ExcludeDateRangeTo && x.FromDate == ExcludeDateRangeFrom))
            {
                return;
            }

            ExcludeDateRanges.Add(new TimeInProcessTier.ExcludeDateRange
            {
                FromDate = ExcludeDateRangeFrom.Value,
                ToDate = ExcludeDateRangeTo.Value
            });
        }

        [RelayCommand]
        private void RemoveExcludeDateRange(object date)
        {
            if (date is TimeInProcessTier.ExcludeDateRange item)
            {
                ExcludeDateRanges.Remove(item);
            }
        }
    }
}
