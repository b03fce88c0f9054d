using System.Collections.Generic;

namespace RalreLia.Shared.Project.Automation
{
    /// <summary>
    /// Runs a registry script on the given items. The Args values, when set, replace the script's
    /// stored arguments for this run.
    /// </summary>
    public class ExecuteScriptCmd
    {
        public int ScriptId { get; set; }
        public List<int> Ids { get; set; } = new List<int>();
        public string UserInput { get; set; }
        public string CallerInput { get; set; }
        public bool WaitForComplete { get; set; }
        public string Args1 { get; set; }
        public string Args2 { get; set; }
        public string Args3 { get; set; }
    }
}
