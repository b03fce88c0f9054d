/*
 * Defines the flat set of properties that a grid row exposes, so one grid can show items from any
 * module through the same members. It covers ids, process and status, display names for people,
 * state flags, and a fixed number of generic slots for custom data, extensions and blueprints.
 * Implementers hold the values, and the interface adds no behaviour.
 */
using System;


namespace RalreLia.Shared.Project.Common
{
    public interface ICommonGridViewProperties
    {
        int ModuleId { get; set; }
        int Id { get; set; }
        int ProjectId { get; set; }

        string Process { get; set; }
        string SubProcess { get; set; }
        DateTime EnteredProcessOn { get; set; }
        int ProcessId { get; set; }
        /// <summary>
        /// ProcessId is required, but SubProcessId and ProcessStatusId are nullable, so a row can
        /// be in a process with no sub-process or status id.
        /// </summary>
        int? SubProcessId { get; set; }
        string ProcessStatus { get; set; }
        int? ProcessStatusId { get; set; }
        string Description { get; set; }
        /// <summary>
        /// EnteredProcessOn always holds a value, while CreatedOn may be null.
        /// </summary>
        DateTime? CreatedOn { get; set; }
        string CreatedByDisplayName { get; set; }
        string AssignedToDisplayName { get; set; }
        string DelegateTo1DisplayName { get; set; }
        string DelegateTo2DisplayName { get; set; }
        string FontIcon { get; set; }
        bool PreventNewLinks { get; set; }
        bool IsArchived { get; set; }
        bool IsLocked { get; set; }
        bool IsDeleted { get; set; }
        //custom
        string RandomKey { get; set; }
        /// <summary>
        /// The custom slots are fixed in count: ten strings, five lists, four dates, four flags,
        /// three whole numbers and three decimals. Adding a slot changes every implementer.
        /// </summary>
        int CustomDataId { get; set; }
        string CustomProperty1 { get; set; }

        string CustomProperty2 { get; set; }

        string CustomProperty3 { get; set; }

        string CustomProperty4 { get; set; }

        string CustomProperty5 { get; set; }

        string CustomProperty6 { get; set; }

        string CustomProperty7 { get; set; }

        string CustomProperty8 { get; set; }

        string CustomProperty9 { get; set; }

        string CustomProperty10 { get; set; }

        string CustomList1 { get; set; }

        string CustomList2 { get; set; }

        string CustomList3 { get; set; }

        string CustomList4 { get; set; }

        string CustomList5 { get; set; }

        DateTime? CustomDate1 { get; set; }

        DateTime? CustomDate2 { get; set; }

        DateTime? CustomDate3 { get; set; }

        DateTime? CustomDate4 { get; set; }

        /// <summary>
        /// Flags are plain bools, so an unset flag reads false, unlike the nullable date and number
        /// slots.
        /// </summary>
        bool CustomFlag1 { get; set; }

        bool CustomFlag2 { get; set; }

        bool CustomFlag3 { get; set; }

        bool CustomFlag4 { get; set; }

        long? CustomInt1 { get; set; }

        long? CustomInt2 { get; set; }

        long? CustomInt3 { get; set; }

        decimal? CustomDec1 { get; set; }

        decimal? CustomDec2 { get; set; }

        decimal? CustomDec3 { get; set; }

        //extensions
        string Extension1 { get; set; }

        string Extension2 { get; set; }

        string Extension3 { get; set; }
        //blueprints
        string BlueprintCol1 { get; set; }
        string BlueprintCol2 { get; set; }

        DateTime? LastModifiedDate { get; set; }
    }
}
