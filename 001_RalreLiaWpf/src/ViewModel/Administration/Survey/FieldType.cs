namespace RalreLia.Wpf.ViewModel.Administration.Survey;

/// <summary>
/// The possible field types on the folder custom form.
/// </summary>
public enum FieldType
{
    /// <summary>
    /// This is a basic displayfield. This includes everything except Special controls.
    /// </summary>
    DisplayField,

    /// <summary>
    /// This is a field on the custom form.
    /// </summary>
    CustomFormField,

    /// <summary>
    /// This is a special field, such as the attachments special field.
    /// </summary>
    SpecialControl
}
