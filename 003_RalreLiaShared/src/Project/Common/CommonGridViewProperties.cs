using System;
using System.Runtime.Serialization;

namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// Base of the compact grid rows: the process, ownership, state and custom columns every module
    /// shows. The short DataMember names are the wire contract and must not clash with the names
    /// the derived rows use.
    /// </summary>
    [DataContract]
    public class CommonGridViewProperties : ICommonGridViewProperties
    {
        /// <summary>
        /// A zero ProjectId or ModuleId is left off the wire, so a missing key means 0.
        /// </summary>
        [DataMember(Name = "pj", EmitDefaultValue = false)]
        public int ProjectId { get; set; }

        [DataMember(Name = "md", EmitDefaultValue = false)]
        public int ModuleId { get; set; }

        /// <summary>
        /// "iid" rather than "id" because derived rows use "id" for their own key.
        /// </summary>
        [DataMember(Name = "iid", EmitDefaultValue = false)]
        public int Id { get; set; }

        [DataMember(Name = "ttl", EmitDefaultValue = false)]
        public string Title { get; set; }

        /// <summary>
        /// LegacyId is nullable, so only null is dropped and 0 is still sent.
        /// </summary>
        [DataMember(Name = "lgc", EmitDefaultValue = false)]
        public int? LegacyId { get; set; }

        [DataMember(Name = "prc", EmitDefaultValue = false)]
        public string Process { get; set; }

        [DataMember(Name = "sprc", EmitDefaultValue = false)]
        public string SubProcess { get; set; }

        /// <summary>
        /// EnteredProcessOn cannot be null, so DateTime.MinValue is left off the wire and a reader
        /// gets its own default.
        /// </summary>
        [DataMember(Name = "eip", EmitDefaultValue = false)]
        public DateTime EnteredProcessOn { get; set; }

        /// <summary>
        /// ProcessId drops 0. SubProcessId and ProcessStatusId are nullable and drop only null, so
        /// 0 is sent for them.
        /// </summary>
        [DataMember(Name = "pid", EmitDefaultValue = false)]
        public int ProcessId { get; set; }

        [DataMember(Name = "spid", EmitDefaultValue = false)]
        public int? SubProcessId { get; set; }

        [DataMember(Name = "pst", EmitDefaultValue = false)]
        public string ProcessStatus { get; set; }

        [DataMember(Name = "psid", EmitDefaultValue = false)]
        public int? ProcessStatusId { get; set; }

        [DataMember(Name = "dsc", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "con", EmitDefaultValue = false)]
        public DateTime? CreatedOn { get; set; }

        [DataMember(Name = "cbn", EmitDefaultValue = false)]
        public string CreatedByDisplayName { get; set; }

        [DataMember(Name = "atn", EmitDefaultValue = false)]
        public string AssignedToDisplayName { get; set; }

        [DataMember(Name = "dt1n", EmitDefaultValue = false)]
        public string DelegateTo1DisplayName { get; set; }

        [DataMember(Name = "dt2n", EmitDefaultValue = false)]
        public string DelegateTo2DisplayName { get; set; }

        [DataMember(Name = "fic", EmitDefaultValue = false)]
        public string FontIcon { get; set; }

        /// <summary>
        /// False is left off the wire for every flag here, so a missing key means false.
        /// </summary>
        [DataMember(Name = "pnl", EmitDefaultValue = false)]
        public bool PreventNewLinks { get; set; }

        [DataMember(Name = "arc", EmitDefaultValue = false)]
        public bool IsArchived { get; set; }

        [DataMember(Name = "lck", EmitDefaultValue = false)]
        public bool IsLocked { get; set; }

        [DataMember(Name = "del", EmitDefaultValue = false)]
        public bool IsDeleted { get; set; }

        [DataMember(Name = "rk", EmitDefaultValue = false)]
        public string RandomKey { get; set; }

        [DataMember(Name = "cdi", EmitDefaultValue = false)]
        public int CustomDataId { get; set; }

        /// <summary>
        /// For strings only null is dropped. An empty string is still sent.
        /// </summary>
        [DataMember(Name = "cp1", EmitDefaultValue = false)]
        public string CustomProperty1 { get; set; }

        [DataMember(Name = "cp2", EmitDefaultValue = false)]
        public string CustomProperty2 { get; set; }

        [DataMember(Name = "cp3", EmitDefaultValue = false)]
        public string CustomProperty3 { get; set; }

        [DataMember(Name = "cp4", EmitDefaultValue = false)]
        public string CustomProperty4 { get; set; }

        [DataMember(Name = "cp5", EmitDefaultValue = false)]
        public string CustomProperty5 { get; set; }

        [DataMember(Name = "cp6", EmitDefaultValue = false)]
        public string CustomProperty6 { get; set; }

        [DataMember(Name = "cp7", EmitDefaultValue = false)]
        public string CustomProperty7 { get; set; }

        [DataMember(Name = "cp8", EmitDefaultValue = false)]
        public string CustomProperty8 { get; set; }

        [DataMember(Name = "cp9", EmitDefaultValue = false)]
        public string CustomProperty9 { get; set; }

        [DataMember(Name = "cp10", EmitDefaultValue = false)]
        public string CustomProperty10 { get; set; }

        [DataMember(Name = "cl1", EmitDefaultValue = false)]
        public string CustomList1 { get; set; }

        [DataMember(Name = "cl2", EmitDefaultValue = false)]
        public string CustomList2 { get; set; }

        [DataMember(Name = "cl3", EmitDefaultValue = false)]
        public string CustomList3 { get; set; }

        [DataMember(Name = "cl4", EmitDefaultValue = false)]
        public string CustomList4 { get; set; }

        [DataMember(Name = "cl5", EmitDefaultValue = false)]
        public string CustomList5 { get; set; }

        [DataMember(Name = "cdt1", EmitDefaultValue = false)]
        public DateTime? CustomDate1 { get; set; }

        [DataMember(Name = "cdt2", EmitDefaultValue = false)]
        public DateTime? CustomDate2 { get; set; }

        [DataMember(Name = "cdt3", EmitDefaultValue = false)]
        public DateTime? CustomDate3 { get; set; }

        [DataMember(Name = "cdt4", EmitDefaultValue = false)]
        public DateTime? CustomDate4 { get; set; }

        /// <summary>
        /// Custom flags drop false, so an unset flag and a false flag look the same to a reader.
        /// </summary>
        [DataMember(Name = "cf1", EmitDefaultValue = false)]
        public bool CustomFlag1 { get; set; }

        [DataMember(Name = "cf2", EmitDefaultValue = false)]
        public bool CustomFlag2 { get; set; }

        [DataMember(Name = "cf3", EmitDefaultValue = false)]
        public bool CustomFlag3 { get; set; }

        [DataMember(Name = "cf4", EmitDefaultValue = false)]
        public bool CustomFlag4 { get; set; }

        /// <summary>
        /// Custom ints are nullable: null is dropped and 0 is sent. Unlike the flags, this keeps
        /// unset apart from zero.
        /// </summary>
        [DataMember(Name = "ci1", EmitDefaultValue = false)]
        public long? CustomInt1 { get; set; }

        [DataMember(Name = "ci2", EmitDefaultValue = false)]
        public long? CustomInt2 { get; set; }

        [DataMember(Name = "ci3", EmitDefaultValue = false)]
        public long? CustomInt3 { get; set; }

        /// <summary>
        /// As with the custom ints, null is dropped and 0 is sent.
        /// </summary>
        [DataMember(Name = "cdc1", EmitDefaultValue = false)]
        public decimal? CustomDec1 { get; set; }

        [DataMember(Name = "cdc2", EmitDefaultValue = false)]
        public decimal? CustomDec2 { get; set; }

        [DataMember(Name = "cdc3", EmitDefaultValue = false)]
        public decimal? CustomDec3 { get; set; }

        [DataMember(Name = "ex1", EmitDefaultValue = false)]
        public string Extension1 { get; set; }

        [DataMember(Name = "ex2", EmitDefaultValue = false)]
        public string Extension2 { get; set; }

        [DataMember(Name = "ex3", EmitDefaultValue = false)]
        public string Extension3 { get; set; }

        [DataMember(Name = "bp1", EmitDefaultValue = false)]
        public string BlueprintCol1 { get; set; }

        [DataMember(Name = "bp2", EmitDefaultValue = false)]
        public string BlueprintCol2 { get; set; }

        /// <summary>
        /// LastModifiedDate is nullable, so it is left off only when null.
        /// </summary>
        [DataMember(Name = "lmd", EmitDefaultValue = false)]
        public DateTime? LastModifiedDate { get; set; }
    }
}
