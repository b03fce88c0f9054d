/*
 * Describes one task as a flat row. It holds ids next to their display names (assignee, category,
 * priority, process), plus dates, the lock, archive and delete flags, and creation details. Every
 * property is a DataMember with EmitDefaultValue false, so the data contract serializer leaves out
 * any property still at its type default: null strings and nullables, zero ints, false flags and
 * DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;
using RalreLia.Shared.Interfaces;
 
namespace RalreLia.Shared.Modules.Tasks
{
    /// <summary>
    /// Under the data contract serializer only members marked DataMember are written, so a new
    /// property needs the attribute to travel.
    /// </summary>
    [DataContract()]
    public class TasksList : IModuleBase, IModuleLockArchiveDelete, IId
    {
        [DataMember(EmitDefaultValue = false)]
        public string Title { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ItemName { get; set; }

        /// <summary>
        /// Id and TaskId are separate properties with nothing here linking them, unlike NewTask
        /// where Id returns TaskId.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int Id { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int ModuleId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int ProjectId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int TaskId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Subject { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Process { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string SubProcess { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ProcessStatus { get; set; }

        /// <summary>
        /// Being non-nullable, an unset value is DateTime.MinValue, which is omitted and comes back
        /// as MinValue when read.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DateTime EnteredProcessOn { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime? StartDate { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime? DueDate { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime? ActualCompleteDate { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime? ForecastCompleteDate { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Guid? AssignedToId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string AssignedTo { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string AssignedToDisplayName { get; set; }

        /// <summary>
        /// A CategoryId of 0 is omitted, so a reader cannot tell zero from absent; the same holds
        /// for PriorityId, ProcessId and CustomDataId.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int CategoryId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Category { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int PriorityId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Priority { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int ProcessId { get; set; }

        /// <summary>
        /// Being nullable, only null is omitted here and a 0 is still written.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? SubProcessId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? ProcessStatusId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? LegacyId { get; set; }

        /// <summary>
        /// False flags are omitted, so an absent flag reads back as false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsLocked { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IsArchived { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public bool IsDeleted { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string RandomKey { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime CreatedOn { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public Guid? CreatedById { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string CreatedBy { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string CreatedByDisplayName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string TagList { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string TagIdList { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int CustomDataId { get; set; }
    }
}
