using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.Project.Messages
{
    /// <summary>
    /// Sent after an item has been saved, so open views of the same module can reload.
    /// </summary>
    public class BroadcastItemSaveMsg
    {
        public ModuleType ModuleId { get; }
        public int InstanceId { get; }

        public BroadcastItemSaveMsg(ModuleType moduleId, int instanceId)
        {
            ModuleId = moduleId;
            InstanceId = instanceId;
        }
    }

    /// <summary>
    /// Closes the ProjectWindowBase window whose WindowId matches.
    /// </summary>
    public class CloseWindowsMsg
    {
        public int WindowId { get; }

        public CloseWindowsMsg(int windowId)
        {
            WindowId = windowId;
        }
    }

    /// <summary>
    /// Carries a shortcut file named on the command line; MainViewModel opens it once logged in.
    /// </summary>
    public class CmdLineArgMsg
    {
        public string FileName { get; }

        public CmdLineArgMsg(string fileName)
        {
            FileName = fileName;
        }
    }
}
