/*
 * Data types for deployment-unit scheduling: a grid row for a deployment unit serialized under
 * short DataContract names, a slot status record, a partial slot update, and a slot utilisation
 * record with computed display values. A report type gathers update outcomes.
 * DeploymentUnitUpdateReport is filled by adding Report entries to Results; its methods then sum
 * or concatenate the per-report id lists, and GetApiClientResult turns the totals into one
 * MsMessage with a header and status. DeploymentUnitSlotUpdate pairs each value with a Specified
 * flag, so a caller can mark which fields it carries.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace RalreLia.Shared.Modules.DeploymentUnits
{
    /// <summary>
    /// DataContract serialization writes only members marked DataMember, under their Name values.
    /// Serialized data therefore uses keys such as "id", "a" and "utc1" rather than the property
    /// names.
    /// </summary>
    [DataContract]
    public class DeploymentUnitsList : CommonGridViewProperties, IModuleBase, IModuleLockArchiveDelete, IId
    {
        /// <summary>
        /// EmitDefaultValue = false leaves a member out when it holds its default (0, false or
        /// null), so a reader sees no key and falls back to the default. For example, a false
        /// IsCompleted or a null StartDate is not written at all. Members without this setting,
        /// such as "b" and "utc1", are always written.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public int DeployUnitId { get; set; }
        [DataMember(Name = "a", EmitDefaultValue = false)]
        public int TargetModuleId { get; set; }
        [DataMember(Name = "a1", EmitDefaultValue = false)]
        public string TargetModule { get; set; }
        [DataMember(Name = "b")]
        public string DeployUnit { get; set; }
        [DataMember(Name = "utc1")]
        public bool UseUtcTimeOffset { get; set; }
        [DataMember(Name = "utc2")]
        public decimal? UtcTimeOffset { get; set; }
        [DataMember(Name = "c")]
        public string ShortLocation { get; set; }
        [DataMember(Name = "d")]
        public string Priority { get; set; }
        [DataMember(Name = "e")]
        public string Status { get; set; }
        [DataMember(Name = "e1", EmitDefaultValue = false)]
        public string Email { get; set; }
        [DataMember(Name = "e2", EmitDefaultValue = false)]
        public string Email2 { get; set; }

        [DataMember(Name = "f", EmitDefaultValue = false)]
        public DateTime? StartDate { get; set; }
        [DataMember(Name = "g", EmitDefaultValue = false)]
        public bool StartDateIsAllDay { get; set; }
        [DataMember(Name = "h", EmitDefaultValue = false)]
        public DateTime? EndDate { get; set; }
        [DataMember(Name = "i", EmitDefaultValue = false)]
        public bool EndDateIsAllDay { get; set; }
        [DataMember(Name = "j", EmitDefaultValue = false)]
        public bool UseGlobalSchedule { get; set; }
        [DataMember(Name = "k", EmitDefaultValue = false)]
        public bool IsBaseLineLocked { get; set; }
        [DataMember(Name = "l", EmitDefaultValue = false)]
        public DateTime? BaseLineLockedDate { get; set; }
        [DataMember(Name = "m", EmitDefaultValue = false)]
        public bool IsSignedOff { get; set; }
        [DataMember(Name = "n", EmitDefaultValue = false)]
        public DateTime? SignedOffDate { get; set; }
        [DataMember(Name = "o", EmitDefaultValue = false)]
        public string SignedOffBy { get; set; }
        [DataMember(Name = "p", EmitDefaultValue = false)]
        public bool IsCompleted { get; set; }
        [DataMember(Name = "q", EmitDefaultValue = false)]
        public DateTime? CompletionDate { get; set; }
    }

    /// <summary>
    /// Plain record of one instance's slot; both times are nullable, so an instance may carry no
    /// slot at all.
    /// </summary>
    public class DeploymentUnitSlotStatus
    {
        public int ProjectId { get; set; }
        public int DeployUnitId { get; set; }
        public int TargetModuleId { get; set; }
        public int InstanceId { get; set; }
        public DateTime? SlotStartTime { get; set; }
        public DateTime? SlotEndTime { get; set; }
        public bool IsException { get; set; }
        public string SlotStatus { get; set; }
        public string SlotNote { get; set; }
    }

    /// <summary>
    /// Each value is paired with a Specified flag that marks whether the value is included in the
    /// update. A value whose flag is false is still stored but is not marked.
    /// </summary>
    public class DeploymentUnitSlotUpdate
    {
        /// <summary>
        /// All flags start false and InstanceId is 0, so nothing is marked until the caller sets
        /// flags.
        /// </summary>
        public DeploymentUnitSlotUpdate()
        {
            DeployUnitSlotStartSpecified = false;
            DeployUnitSlotEndSpecified = false;
            SelfScheduleIsLockedSpecified = false;
            AllowExpiredSelfScheduleSpecified = false;
            IsSchedulingExceptionSpecified = false;
        }

        public DeploymentUnitSlotUpdate(int instanceId)
        {
            InstanceId = instanceId;
            DeployUnitSlotStartSpecified = false;
            DeployUnitSlotEndSpecified = false;
            SelfScheduleIsLockedSpecified = false;
            AllowExpiredSelfScheduleSpecified = false;
            IsSchedulingExceptionSpecified = false;
        }

        /// <summary>
        /// Copies every flag and value exactly as given. Nothing ties a value to its flag, so a
        /// value can be passed with its flag false.
        /// </summary>
        public DeploymentUnitSlotUpdate(int instanceId, bool deployUnitSlotStartSpecified,
            DateTime? deployUnitSlotStart, bool deployUnitSlotEndSpecified, DateTime? deployUnitSlotEnd,
            bool selfScheduleIsLockedSpecified, bool selfScheduleIsLocked, bool allowExpiredSelfScheduleSpecified,
            bool allowExpiredSelfSchedule, bool isSchedulingExceptionSpecified, bool isSchedulingException)
        {
            InstanceId = instanceId;
            DeployUnitSlotStartSpecified = deployUnitSlotStartSpecified;
            DeployUnitSlotStart = deployUnitSlotStart;
            DeployUnitSlotEndSpecified = deployUnitSlotEndSpecified;
            DeployUnitSlotEnd = deployUnitSlotEnd;
            SelfScheduleIsLockedSpecified = selfScheduleIsLockedSpecified;
            SelfScheduleIsLocked = selfScheduleIsLocked;
            AllowExpiredSelfScheduleSpecified = allowExpiredSelfScheduleSpecified;
            AllowExpiredSelfSchedule = allowExpiredSelfSchedule;
            IsSchedulingExceptionSpecified = isSchedulingExceptionSpecified;
            IsSchedulingException = isSchedulingException;
        }

        /// <summary>
        /// Marks both slot times as specified even when null is passed, so null start and end
        /// values are flagged. InstanceId is left at 0.
        /// </summary>
        public DeploymentUnitSlotUpdate(
            DateTime? deployUnitSlotStart, DateTime? deployUnitSlotEnd)
        {
            DeployUnitSlotStartSpecified = true;
            DeployUnitSlotStart = deployUnitSlotStart;
            DeployUnitSlotEndSpecified = true;
            DeployUnitSlotEnd = deployUnitSlotEnd;
            SelfScheduleIsLockedSpecified = false;
            AllowExpiredSelfScheduleSpecified = false;
            IsSchedulingExceptionSpecified = false;
            IsSchedulingException = false;
        }

        /// <summary>
        /// Makes the object a lock-only update: it sets the lock flag and clears every other flag.
        /// Calling it after the date constructor unflags the slot times but leaves their values in
        /// place.
        /// </summary>
        public void SetLocked(bool isLocked)
        {
            SelfScheduleIsLockedSpecified = true;
            SelfScheduleIsLocked = isLocked;
            DeployUnitSlotStartSpecified = false;
            DeployUnitSlotEndSpecified = false;
            AllowExpiredSelfScheduleSpecified = false;
            IsSchedulingExceptionSpecified = false;
            IsSchedulingException = false;
        }
        public int InstanceId { get; set; }
        public bool DeployUnitSlotStartSpecified { get; set; }
        public DateTime? DeployUnitSlotStart { get; set; }
        public bool DeployUnitSlotEndSpecified { get; set; }
        public DateTime? DeployUnitSlotEnd { get; set; }
        public bool SelfScheduleIsLockedSpecified { get; set; }
        public bool SelfScheduleIsLocked { get; set; }
        public bool AllowExpiredSelfScheduleSpecified { get; set; }
        public bool AllowExpiredSelfSchedule { get; set; }
        public bool IsSchedulingExceptionSpecified { get; set; }
        public bool IsSchedulingException { get; set; }
    }

    public class DeploymentUnitSlotUtilisation
    {
        public int ProjectId { get; set; }
        public int DeployUnitId { get; set; }
        public string DeployUnit { get; set; }
        public int TargetModuleId { get; set; }
        public DateTime SlotsStartTime { get; set; }
        public DateTime SlotsEndTime { get; set; }
        public int TotalSlots { get; set; }
        public int FreeSlots { get; set; }
        public int UsedSlots { get; set; }
        public int BlockedSlots { get; set; }
        public double Utilisation { get; set; }
        public string SlotStatus { get; set; }
        public string SlotNote { get; set; }

        /// <summary>
        /// Treats Utilisation as a fraction, e.g. 0.25 gives 25.
        /// </summary>
        public double UtilisationPercent
        {
            get { return Utilisation * 100; }
        }

        /// <summary>
        /// NotMapped tells Entity Framework not to map these members to columns.
        /// </summary>
        [NotMapped]
        public bool IsReserved { get; set; }

        [NotMapped]
        public bool IsLive
        {
            get
            {
                // Reads the local clock on every access, so the value changes over time without
                // any property being set. A slot whose end has just passed is no longer live.
                return SlotsEndTime > DateTime.Now;
            }
        }

        [NotMapped]
        public bool IsAvailable
        {
            get
            {
                // Needs both an end still in the future and at least one free slot; FreeSlots of 0
                // gives false.
                return SlotsEndTime > DateTime.Now && FreeSlots > 0;
            }
        }

        [NotMapped]
        public string CalendarAptMessage
        {
            get
            {
                // The P0 format multiplies by 100 and rounds to a whole percent using the current
                // culture's pattern, e.g. 0.256 shows as 26 % or 26% depending on culture.
                return $"Free Slots: {FreeSlots}. Total Slots: {TotalSlots}. Utilisation: {Utilisation:P0}.";
            }
        }

        [NotMapped]
        public string MenuCaption
        {
            get
            {
                // The f format gives the current culture's long date with short time, followed by
                // the free slot count in parentheses.
                return $"{SlotsStartTime:f} ({FreeSlots})";
            }
        }
    }

    public class DeploymentUnitUpdateReport
    {
        public List<Report> Results { get; set; }

        public DeploymentUnitUpdateReport()
        {
            Results = new List<Report>();
        }

        /// <summary>
        /// Sums the four id counts over all reports. If any report has ErrorIsLocked, the sums are
        /// discarded and an Error message with only a header is returned. Otherwise the header
        /// lists the totals, and the status is Warning when anything is locked or lacks free slots,
        /// else Success. E.g. 3 updated, 1 without slots and 0 locked gives Warning; an empty
        /// Results gives all zeros and Success.
        /// </summary>
        public MsMessage GetApiClientResult()
        {
            bool errorIsLocked = false;
            int lockedCount = 0;
            int updatedCount = 0;
            int noChangeCount = 0;
            int noSlotsCount = 0;

            foreach (Report report in Results)
            {
                // Expects each Report's lists to be non-null, as both Report constructors create
                // them.
                lockedCount += report.Locked.Count;
                updatedCount += report.Updated.Count;
                noChangeCount += report.NoChange.Count;
                noSlotsCount += report.NoSlots.Count;

                if (report.ErrorIsLocked)
                {
                    errorIsLocked = true;
                }
            }

            MsMessage result = new MsMessage();

            if (errorIsLocked)
            {
                result.Header = "Deployment Unit is Locked";
                result.Status = MsMessageStatus.Error;
                return result;
            }

            result.Header = $"Updated: {updatedCount}, No free Slots: {noSlotsCount}, No Change: {noChangeCount}, Locked, {lockedCount}";
            // No-change entries never affect the status.
            result.Status = lockedCount > 0 ? MsMessageStatus.Warning : MsMessageStatus.Success;

            if (noSlotsCount > 0)
            {
                result.Status = MsMessageStatus.Warning;
            }

            return result;
        }

        /// <summary>
        /// Concatenates the per-report lists in Results order and keeps duplicates across reports;
        /// the other three Get...Ids methods work the same way.
        /// </summary>
        public List<int> GetLockedIds()
        {
            List<int> ids = new List<int>();
            foreach (Report report in Results)
            {
                ids.AddRange(report.Locked);
            }

            return ids;
        }

        public List<int> GetUpdatedIds()
        {
            List<int> ids = new List<int>();
            foreach (Report report in Results)
            {
                ids.AddRange(report.Updated);
            }

            return ids;
        }

        public List<int> GetNoChangeIds()
        {
            List<int> ids = new List<int>();
            foreach (Report report in Results)
            {
                ids.AddRange(report.NoChange);
            }

            return ids;
        }

        public List<int> GetNoSlotsIds()
        {
            List<int> ids = new List<int>();
            foreach (Report report in Results)
            {
                ids.AddRange(report.NoSlots);
            }

            return ids;
        }

        public class Report
        {
            public string Title { get; set; }
            public int DeployUnitId { get; set; }
            public bool ErrorIsLocked { get; set; }
            public List<int> Locked { get; set; }

            public List<int> Updated { get; set; }

            public List<int> NoChange { get; set; }

            public List<int> NoSlots { get; set; }

            /// <summary>
            /// Lists start empty so callers can add ids directly. This constructor leaves Title
            /// null and DeployUnitId 0.
            /// </summary>
            public Report()
            {
                Locked = new List<int>();
                Updated = new List<int>();
                NoChange = new List<int>();
                NoSlots = new List<int>();
            }

            public Report(string title, int duId)
            {
                Title = title;
                DeployUnitId = duId;
                Locked = new List<int>();
                Updated = new List<int>();
                NoChange = new List<int>();
                NoSlots = new List<int>();
            }
        }

    }
}
