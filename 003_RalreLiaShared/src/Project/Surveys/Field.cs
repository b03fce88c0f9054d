namespace RalreLia.Shared.Project.Surveys
{
    /// <summary>
    /// A field that can be placed on a survey or test form: a special element (header, link
    /// table, picker...), a details field of the item, or a custom form field. ControlType names
    /// the renderer.
    /// </summary>
    public class Field
    {
        public enum FieldTypes
        {
            Special,
            Detail,
            Custom
        }

        public FieldTypes FieldType { get; set; }
        public int FieldId { get; set; }
        public string InternalName { get; set; }
        public string DisplayName { get; set; }
        public string ControlType { get; set; }

        public static Field NewSpecialField(string internalName, string displayName, string controlType)
        {
            return new Field { FieldType = FieldTypes.Special, InternalName = internalName, DisplayName = displayName, ControlType = controlType };
        }

        public static Field NewDetailField(string internalName, string displayName, string controlType)
        {
            return new Field { FieldType = FieldTypes.Detail, InternalName = internalName, DisplayName = displayName, ControlType = controlType };
        }

        public static Field NewCustomField(int fieldId, string displayName, string controlType)
        {
            return new Field { FieldType = FieldTypes.Custom, FieldId = fieldId, DisplayName = displayName, ControlType = controlType };
        }
    }
}
