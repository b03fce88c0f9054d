/*
 * Flat record of one change to a custom form field, naming the form, section and field with their
 * ids and the old and new values as text.
 */
using System;

namespace RalreLia.Shared.Project.History
{
    public class CustomFormsHistoryView
    {
        public int ProjectId { get; set; }
        public string Module { get; set; }
        public int InstanceId { get; set; }
        public string Title { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public string FormName { get; set; }
        public string SectionName { get; set; }
        public string FieldName { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }

        /// <summary>
        /// Parses NewValue with double.TryParse under the current culture, so in an en-US culture
        /// "12.5" gives 12.5 while null, empty or "abc" give null instead of throwing; it is
        /// recomputed on each read.
        /// </summary>
        public double? NewValueAsNumber
        {
            get
            {
                if (!double.TryParse(NewValue, out var doub))
                {
                    return null;
                }
                return doub;
            }
        }

        public int HistoryId { get; set; }
        public int ModuleId { get; set; }
        public int CustomFormId { get; set; }
        public int SectionId { get; set; }
        public int FieldId { get; set; }

        public CustomFormsHistoryView()
        {
        }
    }
}
