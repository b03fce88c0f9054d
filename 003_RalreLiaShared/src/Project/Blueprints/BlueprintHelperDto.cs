using System.Collections.Generic;

namespace RalreLia.Shared.Project.Blueprints
{
    /// <summary>
    /// Items to add to, or remove from, one blueprint or folder, named by id or by path. With
    /// ExclusivePath an added item is taken out of the other blueprints under that path.
    /// </summary>
    public class BlueprintHelperDto
    {
        public int[] InstanceIds { get; set; } = System.Array.Empty<int>();
        public int? BlueprintId { get; set; }
        public string BlueprintPath { get; set; }
        public int? FolderId { get; set; }
        public string FolderPath { get; set; }
        public string ExclusivePath { get; set; }
    }
}
