namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// A script attached to a schedule, with its run order and arguments.
    /// </summary>
    public class MsScheduledScript : MsRegistryItem
    {
        public int ScheduledScriptId { get; set; }
        public int ScheduleId { get; set; }
        public int ScriptId { get; set; }
        public int RunOrder { get; set; }
        public string ScriptArgs1 { get; set; }
        public string ScriptArgs2 { get; set; }
        public string ScriptArgs3 { get; set; }
        public bool IsEnabled { get; set; }
    }
}
