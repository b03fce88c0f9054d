using System.Collections.Generic;
using System.Linq;
using RalreLia.Shared.Assets;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using Newtonsoft.Json;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Which items a report runs over. The base selection is either all items (AllIds) or the
    /// union of the explicit ids and the chosen processes, sub-processes, blueprints, blueprint
    /// folders and deployment units (each list can be turned into an exclusion instead). The
    /// filters (expressions, link tags, archived/deleted, status flags) then narrow that selection.
    /// </summary>
    public class ReportDataSource
    {
        public bool AllIds { get; set; }
        public List<int> ExplicitIds { get; set; } = new List<int>();
        public List<int> ProcessIds { get; set; } = new List<int>();
        public List<int> SubProcessIds { get; set; } = new List<int>();
        public List<int> BlueprintIds { get; set; } = new List<int>();
        public List<int> BlueprintFolderIds { get; set; } = new List<int>();
        public List<int> DeployUnitIds { get; set; } = new List<int>();
        public bool ExcludeProcesses { get; set; }
        public bool ExcludeBlueprints { get; set; }
        public bool ExcludeDeployUnits { get; set; }

        public string FilterExpression { get; set; }
        public string PortalPageFilterExpression { get; set; }
        public string SortExpression { get; set; }

        /// <summary>
        /// Comma separated link tag names an item's links must, or must not, carry.
        /// </summary>
        public string MustIncludeLinkTags { get; set; }
        public string MustExcludeLinkTags { get; set; }

        public bool IncludeArchived { get; set; }
        public bool IncludeDeleted { get; set; }
        public AppStatusFlags AppStatusFlags { get; set; }
        public bool ExcludeAppStatus { get; set; }
        public bool CrossApplyAppStatus { get; set; }
        public ProcessStatusFlags ProcessStatusFlags { get; set; }
        public bool ExcludeProcessStatus { get; set; }

        /// <summary>
        /// All items, no filters.
        /// </summary>
        public ReportDataSource()
        {
            AllIds = true;
        }

        /// <summary>
        /// Just the given items.
        /// </summary>
        public ReportDataSource(List<int> ids)
        {
            AllIds = false;
            ExplicitIds = ids ?? new List<int>();
        }

        /// <summary>
        /// Built from saved JSON; values the JSON lacks keep the defaults of the parameterless
        /// constructor. Invalid JSON throws.
        /// </summary>
        public ReportDataSource(string json) : this()
        {
            if (!string.IsNullOrWhiteSpace(json))
            {
                JsonConvert.PopulateObject(json, this, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            }
            SetNullListsToEmpty();
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// A hash of the whole data source, so two sources can be compared for equality.
        /// </summary>
        public string GetSignature()
        {
            return ToJson().GetSha256Signature();
        }

        /// <summary>
        /// Clears the base selection (AllIds off, every id list emptied) so a caller can add its
        /// own ids. With includeFilters the expressions and link tag filters are cleared as well.
        /// </summary>
        public void ResetBaseFilters(bool includeFilters = true)
        {
            AllIds = false;
            ExplicitIds = new List<int>();
            ProcessIds = new List<int>();
            SubProcessIds = new List<int>();
            BlueprintIds = new List<int>();
            BlueprintFolderIds = new List<int>();
            DeployUnitIds = new List<int>();
            ExcludeProcesses = false;
            ExcludeBlueprints = false;
            ExcludeDeployUnits = false;

            if (!includeFilters) return;

            FilterExpression = "";
            PortalPageFilterExpression = "";
            SortExpression = "";
            MustIncludeLinkTags = "";
            MustExcludeLinkTags = "";
        }

        /// <summary>
        /// True when the base selection is more than "all items": any id list is in use or a
        /// status flag limits it.
        /// </summary>
        public bool HasComplexDataSource()
        {
            return ExplicitIds?.Any() == true
                   || ProcessIds?.Any() == true
                   || SubProcessIds?.Any() == true
                   || BlueprintIds?.Any() == true
                   || BlueprintFolderIds?.Any() == true
                   || DeployUnitIds?.Any() == true
                   || AppStatusFlags != 0
                   || ProcessStatusFlags != 0;
        }

        /// <summary>
        /// Copies the filters (not the base selection) from another source.
        /// </summary>
        public void UpdateFiltersFromAnotherDataSource(ReportDataSource other)
        {
            if (other == null) return;

            FilterExpression = other.FilterExpression;
            PortalPageFilterExpression = other.PortalPageFilterExpression;
            SortExpression = other.SortExpression;
            MustIncludeLinkTags = other.MustIncludeLinkTags;
            MustExcludeLinkTags = other.MustExcludeLinkTags;
            IncludeArchived = other.IncludeArchived;
            IncludeDeleted = other.IncludeDeleted;
        }

        /// <summary>
        /// Missing lists become empty, and a source that selects nothing selects all items.
        /// </summary>
        public void SetNullDataSourceToAll()
        {
            SetNullListsToEmpty();
            if (!HasComplexDataSource())
            {
                AllIds = true;
            }
        }

        public void Tidy()
        {
            SetNullListsToEmpty();
            FilterExpression = FilterExpression.TrimSafe();
            PortalPageFilterExpression = PortalPageFilterExpression.TrimSafe();
            SortExpression = SortExpression.TrimSafe();
            MustIncludeLinkTags = MustIncludeLinkTags.TrimSafe();
            MustExcludeLinkTags = MustExcludeLinkTags.TrimSafe();
        }

        private void SetNullListsToEmpty()
        {
            ExplicitIds ??= new List<int>();
            ProcessIds ??= new List<int>();
            SubProcessIds ??= new List<int>();
            BlueprintIds ??= new List<int>();
            BlueprintFolderIds ??= new List<int>();
            DeployUnitIds ??= new List<int>();
        }
    }
}
