/*
 * Option sets that drive an import, one for links and one for surveys. Each names the file type,
 * worksheet and first data row, plus lists of ImportContractField mappings. The survey contract
 * also offers a lookup of a mapping by target field name that never returns null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalreLia.Shared.Project.Links;

namespace RalreLia.Shared.Project.Import
{
    public class ImportLinksContract
    {

        /// <summary>
        /// Explicit values start at 1, so an unassigned FileType holds 0, which names neither
        /// member; it has to be set before use.
        /// </summary>
        public enum FileTypes
        {
            [Description("Excel")]
            Excel = 1,
            [Description("Csv")]
            Csv = 2
        }

        public FileTypes FileType { get; set; }

        public string WorkSheetName { get; set; }

        public int StartDataRowIndex { get; set; }

        public ImportLinkActions ImportLinkAction { get; set; }

        public string LinkTag { get; set; }

        public int? LinkTagId { get; set; }

        public bool CreateIfNotFoundApps { get; set; }

        public bool CreateAppsInPending { get; set; }

        public bool CreateIfNotFoundUsers { get; set; }

        public bool CreateIfNotFoundDevices { get; set; }

        public bool CreateIfNotFoundMail { get; set; }

        public bool CreateIfNotFoundBespoke { get; set; }

        public bool UseCustomMatch { get; set; }

        public List<ImportContractField> AppLinkFields { get; set; }

        public List<ImportContractField> UserLinkFields { get; set; }

        public List<ImportContractField> DeviceLinkFields { get; set; }

        public List<ImportContractField> MailboxLinkFields { get; set; }

        public List<ImportContractField> BespokeLinkFields { get; set; }
        
        public List<ImportContractField> SpecialLinkFields { get; set; }

        /// <summary>
        /// Defaults the action to Create and gives each field list an empty instance; the boolean
        /// switches all start false.
        /// </summary>
        public ImportLinksContract()
        {
            ImportLinkAction = ImportLinkActions.Create;
            AppLinkFields = new List<ImportContractField>();
            UserLinkFields = new List<ImportContractField>();
            DeviceLinkFields = new List<ImportContractField>();
            MailboxLinkFields = new List<ImportContractField>();
            BespokeLinkFields = new List<ImportContractField>();
            SpecialLinkFields = new List<ImportContractField>();
        }
    }

    public class ImportSurveysContract
    {
        public enum FileTypes
        {
            [Description("Excel")]
            Excel = 1,
            [Description("Csv")]
            Csv = 2
        }

        public FileTypes FileType { get; set; }

        public string WorkSheetName { get; set; }


        public int StartDataRowIndex { get; set; }

        public int ModuleId { get; set; }

        public int SurveyId { get; set; }

        public bool IsTestSignOffSurvey { get; set; }
        public List<ImportContractField> SurveyFields { get; set; }
        public List<ImportContractField> SurveyCustomFormFields { get; set; }

        /// <summary>
        /// Both field lists start empty; FileType, the ids and the flag keep their defaults.
        /// </summary>
        public ImportSurveysContract()
        {
            SurveyFields = new List<ImportContractField>();
            SurveyCustomFormFields = new List<ImportContractField>();
        }

        /// <summary>
        /// Finds the first mapping whose TargetField equals name, ignoring case. If there is none,
        /// it returns a new ImportContractField built from -1 and name, so callers can read the
        /// result without a null check. For example, with mappings for "Status" and "Owner", asking
        /// for "status" returns the first, while asking for "Due" returns a new one.
        /// </summary>
        public ImportContractField GetSurveyField(string name)
        {
            var field = SurveyFields.FirstOrDefault(x => x.TargetField.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (field == null) { return new ImportContractField(-1, name); }
            return field;
        }
    }
}
