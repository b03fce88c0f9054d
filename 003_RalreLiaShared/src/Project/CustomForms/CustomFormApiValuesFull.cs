/*
 * Extends the lite value record with the names and control details of the form, section and field
 * that the value belongs to, plus who last changed it and when. FieldPath is not stored; it is
 * built from, and parsed into, FormName, SectionName and FieldName.
 */
using System;

namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomFormApiValuesFull : CustomFormApiValuesLite
    {
        public string FormName { get; set; }

        public string SectionName { get; set; }

        public string FieldName { get; set; }

        public string InternalName { get; set; }

        public string ControlType { get; set; }

        public string Options { get; set; }

        public string FieldPath
        {
            get { return $"{FormName}\\{SectionName}\\{FieldName}"; }
            // Setting "Form\Sec\Field" fills the three names, and any other number of
            // backslash-separated parts throws. A name that itself contains a backslash therefore
            // fails a get-then-set round trip.
            set
            {
                var parts = value.Split('\\');
                if (parts.Length != 3)
                    throw new Exception($"Invalid Field Path: {value}, must be in the format 'FormName\\SectionName\\FieldName'");
                FormName = parts[0];
                SectionName = parts[1];
                FieldName = parts[2];
            }
        }
        public DateTime? LastModifiedDate { get; set; }
        public string LastModifiedBy { get; set; }

        public CustomFormApiValuesFull()
        {

        }

        public CustomFormApiValuesFull(int instanceId, int fieldId, string fieldValue, DateTime? lastModified, string lastModifiedBy)
        {
            InstanceId = instanceId;
            FieldId = fieldId;
            FieldValue = fieldValue;
            LastModifiedDate = lastModified;
            LastModifiedBy = lastModifiedBy;
        }
    }
}
