/*
 * Holds one field's value for a form instance, alongside its previous value.
 */
namespace RalreLia.Shared.Project.CustomForms
{
    public interface ICustomFormApiValuesLite
    {
        int InstanceId { get; set; }
        int FieldId { get; set; }
        string FieldValue { get; set; }
        string PreviousValue { get; set; }
    }
}
