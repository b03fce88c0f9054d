namespace RalreLia.Shared.Project.EmailBuilder.EmailElements
{
    /// <summary>
    /// The outermost table of an email page.
    /// </summary>
    public class MasterTable
    {
        public Table Table { get; set; } = new Table();
    }
}
