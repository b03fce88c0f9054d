namespace RalreLia.Shared.Project.CustomForms
{
    // This is the class used to pass the data through to the VUE GUI
    // If you want to receive the original field data back also, you'll need to join it onto FieldPath
    public class CustomFieldUpdater
    {
        public int Id { get; set; }
        public int FieldId { get; set; }
        public string DataValue { get; set; }
        // If this Value is used - we should join on the FieldPath to get the FieldId.
        public string FieldPath { get; set; }
        // join the PKeys together for when we return back data to the Vue GUI
        public string PKeyProxy
        {
            // Example: FieldId 7 and Id 42 give "7-42", so the key stays unique across fields
            // sharing the same Id.
            get { return $"{FieldId}-{Id}"; }
        }

        public CustomFieldUpdater()
        {
        }

        /// <summary>
        /// Use when the field is known by id; FieldPath stays null.
        /// </summary>
        public CustomFieldUpdater(int id, int fieldId, string dataValue)
        {
            Id = id;
            FieldId = fieldId;
            DataValue = dataValue;
        }

        /// <summary>
        /// Use when the field is known only by path; FieldId stays 0 until the path is joined to a
        /// field.
        /// </summary>
        public CustomFieldUpdater(int id, string fieldPath, string dataValue)
        {
            Id = id;
            FieldPath = fieldPath;
            DataValue = dataValue;
        }

        public override string ToString()
        {
            return
                $"Id: {Id}. FieldId: {FieldId}. FieldPath: {FieldPath}. DataValue: {DataValue}.";
        }
    }
    /// <summary>
    /// Counters for one update run, rendered as a single line by ReportAsString.
    /// </summary>
    public class CustomFieldUpdaterReport
    {
        public int UpdatesToMakeCount { get; set; }
        public int UpdateNotRequiredCount { get; set; }
        public int FieldNotFoundCount { get; set; }
        public int UpdatesMadeCount { get; set; }
        public int SanitisedCount { get; set; }

        public string ReportAsString()
        {
            return $"Updates: {UpdatesToMakeCount}. Completed: {UpdatesMadeCount}. Not Required: {UpdateNotRequiredCount}. Field Not Found: {FieldNotFoundCount}. Sanitised {SanitisedCount}";
        }
    }
}
