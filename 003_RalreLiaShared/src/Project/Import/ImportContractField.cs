/*
 * Maps columns of an imported sheet onto named target fields, and holds a catalogue of field names
 * grouped by subject: archive state, deployment units, custom fields, dependencies, notes,
 * blueprints, defect and contact links, contacts, attachments and history. ImportDataContract
 * keeps lists of ImportContractField for its matching, detail, custom and special columns.
 */
namespace RalreLia.Shared.Project.Import
{
    /// <summary>
    /// Pairs a column position in the source file with the name of the field that column feeds.
    /// </summary>
    public class ImportContractField
    {
        public int ColumnIndex { get; set; }
        /// <summary>
        /// Neither constructor sets ColumnName, so it stays null unless a caller assigns it.
        /// </summary>
        public string ColumnName { get; set; }
        public string TargetField { get; set; }

        /// <summary>
        /// Leaves ColumnIndex at 0 and both ColumnName and TargetField null.
        /// </summary>
        public ImportContractField() { }

        /// <summary>
        /// Sets only the column position and the target; ColumnName is left null.
        /// </summary>
        public ImportContractField(int columnIndex, string field)
        {
            ColumnIndex = columnIndex;
            TargetField = field;
        }
    }

    /// <summary>
    /// Each member holds a string equal to its own name; for example,
    /// ImportContractSpecialFields.NoteText holds "NoteText". They are public static fields, not
    /// constants.
    /// </summary>
    public static class ImportContractSpecialFields
    {
        public static string IsArchived = "IsArchived";
        public static string AppStatus = "AppStatus";
        public static string SupersededByAppId = "SupersededByAppId";
        public static string SupersededByLegacyId = "SupersededByLegacyId";

        public static string DeployUnitName = "DeployUnitName";
        public static string DeployUnitSlotTime = "DeployUnitSlotTime";
        
        /// <summary>
        /// Custom field group: the field id and value, plus when, by whom and under which legacy id
        /// the value was set.
        /// </summary>
        public static string CustomFieldId = "CustomFieldId";
        public static string CustomFieldValue = "CustomFieldValue";
        public static string CustomFieldLastUpdated = "CustomFieldLastUpdated";
        public static string CustomFieldUserName = "CustomFieldUserName";
        public static string CustomFieldLegacyId = "CustomFieldLegacyId";

        public static string DependencyChildModule = "DependencyChildModule";
        public static string DependencyChildId = "DependencyChildId";
        public static string DependencyChildLegacyId = "DependencyChildLegacyId";

        public static string NoteText = "NoteText";
        public static string NoteDate = "NoteDate";
        public static string NoteProcess = "NoteProcess";
        public static string NoteUserName = "NoteUserName";

        public static string BlueprintId = "BlueprintId";
        public static string BlueprintPath = "BlueprintPath";

        public static string DefectLinkInstanceId = "DefectLinkInstanceId";
        public static string DefectLinkLegacyInstanceId = "DefectLinkLegacyInstanceId";

        /// <summary>
        /// ContactLink names describe the contact being linked (id, type, names, email, account).
        /// The Contact* names that follow give the id of the record on the other side of the link,
        /// one per kind of record.
        /// </summary>
        public static string ContactLinkId = "ContactLinkId";
        public static string ContactLinkType = "ContactLinkType";
        public static string ContactLinkFirstName = "ContactLinkFirstName";
        public static string ContactLinkLastName = "ContactLinkLastName";
        public static string ContactLinkEmail = "ContactLinkEmail";
        public static string ContactLinkSamAccount = "ContactLinkSamAccount";

        public static string ContactMigrationId = "ContactMigrationId";
        public static string ContactAppId = "ContactAppId";
        public static string ContactDeviceId = "ContactDeviceId";
        public static string ContactDeploymentUnitId = "ContactDeploymentUnitId";
        public static string ContactDefectId = "ContactDefectId";
        public static string ContactTaskId = "ContactTaskId";
        public static string ContactBespokeId = "ContactBespokeId";
        public static string ContactMailboxId = "ContactMailboxId";
        public static string ContactLinkLegacyId = "ContactLinkLegacyId";
        public static string ContactLegacyMigrationId = "ContactLegacyMigrationId";

        /// <summary>
        /// Attachment group: file name, type, when and by whom it was added, and a folder to search
        /// for the file.
        /// </summary>
        public static string AttachmentFileName = "AttachmentFileName";
        public static string AttachmentType = "AttachmentType";
        public static string AttachmentAddedOn = "AttachmentAddedOn";
        public static string AttachmentAddedBy = "AttachmentAddedBy";
        public static string AttachmentSearchFolder = "AttachmentSearchFolder";

        /// <summary>
        /// History group: process type, process and sub-process, with the update time and user
        /// name.
        /// </summary>
        public static string HistoryProcessType = "HistoryProcessType";
        public static string HistoryProcess = "HistoryProcess";
        public static string HistorySubProcess = "HistorySubProcess";
        public static string HistoryProcessUpdatedOn = "HistoryProcessUpdatedOn";
        public static string HistoryProcessUsername = "HistoryProcessUsername";
    }
}
