namespace RalreLia.Shared.Interfaces
{
    /// <summary>
    /// A module item's details record as the details views load and save it: its identity and
    /// lock state, the per-field deserialization status, the history and tab extras, and the
    /// import members.
    /// </summary>
    public interface IModuleItemDetails : IHasItemName, IModuleBase, IModuleLockArchiveDelete, IId, IHasFieldStatus, IDetailHistory, ITrim, IImportModuleDetails
    {
        /// <summary>
        /// Marks every property as present, so an update writes all fields.
        /// </summary>
        void SetUpdateAllFields();
    }
}
