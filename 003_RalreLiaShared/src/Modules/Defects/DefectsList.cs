using System;
using System.Runtime.Serialization;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Modules.Defects
{
    /// <summary>
    /// A defect row for the defect grid and the defect tab of an item. Members keep their own
    /// names on the wire, as the tab reads them through the plain REST deserializer. Every member
    /// omits its default value.
    /// </summary>
    [DataContract()]
    public class DefectsList : IModuleBase, IModuleLockArchiveDelete, IId, IHasDefectParent
    {
        /// <summary>
        /// Id and DefectId are separate members. A zero in either is left off the wire, so a reader
        /// that finds no key gets 0.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int Id { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int DefectId { get; set; }

        /// <summary>
        /// For nullable members only null is dropped, so a LegacyId of 0 is still sent.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? LegacyId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int ModuleId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int ProjectId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Title { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ShortDescription { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string BusinessImpact { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Priority { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Severity { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Status { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Process { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string SubProcess { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ProcessStatus { get; set; }

        /// <summary>
        /// ProcessId is a plain int, so 0 is left off the wire. SubProcessId and ProcessStatusId
        /// are nullable, so 0 is sent and only null is dropped.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int ProcessId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? SubProcessId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? ProcessStatusId { get; set; }

        /// <summary>
        /// EnteredProcessOn cannot be null, so DateTime.MinValue is left off the wire and a reader
        /// gets its own default.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DateTime EnteredProcessOn { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string AssignedToDisplayName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public DateTime? CreatedOn { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string InstanceTitle { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? InstanceId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int? InstanceModuleId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string InstanceModule { get; set; }

        /// <summary>
        /// False flags are left off the wire, so a missing IsLocked, IsArchived or IsDeleted means
        /// false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsLocked { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsArchived { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public bool IsDeleted { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int CustomDataId { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string RandomKey { get; set; }
    }
}
