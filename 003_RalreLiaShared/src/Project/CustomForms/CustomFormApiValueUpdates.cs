/*
 * Carries one requested value change and identifies the field either by FieldId or by FieldPath.
 * Each constructor fills only one of the two, except the copy from the full record, which copies
 * both. The path constructor leaves FieldId at 0, and the copy from the lite record drops
 * PreviousValue.
 */
namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomFormApiValueUpdates
    {
        public string FieldPath { get; set; }
        public int InstanceId { get; set; }
        public int FieldId { get; set; }
        public string FieldValue { get; set; }

        public CustomFormApiValueUpdates()
        {
        }

        public CustomFormApiValueUpdates(int fieldId, int instanceId, string fieldValue)
        {
            InstanceId = instanceId;
            FieldId = fieldId;
            FieldValue = fieldValue;
        }

        public CustomFormApiValueUpdates(string path, int instanceId, string fieldValue)
        {
            InstanceId = instanceId;
            FieldPath = path;
            FieldValue = fieldValue;
        }

        public CustomFormApiValueUpdates(CustomFormApiValuesFull item)
        {
            InstanceId = item.InstanceId;
            FieldId = item.FieldId;
            FieldValue = item.FieldValue;
            FieldPath = item.FieldPath;
        }
        public CustomFormApiValueUpdates(CustomFormApiValuesLite item)
        {
            InstanceId = item.InstanceId;
            FieldId = item.FieldId;
            FieldValue = item.FieldValue;
        }

    }
}
