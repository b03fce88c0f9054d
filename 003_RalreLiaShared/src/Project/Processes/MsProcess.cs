namespace RalreLia.Shared.Project.Processes
{
    /// <summary>
    /// A process and sub-process of a module as found by id or path.
    /// </summary>
    public class MsProcess
    {
        public string Module { get; set; }
        public int ProcessId { get; set; }
        public string ProcessName { get; set; }
        public int? SubProcessId { get; set; }
        public string SubProcessName { get; set; }
        public string ProcessPath { get; set; }
    }
}
