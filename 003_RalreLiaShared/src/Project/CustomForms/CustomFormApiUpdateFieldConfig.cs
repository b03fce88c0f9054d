/*
 * Carries the configuration of one custom form field for an API update: its form, section and
 * module ids, its control type and options, its layout, visibility and history flags, and a
 * DeleteThis flag.
 */
namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomFormApiUpdateFieldConfig
    {
        public int CustomFormId { get; set; }
        public int SectionId { get; set; }
        public int ModuleId { get; set; }
        public int FieldId { get; set; }
        public string ControlType { get; set; }
        public string FieldName { get; set; }
        public string Options { get; set; }
        public string ClientStyle { get; set; }
        public string WebStyle { get; set; }
        public int DisplayOrder { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsVisible { get; set; }
        public bool AddFilter { get; set; }
        public bool RetainHistory { get; set; }
        public bool DisableHistory { get; set; }
        public int Width { get; set; }
        public bool OnNewLine { get; set; }
        public string Watermark { get; set; }
        public string ToolTip { get; set; }
        public string DefaultValue { get; set; }
        public string Tag { get; set; }
        public int Flags { get; set; }
        public int? LegacyId { get; set; }
        public int? InternalId { get; set; }
        public string InternalName { get; set; }
        public bool DeleteThis { get; set; }

        /// <summary>
        /// The defaults differ from the type defaults only for IsVisible, which is true, and Width,
        /// which is 12. Every other flag starts false, and LegacyId and InternalId start null.
        /// </summary>
        public CustomFormApiUpdateFieldConfig()
        {
            IsVisible = true;
            Width = 12;
        }
    }
}
