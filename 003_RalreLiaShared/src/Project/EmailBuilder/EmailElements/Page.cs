namespace RalreLia.Shared.Project.EmailBuilder.EmailElements
{
    /// <summary>
    /// A whole email: the page holds the master table that carries the layout.
    /// </summary>
    public class Page
    {
        public MasterTable MasterTable { get; set; } = new MasterTable();
    }
}
