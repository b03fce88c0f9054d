/*
 * Adds a Title and three settable flags, locked, archived and deleted, on top of IId.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface IModuleLockArchiveDelete : IId
    {
        public string Title { get; set; }
        public bool IsLocked { get; set; }
        public bool IsArchived { get; set; }
        public bool IsDeleted { get; set; }

    }
}
