/*
 * Carries the configuration of one custom form section for an API update, including its name,
 * order, visibility and a DeleteThis flag. The constructor makes new sections visible by default,
 * and InternalId stays null.
 */
namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomFormApiUpdateSectionConfig
    {
        public int SectionId { get; set; }
        public int CustomFormId { get; set; }
        public string SectionName { get; set; }
        public bool IsVisible { get; set; }
        public int DisplayOrder { get; set; }
        public string Tooltip { get; set; }
        public string InternalName { get; set; }
        public int? InternalId { get; set; }
        public string Tag { get; set; }
        public int Flags { get; set; }
        public bool DeleteThis { get; set; }

        public CustomFormApiUpdateSectionConfig()
        {
            IsVisible = true;
        }
    }
}
