/*
 * Adds a settable item name to the module, lock/archive/delete and id contracts.
 */
namespace RalreLia.Shared.Interfaces
{
	public interface IHasItemName : IModuleBase, IModuleLockArchiveDelete, IId
	{
		string ItemName { get; set; }
	}
}
