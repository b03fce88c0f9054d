namespace RalreLia.Shared.Project.Links
{
    /// <summary>
    /// A link in its shortest form: the two linked items.
    /// </summary>
    public class FastModuleLink
    {
        public int LinkId { get; set; }
        public int FromModuleId { get; set; }
        public int FromId { get; set; }
        public int ToModuleId { get; set; }
        public int ToId { get; set; }
        public bool IsRejected { get; set; }
    }
}
