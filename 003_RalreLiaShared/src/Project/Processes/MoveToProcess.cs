/*
 * Carries a request to move the listed items to a process and an optional sub-process, named
 * either by ids or by names; each constructor fills only its own pair of fields and leaves the
 * other pair null.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Processes
{
    /// <summary>
    /// Moves items to a process (and optional sub-process), named either by id or by name.
    /// </summary>
    public class MoveToProcess
    {
        public List<int> Ids { get; set; } = new List<int>();
        public int? ProcessId { get; set; }
        public int? SubProcessId { get; set; }
        public string Process { get; set; }
        public string SubProcess { get; set; }

        public MoveToProcess()
        {
        }

        /// <summary>
        /// The sub-process id defaults to null, so a call that names only a process leaves the
        /// sub-process unset.
        /// </summary>
        public MoveToProcess(List<int> ids, int processId, int? subProcessId = null)
        {
            Ids = ids;
            ProcessId = processId;
            SubProcessId = subProcessId;
        }

        public MoveToProcess(List<int> ids, string process, string subProcess)
        {
            Ids = ids;
            Process = process;
            SubProcess = subProcess;
        }
    }
}
