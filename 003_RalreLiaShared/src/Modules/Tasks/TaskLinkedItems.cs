 
/*
 * A flat row that pairs a task with one linked module instance and carries the project, module,
 * instance and process names and the process status as plain properties.
 */
namespace RalreLia.Shared.Modules.Tasks
{
    public class TaskLinkedItems
    {
        public int ProjectId { get; set; }
        public int TaskId { get; set; }
        public string TaskTitle { get; set; }
        public string ModuleName { get; set; }
        public string InstanceTitle { get; set; }
        public string InstanceName { get; set; }
        public int InstanceId { get; set; }
        public int ModuleId { get; set; }
        public string ProcessName { get; set; }
        public string SubProcessName { get; set; }

        public string ProcessStatus { get; set; }
    }
}
