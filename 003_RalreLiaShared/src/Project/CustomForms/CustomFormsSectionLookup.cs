/*
 * Plain record describing one custom form section for lookups, with its long and short display
 * names and paths plus its internal-name paths. ProjectId and SectionInternalId are nullable, and
 * IsVisible starts false because no constructor sets it.
 */
namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomFormsSectionLookup
    {
        public int? ProjectId { get; set; }
        public int ModuleId { get; set; }
        public int CustomFormId { get; set; }
        public int SectionId { get; set; }
        public string LongName { get; set; }
        public string ShortName { get; set; }
        public string LongSectionPath { get; set; }
        public string ShortSectionPath { get; set; }
        public string LongInternalSectionPath { get; set; }
        public string ShortInternalSectionPath { get; set; }
        public string TabName { get; set; }
        public string SectionName { get; set; }
        public string SectionInternalName { get; set; }
        public int? SectionInternalId { get; set; }
        public bool IsVisible { get; set; }

        public CustomFormsSectionLookup()
        {

        }
    }
}
