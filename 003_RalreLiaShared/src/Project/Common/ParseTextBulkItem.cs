namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// A text holding field masks, to be filled in from the values of one item.
    /// </summary>
    public class ParseTextBulkItem
    {
        public int InstanceId { get; set; }
        public string Text { get; set; }
    }
}
