namespace RalreLia.Shared.Project.Blueprints
{
    /// <summary>
    /// A blueprint or folder to create under ParentFolderId; Path may hold several levels
    /// separated by backslashes, which are created as needed.
    /// </summary>
    public class NewBlueprintPath
    {
        public int ParentFolderId { get; set; }
        public string Path { get; set; }

        public NewBlueprintPath()
        {
        }

        public NewBlueprintPath(int parentFolderId, string path)
        {
            ParentFolderId = parentFolderId;
            Path = path;
        }
    }
}
