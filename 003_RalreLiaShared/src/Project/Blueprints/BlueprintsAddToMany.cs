using System.Collections.Generic;

namespace RalreLia.Shared.Project.Blueprints
{
    /// <summary>
    /// Items to add to the blueprint at a path.
    /// </summary>
    public class BlueprintsAddToMany
    {
        public string BlueprintPath { get; set; }
        public List<int> InstanceIds { get; set; } = new List<int>();
    }
}
