using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Tasks
{
    /// <summary>
    /// Links existing tasks to items of the module it is posted to.
    /// </summary>
    public class AddExistingTasks
    {
        public List<int> TaskIds { get; set; } = new List<int>();
        public List<int> InstanceIds { get; set; } = new List<int>();

        public AddExistingTasks()
        {
        }

        public AddExistingTasks(List<int> taskIds, List<int> instanceIds)
        {
            TaskIds = taskIds;
            InstanceIds = instanceIds;
        }
    }
}
