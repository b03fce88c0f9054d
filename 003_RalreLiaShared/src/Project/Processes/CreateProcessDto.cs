namespace RalreLia.Shared.Project.Processes
{
    /// <summary>
    /// A process, and optionally a sub-process under it, to create for a module.
    /// </summary>
    public class CreateProcessDto
    {
        public string Module { get; set; }
        public string ProcessName { get; set; }
        public int ProcessDisplayOrder { get; set; }
        public bool ProcessIsVisible { get; set; }
        public string SubProcessName { get; set; }
        public int SubProcessDisplayOrder { get; set; }
        public bool SubProcessIsVisible { get; set; }
    }
}
