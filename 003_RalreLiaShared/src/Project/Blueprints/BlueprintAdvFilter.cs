using System.Collections.Generic;

namespace RalreLia.Shared.Project.Blueprints
{
    /// <summary>
    /// Items of a module in all of the MustBeIn blueprints (or folders) and in none of the
    /// MustNotBeIn ones.
    /// </summary>
    public class BlueprintAdvFilter
    {
        public int ModuleId { get; set; }
        public List<int> MustBeInBlueprintIds { get; set; } = new List<int>();
        public List<int> MustBeInFolderIds { get; set; } = new List<int>();
        public List<int> MustNotBeInBlueprintIds { get; set; } = new List<int>();
        public List<int> MustNotBeInFolderIds { get; set; } = new List<int>();
    }
}
