/*
 * Holds the settings for one module of a project's deployment-unit scheduling: page texts, email
 * templates, grid column lists, link expiry options, iCal attachment settings and the slot
 * schedule rules in GlobalSlotConfig and SuspendedDays. The constructor fills in default texts and
 * empty collections, so a new instance can be validated or reset at once. ValidateSlotConfig first
 * checks each slot rule on its own. It then checks the accepted rules against each other for
 * clashing start times and writes the result back onto each rule's IsValid and ValidationMessage.
 * ResetGlobalSlotConfigHasUpdatesFlag clears the HasUpdates marks on both collections, and five of
 * the properties raise PropertyChanged when their value changes.
 */
using RalreLia.Shared.Assets;
using RalreLia.Shared.Enum;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RalreLia.Shared.Modules.DeploymentUnits
{
    public class DeployUnitModuleConfig : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the five notifying properties. Each setter compares the new value
        /// with its field first, so assigning the current value raises no PropertyChanged; the
        /// auto-properties below never raise it.
        /// </summary>
        private int? _portalWrapperId;
        private string _browserWindowTitle;
        private int? _userAuthPortalWrapperId;
        private int? _onSubmitRunEsmPlanId;
        private string _onSubmitRunEsmPlanName;

        public string ModuleName
        {
            // Formats ModuleId as the name of the ModuleType member with that value. If no member
            // has that value, enum formatting gives the number itself, e.g. "7".
            get { return $"{(ModuleType)ModuleId}"; }
        }
        public int ProjectId { get; set; }
        public int ModuleId { get; set; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// StringLength limits are checked only when a DataAnnotations validator runs over the
        /// object; the setter itself accepts any length.
        /// </summary>
        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string Header { get; set; }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string SubHeader { get; set; }
        public string Description { get; set; }
        public int? PortalWrapperId
        {
            get => _portalWrapperId;
            set
            {
                // For int? the == operator compares values and treats two nulls as equal, so
                // setting null over null also returns early.
                if (value == _portalWrapperId)
                    return;
                _portalWrapperId = value;
                OnPropertyChanged();
            }
        }
        public string BrowserWindowTitle
        {
            get => _browserWindowTitle;
            set
            {
                // String == compares contents ordinally, so an equal string from a different
                // instance raises no event.
                if (value == _browserWindowTitle)
                    return;
                _browserWindowTitle = value;
                OnPropertyChanged();
            }
        }
        public int? UserAuthPortalWrapperId
        {
            get => _userAuthPortalWrapperId;
            set
            {
                if (value == _userAuthPortalWrapperId)
                    return;
                _userAuthPortalWrapperId = value;
                OnPropertyChanged();
            }
        }
        public string CompleteMessage { get; set; }
        public string ErrorMessage { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string SlotNotAvailableMessage { get; set; }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string BookButtonLabel { get; set; }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string ConfirmButtonLabel { get; set; }

        /// <summary>
        /// Comma-separated column names, in the form of the constructor's default.
        /// </summary>
        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string DuScheduleGridColumns { get; set; }
        public string ConfirmSlotDateFormat { get; set; }
        public bool ShowConfirmSlotPopup { get; set; }
        public bool ShowUnavailableSlots { get; set; }
        public bool LinkExpiryFromStartDate { get; set; }
        public int LinkExpiryInDays { get; set; }
        public bool LockOnComplete { get; set; }
        public bool ShowSendEmailOnScheduleTab { get; set; }
        public int SendReminderEmailAfterXdays { get; set; }
        public bool OnSubmitSendCompletedEmail { get; set; }
        public bool CreateNewDeployUnitsOnSelector { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string DeployUnitSelectorGridColumns { get; set; }

        public int? RelatedModule1Id { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string RelatedModule1GridColumns { get; set; }

        public int? RelatedModule2Id { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string RelatedModule2GridColumns { get; set; }

        public int? RelatedModule3Id { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string RelatedModule3GridColumns { get; set; }

        public int? RelatedModule4Id { get; set; }

        [StringLength(3000, ErrorMessage = "Max Length is 3000")]
        public string RelatedModule4GridColumns { get; set; }

        public int? RequestEmailId { get; set; }
        public string RequestEmailSubject { get; set; }

        public string RequestEmailContent { get; set; }
        public int? ReminderEmailId { get; set; }
        public string ReminderEmailSubject { get; set; }
        public string ReminderEmailContent { get; set; }
        public int? CompleteEmailId { get; set; }
        public string CompleteEmailSubject { get; set; }
        public string CompleteEmailContent { get; set; }
        public int? UpdateEmailId { get; set; }
        public string UpdateEmailSubject { get; set; }
        public string UpdateEmailContent { get; set; }
        public int? CancelEmailId { get; set; }
        public string CancelEmailSubject { get; set; }
        public string CancelEmailContent { get; set; }
        public int? OnSubmitRunScriptId { get; set; }
        public string OnSubmitScriptContent { get; set; }

        public int? OnSubmitRunEsmPlanId
        {
            get => _onSubmitRunEsmPlanId;
            set
            {
                if (value == _onSubmitRunEsmPlanId)
                    return;
                _onSubmitRunEsmPlanId = value;
                OnPropertyChanged();
            }
        }

        [StringLength(500, ErrorMessage = "Max Length is 500")]
        public string OnSubmitRunEsmPlanName
        {
            get => _onSubmitRunEsmPlanName;
            set
            {
                if (value == _onSubmitRunEsmPlanName)
                    return;
                _onSubmitRunEsmPlanName = value;
                OnPropertyChanged();
            }
        }
        public string CustomCss { get; set; }
        public string CustomJs { get; set; }
        public bool AttachICalFileToCompletedEmail { get; set; }

        [StringLength(500, ErrorMessage = "Max Length is 500")]
        public string ICalSubject { get; set; }

        [StringLength(500, ErrorMessage = "Max Length is 500")]
        public string ICalLocation { get; set; }

        [StringLength(4000, ErrorMessage = "Max Length is 4000")]
        public string ICalDescription { get; set; }
        public int ICalReminderMin { get; set; }
        public string ModuleDisplayName { get; set; }

        /// <summary>
        /// Slot rules read by ValidateSlotConfig, which needs this to be non-null;
        /// ResetGlobalSlotConfigHasUpdatesFlag skips it when null.
        /// </summary>
        public ObservableCollection<SlotScheduleGlobalConfig> GlobalSlotConfig { get; set; }
        public ObservableCollection<SlotScheduleSuspendedDay> SuspendedDays { get; set; }
        public string RandomKey { get; set; }

        /// <summary>
        /// A new module starts disabled, with the default texts, flags and counts below.
        /// </summary>
        public DeployUnitModuleConfig()
        {
            IsEnabled = false;
            // The bracketed tokens are stored as literal text; nothing in this class replaces
            // them.
            Header = @"Hi [UM-FirstName] [UM-LastName]";
            SubHeader = "Welcome to your Migration Slot";
            Description = "It is important that  you pick a time slot for your upgrade from the list of available slots below.";
            CompleteMessage = "Your Migration Slot has been booked, you'll receive a calendar reminder via email shortly. Thank you.";
            ErrorMessage = "Please contact a member of the project team for any assistance.";
            ShowConfirmSlotPopup = true;
            // .NET custom date format: two-digit day, abbreviated month name, four-digit year,
            // hour without a leading zero, minutes, and the AM/PM designator with no space before
            // it.
            ConfirmSlotDateFormat = "dd MMM yyyy h:mmtt";
            ShowUnavailableSlots = false;
            DuScheduleGridColumns = "Title, FirstName, LastName, SamAccount, Domain, MigrationType, Id, DeployUnitSlotStart, DeployUnitSlotEnd, Process, SubProcess, ProcessStatus";
            LinkExpiryInDays = 2;
            LinkExpiryFromStartDate = false;
            ShowSendEmailOnScheduleTab = true;
            SendReminderEmailAfterXdays = 14;
            OnSubmitSendCompletedEmail = true;
            LockOnComplete = true;
            BookButtonLabel = "Book Slot";
            ConfirmButtonLabel = "Confirm";
            ICalReminderMin = 15;
            CreateNewDeployUnitsOnSelector = true;

            // Empty rather than null collections let ValidateSlotConfig and
            // ResetGlobalSlotConfigHasUpdatesFlag enumerate a fresh instance without checks.
            GlobalSlotConfig = new ObservableCollection<SlotScheduleGlobalConfig>() { };
            SuspendedDays = new ObservableCollection<SlotScheduleSuspendedDay>() { };
        }

        /// <summary>
        /// Sets HasUpdates to false on every rule and suspended day. A null collection is skipped,
        /// and no other state changes.
        /// </summary>
        public void ResetGlobalSlotConfigHasUpdatesFlag()
        {
            if (GlobalSlotConfig != null)
            {
                foreach (SlotScheduleGlobalConfig item in GlobalSlotConfig)
                {
                    item.HasUpdates = false;
                }
            }

            if (SuspendedDays != null)
            {
                foreach (SlotScheduleSuspendedDay item in SuspendedDays)
                {
                    item.HasUpdates = false;
                }
            }
        }

        /// <summary>
        /// Returns true only when every entry of GlobalSlotConfig ends with IsValid true, including
        /// entries marked for deletion; an empty collection gives true. Messages are rebuilt on
        /// each call. The collection's order decides which of two clashing rules is flagged,
        /// because the first accepted rule wins.
        /// </summary>
        public bool ValidateSlotConfig()
        {
            // Start times of accepted rules that have no date override. An undated rule whose
            // StartTime is already in this set fails Rule 1.
            HashSet<TimeSpan> timeSpanCheck = new HashSet<TimeSpan>();
            // Accepted dated ranges, grouped by StartTime. Undated and dated rules are kept in
            // separate structures, so an undated rule and a dated rule with the same start time
            // never clash.
            Dictionary<TimeSpan, List<DateRange>> dateRangedRules = new Dictionary<TimeSpan, List<DateRange>>();

            foreach (SlotScheduleGlobalConfig slot in GlobalSlotConfig)
            {

                // Because of this reset, a rule marked for deletion always ends valid. It is
                // skipped by every later check, so it neither fails nor reserves a start time.
                slot.IsValid = true;
                slot.ValidationMessage = "";

                if (!slot.DeleteThis)
                {
                    // Rule 2 fails when exactly one of the two override dates is set.
                    if ((slot.ValidFromOverride != null && slot.ValidToOverride == null) || (slot.ValidFromOverride == null && slot.ValidToOverride != null))
                    {
                        slot.IsValid = false;
                        slot.ValidationMessage += "Rule 2. A 'Valid From' time must have a corresponding 'Valid To' time and visa versa";
                    }

                    // A missing From counts as DateTime.MinValue and a missing To as
                    // DateTime.MaxValue, so in practice this bites only when both dates are set.
                    // For example, From on the 10th with To on the 5th fails, and equal dates also
                    // fail because the test is >=.
                    if ((slot.ValidFromOverride ?? DateTime.MinValue) >= (slot.ValidToOverride ?? DateTime.MaxValue))
                    {
                        slot.IsValid = false;
                        slot.ValidationMessage += "Rule 4 b. The 'Valid From' date must be before 'Valid To' date";
                    }

                    // Equal times fail as well as reversed ones, e.g. a start of 09:00 with an end
                    // of 09:00.
                    if (slot.StartTime >= slot.EndTime)
                    {
                        slot.IsValid = false;
                        slot.ValidationMessage += "Rule 4 a. The 'Start Time' must be before the 'End time'";
                    }

                    if (slot.NumOfSlots == 0)
                    {
                        slot.IsValid = false;
                        slot.ValidationMessage += "Rule 5. Num. of Slots cannot be zero";
                    }

                    // Cross-rule checks run only for rules that passed every single-rule check, so
                    // an invalid rule never blocks a later one.
                    if (slot.IsValid)
                    {
                        if (slot.ValidFromOverride == null && slot.ValidToOverride == null)
                        {
                            // Example: with two undated rules both starting at 09:00, the first is
                            // added to the set and the second fails Rule 1.
                            if (timeSpanCheck.Contains(slot.StartTime))
                            {
                                slot.IsValid = false;
                                slot.ValidationMessage += "Rule 1. Only one 'Start Time' without a Valid To / From date allowed per starting time";
                            }
                            else
                            {
                                timeSpanCheck.Add(slot.StartTime);
                            }
                        }

                        if (slot.ValidFromOverride != null && slot.ValidToOverride != null)
                        {
                            if (!dateRangedRules.ContainsKey(slot.StartTime))
                            {
                                // The first dated range for a start time is accepted without
                                // comparison.
                                dateRangedRules.Add(slot.StartTime, new List<DateRange>() { new DateRange(slot.ValidFromOverride.Value, slot.ValidToOverride.Value) });
                            }
                            else
                            {
                                // a set off rules already exist for this start time, check against their valid from and too dates to make sure they don't overlap

                                bool goodToGo = true;

                                // The two ends of the new range are tested against each
                                // accepted range, and so is a new range that encloses an accepted
                                // one, which has neither end inside it. A message is appended for
                                // each range that conflicts.
                                DateRange newRange = new DateRange(slot.ValidFromOverride.Value, slot.ValidToOverride.Value);
                                // New ranges are compared only with accepted ranges; a rejected
                                // range is never added, so later rules are not compared with it.
                                // Example: with the 1st to the 10th accepted at 09:00, a new range
                                // from the 5th to the 15th has its From inside and fails, while
                                // the 11th to the 20th passes and is added.
                                foreach (DateRange dateRange in dateRangedRules[slot.StartTime])
                                {
                                    if (dateRange.Includes(slot.ValidFromOverride.Value) || dateRange.Includes(slot.ValidToOverride.Value) || newRange.Includes(dateRange))
                                    {
                                        goodToGo = false;
                                        slot.IsValid = false;
                                        slot.ValidationMessage += "Rule 3. For a given 'Start Time' the 'Valid To/From' rules can not over lap at that same time";
                                    }
                                }

                                if (goodToGo)
                                {
                                    dateRangedRules[slot.StartTime].Add(newRange);
                                }
                            }
                        }
                    }
                }
            }
            return GlobalSlotConfig.All(slot => slot.IsValid);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so setters call
        /// this with no argument. The null-conditional invoke does nothing when there are no
        /// subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Generic form of the setter pattern. When EqualityComparer&lt;T&gt;.Default finds the
        /// values equal it returns false and raises nothing; otherwise it stores the value, raises
        /// PropertyChanged for the caller's name and returns true.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
