/*
 * Record of one script execution with its outcome, timing, source, the users involved and any
 * error text.
 */
using System;

namespace RalreLia.Shared.Project.History
{
    public class ScriptsRanHistoryView
    {
        public bool Success { get; set; }
        public int? ScriptId { get; set; }
        public string ScriptName { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>
        /// EndTime and ScriptId are nullable, so a row may carry no end time or no script id.
        /// </summary>
        public DateTime? EndTime { get; set; }
        public string Source { get; set; }
        public string RanByUser { get; set; }
        public string RanAsUser { get; set; }
        public string ErrorMessage { get; set; }

        public ScriptsRanHistoryView()
        {
        }
    }
}
