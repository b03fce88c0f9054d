using System.Collections.Generic;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// A report column listing the blueprints (from the given blueprints and folders) each row's
    /// item belongs to.
    /// </summary>
    public class BlueprintColumn
    {
        public ModuleType ModuleType { get; set; }
        public string ColumnName { get; set; }
        public bool AllOnOneLine { get; set; }
        public bool TrimToFolderBlueprint { get; set; }
        public int TrimToFolderDepth { get; set; }
        public List<int> BlueprintFolderIds { get; set; } = new List<int>();
        public List<int> BlueprintIds { get; set; } = new List<int>();
    }
}
