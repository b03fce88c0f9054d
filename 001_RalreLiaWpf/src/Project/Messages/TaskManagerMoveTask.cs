namespace RalreLia.Wpf.Project.Messages
{
    /// <summary>
    /// Sent when a task card is dropped into another process column of the task board.
    /// </summary>
    public class TaskManagerMoveTask
    {
        public int TaskId { get; }
        public int ProcessId { get; }

        public TaskManagerMoveTask(int taskId, int processId)
        {
            TaskId = taskId;
            ProcessId = processId;
        }
    }
}
