/*
 * Data holders that carry extension settings, custom forms and service plans between callers. A
 * group bundles its fields, a report data source, static key/value data and site entries, while
 * the plan types pair a module id with field updates and a data source. Constructors create the
 * collections empty so callers can add to them at once. Nothing here validates or persists values.
 */
using System.Collections.Generic;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Reporting.Support;

namespace RalreLia.Shared.Project.Extensions
{
    /// <summary>
    /// One named, labelled setting; ControlType, Options and Value are free strings with no parsing
    /// or checks here.
    /// </summary>
    public class ExtensionConfigField
    {
        public int FieldId { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string ControlType { get; set; }
        public string Options { get; set; }
        public string Value { get; set; }

        public ExtensionConfigField()
        {
        }
    }

    public class ExtensionConfigGroup
    {
        public int ExtensionId { get; set; }
        public string InternalName { get; set; }
        public string SectionName { get; set; }
        public int SectionId { get; set; }
        public int ModuleId { get; set; }
        public string Module { get; set; }
        public int ProjectId { get; set; }
        public string Project { get; set; }
        public string UITab { get; set; }
        public ReportDataSource DataSource { get; set; }
        public List<ExtensionConfigField> Fields { get; set; }
        /// <summary>
        /// StaticData and SccmSites are lists of pairs rather than dictionaries, so they keep
        /// insertion order and allow the same key more than once; finding an entry by key means
        /// scanning the list.
        /// </summary>
        public List<KeyValuePair<string, string>> StaticData { get; set; }
        public List<KeyValuePair<string, SccmData>> SccmSites { get; set; }

        /// <summary>
        /// Every collection and DataSource start non-null, so a new group can be filled without
        /// null checks.
        /// </summary>
        public ExtensionConfigGroup()
        {
            Fields = new List<ExtensionConfigField>();
            DataSource = new ReportDataSource();
            StaticData = new List<KeyValuePair<string, string>>();
            SccmSites = new List<KeyValuePair<string, SccmData>>();
        }

        /// <summary>
        /// Site entry stored as the value in SccmSites; the parameterless constructor leaves every
        /// property at its default (null strings, false).
        /// </summary>
        public class SccmData
        {
            public string SiteCode { get; set; }
            public string SiteFqdn { get; set; }
            public string AccName { get; set; }
            public string AccPass { get; set; }
            public bool IsTrusted { get; set; }

            public SccmData(string code, string fqdn, string name, string pass, bool trusted)
            {
                SiteCode = code;
                SiteFqdn = fqdn;
                AccName = name;
                AccPass = pass;
                IsTrusted = trusted;
            }

            public SccmData()
            {
            }
        }
    }

    public class ExtensionCustomForm : CustomFormClientFull
    {
        /// <summary>
        /// Keys are compared ordinally and case-sensitively by default, and Add with a key already
        /// present throws.
        /// </summary>
        public Dictionary<string, string> PlanDataSources { get; set; }

        /// <summary>
        /// Sections, declared on the base type, is reset to an empty list alongside the new
        /// dictionary.
        /// </summary>
        public ExtensionCustomForm()
        {
            Sections = new List<CustomClientSection>();
            PlanDataSources = new Dictionary<string, string>();
        }
    }

    public class ExtensionServicePlansUpdates
    {
        public int ModuleId { get; set; }

        public List<CustomFieldUpdater> CustomFieldUpdates { get; set; }

        /// <summary>
        /// Pairs keep their order and may repeat an int key, unlike a dictionary.
        /// </summary>
        public List<KeyValuePair<int, string>> JsonDataSources { get; set; }

        public ExtensionServicePlansUpdates()
        {
            CustomFieldUpdates = new List<CustomFieldUpdater>();
            JsonDataSources = new List<KeyValuePair<int, string>>();
        }
    }

    public class ExtensionServicePlans
    {
        public int ModuleId { get; set; }
        public string PlanName { get; set; }
        public List<CustomFieldUpdater> PlanFields { get; set; }
        public ReportDataSource DataSource { get; set; }

        /// <summary>
        /// Only PlanFields is created; DataSource stays null until assigned.
        /// </summary>
        public ExtensionServicePlans()
        {
            PlanFields = new List<CustomFieldUpdater>();
        }
    }

    public class ExtensionServicePlanExport
    {
        public string PlanName { get; set; }
        public int ModuleId { get; set; }
        public List<KeyValuePair<string, string>> PlanFields { get; set; }
        public ReportDataSource DataSource { get; set; }

        /// <summary>
        /// The JSON text goes straight to the ReportDataSource constructor; PlanFields starts empty
        /// and holds plain string pairs rather than the updater objects ExtensionServicePlans uses.
        /// </summary>
        public ExtensionServicePlanExport(string planName, int moduleId, string dataSourceJson)
        {
            PlanName = planName;
            ModuleId = moduleId;
            DataSource = new ReportDataSource(dataSourceJson);
            PlanFields = new List<KeyValuePair<string, string>>();
        }
    }
}
