/*
 * Project, process and optional sub-process ids with a last-updated timestamp, under a read-only
 * Id.
 */
using System;

namespace RalreLia.Shared.Interfaces
{
    public interface IPrimaryModuleProcess
    {
        public int Id { get; }
        public int ProjectId { get; set; }
        public int ProcessId { get; set; }
        public int? SubProcessId { get; set; }
        public DateTime UpdatedOn { get; set; }
    }
}
