using RalreLia.Shared.Project.Reporting;

namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// Contents of a shortcut file: the server and project to open, and either one item (ModuleId
    /// with InstanceId) or a data-mining report to run.
    /// </summary>
    public class MsShortcutFileFormat
    {
        public string ServerUrl { get; set; }
        public int ProjectId { get; set; }
        public int ModuleId { get; set; }
        public int InstanceId { get; set; }
        public DataMiningReport DataMiningReport { get; set; }
    }
}
