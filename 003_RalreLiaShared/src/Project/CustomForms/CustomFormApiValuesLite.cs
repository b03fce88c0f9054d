/*
 * Holds one stored value of a custom field for one instance, keyed by instance id and field id. It
 * is the base that the full value record extends.
 */
namespace RalreLia.Shared.Project.CustomForms
{
    /// <summary>
    /// PreviousValue is not set by either constructor.
    /// </summary>
    public class CustomFormApiValuesLite : ICustomFormApiValuesLite
    {
        public int InstanceId { get; set; }
        public int FieldId { get; set; }
        public string FieldValue { get; set; }
        public string PreviousValue { get; set; }

        public CustomFormApiValuesLite()
        {
        }

        public CustomFormApiValuesLite(int instanceId, int fieldId, string fieldValue)
        {
            InstanceId = instanceId;
            FieldId = fieldId;
            FieldValue = fieldValue;
        }
    }
}
