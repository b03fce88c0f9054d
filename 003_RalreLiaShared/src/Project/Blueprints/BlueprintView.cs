using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Blueprints
{
    /// <summary>
    /// A blueprint, or a folder when BlueprintId is 0, with the folder it sits in and both paths.
    /// </summary>
    public class BlueprintView
    {
        public int FolderId { get; set; }
        public string Folder { get; set; }
        public string FolderPath { get; set; }
        public BlueprintFolderFlags FolderFlags { get; set; }
        public int BlueprintId { get; set; }
        public string BlueprintName { get; set; }
        public string BlueprintPath { get; set; }
        public BlueprintFlags BlueprintFlags { get; set; }

        public bool IsBlueprint()
        {
            return BlueprintId > 0;
        }
    }
}
