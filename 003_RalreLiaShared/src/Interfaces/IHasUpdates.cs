/*
 * Marks an object with a settable flag for having updates.
 */
namespace RalreLia.Shared.Interfaces
{
	public interface IHasUpdates
	{
		bool HasUpdates { get; set; }
	}
}
