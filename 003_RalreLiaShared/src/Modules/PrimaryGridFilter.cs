using System.Collections.Generic;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Settings.Menus;

namespace RalreLia.Shared.Modules
{
    /// <summary>
    /// What a module grid shows: a named filter ("all", "my", "process", "blueprint",
    /// "searchdbbyid"...) with its id or string, or an advanced blueprint or custom-form filter.
    /// </summary>
    public class PrimaryGridFilter
    {
        public ModuleType ModuleType { get; set; }
        public string FilterName { get; set; }
        public int FilterId { get; set; }
        public string FilterStr { get; set; }
        public string FilterLabel { get; set; }
        public string ParentFilterType { get; set; }
        public List<int> FilterIds { get; set; } = new List<int>();
        public List<int> SubFilterIds { get; set; } = new List<int>();
        public List<string> FilterNames { get; set; } = new List<string>();
        public string SearchDbByInput { get; set; }
        public SearchByMode SubFilterMode { get; set; }
        public BlueprintAdvFilter BlueprintAdvFilter { get; set; }
        public CustomFormAdvFilter CustomFormAdvFilter { get; set; }

        public PrimaryGridFilter()
        {
        }

        /// <summary>
        /// All items, or only the user's own.
        /// </summary>
        public PrimaryGridFilter(ModuleType moduleType, bool myItemsOnly)
        {
            ModuleType = moduleType;
            FilterName = myItemsOnly ? "my" : "all";
        }

        public PrimaryGridFilter(ModuleType moduleType, string filterName, int filterId)
        {
            ModuleType = moduleType;
            FilterName = filterName;
            FilterId = filterId;
        }

        public PrimaryGridFilter(ModuleType moduleType, string filterName, string filterStr)
        {
            ModuleType = moduleType;
            FilterName = filterName;
            FilterStr = filterStr;
        }

        /// <summary>
        /// The filter a menu entry stands for.
        /// </summary>
        public PrimaryGridFilter(ModuleType moduleType, MenuItem menuItem)
        {
            ModuleType = moduleType;
            FilterName = menuItem.MenuFilterType;
            FilterId = menuItem.MenuFilterId;
            FilterStr = menuItem.MenuFilterStr;
        }

        /// <summary>
        /// The filter a side-panel entry stands for.
        /// </summary>
        public PrimaryGridFilter(ModuleType moduleType, SidePanelListItem item)
        {
            ModuleType = moduleType;
            FilterName = item.FilterType;
            FilterId = item.FilterInt;
            FilterStr = item.FilterString;
        }
    }
}
