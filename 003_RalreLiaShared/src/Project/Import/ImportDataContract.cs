/*
 * Describes one import job. It sets the module that receives the rows, the file type and
 * worksheet, the first data row, and whether to create missing records or update existing and
 * locked ones. It also sets how blank text, date and number cells are treated, optional blueprint
 * and process targets, and the column mappings and name/value parameters that drive the job.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace RalreLia.Shared.Project.Import
{
    public class ImportDataContract
    {
        public int TargetModule { get; set; }
        public FileTypes FileType { get; set; }
        public string WorkSheetName { get; set; }
        public int StartDataRowIndex { get; set; }
        public bool CreateIfNotFound { get; set; }
        public bool UpdateIfFound { get; set; }
        public bool AllowUpdateLocked { get; set; }
        public bool ImportBlankFields { get; set; }
        public bool ImportBlankDates { get; set; }
        public bool ImportBlankNumbers { get; set; }
        public int? AddToBlueprint1Id { get; set; }
        public string AddToBlueprint1Path { get; set; }
        public int? AddToBlueprint2Id { get; set; }
        public string AddToBlueprint2Path { get; set; }
        public int? MoveToProcessId { get; set; }
        public int? MoveToSubProcessId { get; set; }
        public string MoveToProcessPath { get; set; }
        /// <summary>
        /// MatchOnKey holds plain names, while MatchOnCustom holds full column mappings.
        /// </summary>
        public List<string> MatchOnKey { get; set; }
        public List<ImportContractField> MatchOnCustom { get; set; }
        public List<ImportContractField> ImportDetailFields { get; set; }
        public List<ImportContractField> ImportCustomFields { get; set; }
        public List<ImportContractField> ImportSpecialFields { get; set; }
        public List<ContractParam> ContractParams { get; set; }

        /// <summary>
        /// Values start at 1, so a FileTypes left at its default of 0 matches neither named member.
        /// </summary>
        public enum FileTypes
        {
            [Description("Excel")]
            Excel = 1,

            [Description("Csv")]
            Csv = 2
        }

        /// <summary>
        /// Creates every list empty, so callers can Add to them without null checks.
        /// </summary>
        public ImportDataContract() 
        {
            MatchOnKey = new List<string>();
            MatchOnCustom = new List<ImportContractField>();
            ImportDetailFields = new List<ImportContractField>();
            ImportCustomFields = new List<ImportContractField>();
            ImportSpecialFields = new List<ImportContractField>();
            ContractParams = new List<ContractParam>();
        }

        /// <summary>
        /// A free-form name/value pair; nothing here parses or checks either string.
        /// </summary>
        public class ContractParam
        {
            public string Param { get; set; }
            public string Value { get; set; }
        }
    }
}
