namespace RalreLia.Shared.Project.Blueprints
{
    /// <summary>
    /// A blueprint or blueprint folder picked as a filter or report column, without its subtree.
    /// ItemId is a blueprint id when IsBlueprint is true, otherwise a folder id.
    /// </summary>
    public class BlueprintSimpleItem
    {
        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public bool IsBlueprint { get; set; }

        public override string ToString()
        {
            return ItemName;
        }
    }
}
