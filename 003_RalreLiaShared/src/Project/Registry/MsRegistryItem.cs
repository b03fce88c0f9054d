using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// Common part of the registry entries (scripts, schedules, buttons, email templates): the
    /// module and category they are filed under, and the edit flags; validation comes from the base.
    /// </summary>
    public abstract class MsRegistryItem : ExtUpdateNotifyErrorInfo
    {
        public int ModuleId { get; set; }
        public string Category { get; set; }
        public bool DeleteThis { get; set; }

        public void ResetHasUpdates()
        {
            HasUpdates = false;
            DeleteThis = false;
        }

        /// <summary>
        /// The entry is to be deleted on save.
        /// </summary>
        public bool HasDeleteCmd()
        {
            return DeleteThis;
        }

        /// <summary>
        /// The entry is to be saved (and not deleted).
        /// </summary>
        public bool HasUpdateCmd()
        {
            return HasUpdates && !DeleteThis;
        }
    }
}
