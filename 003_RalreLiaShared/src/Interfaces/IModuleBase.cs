/*
 * Extends the lock, archive and delete contract with process, sub-process and status fields,
 * custom data and module ids, a legacy id and a random key.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface IModuleBase : IModuleLockArchiveDelete
    {
        public string Process { get; set; }
        public string SubProcess { get; set; }
        public int ProcessId { get; set; } 
        /// <summary>
        /// SubProcessId, ProcessStatusId and LegacyId may be null, while ProcessId and CustomDataId
        /// always hold a value.
        /// </summary>
        public int? SubProcessId { get; set; }
        public int? ProcessStatusId { get; set; }
        public string ProcessStatus { get; set; }
        public int CustomDataId { get; set; }
        public int ModuleId { get; set; }
        public int? LegacyId { get; set; }
        public string RandomKey { get; set; }
        
    }
    
}
