/*
 * Links a custom field's numeric id to its internal path and name, and derives two key strings
 * from them.
 */
namespace RalreLia.Shared.Project.CustomForms;
public class CustomFormPathToFieldToId
{
    public int FieldId { get; set; }
    public string InternalPath { get; set; }
    public string InternalName { get; set; }

    /// <summary>
    /// InternalName "Age" gives "CustomFieldName_Age", and FieldId 7 gives "CustomField_7".
    /// </summary>
    public string CustomFieldIntName => $"CustomFieldName_{InternalName}";
    public string CustomFieldIdName => $"CustomField_{FieldId}";

    public CustomFormPathToFieldToId()
    {
        
    }

    public CustomFormPathToFieldToId(int fieldId, string internalPath, string internalName)
    {
        FieldId = fieldId;
        InternalPath = internalPath;
        InternalName = internalName;
    }
}
