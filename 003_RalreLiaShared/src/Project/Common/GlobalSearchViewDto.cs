namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// One hit of the global search; Module is the display name the results are grouped by.
    /// </summary>
    public class GlobalSearchViewDto
    {
        public int Id { get; set; }
        public int ModuleId { get; set; }
        public string Module { get; set; }
        public string Title { get; set; }
    }
}
