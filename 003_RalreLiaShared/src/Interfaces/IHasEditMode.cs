/*
 * Marks an object with a settable edit-mode switch.
 */
namespace RalreLia.Shared.Interfaces
{
	public interface IHasEditMode
	{
		bool InEditMode { get; set; }
	}
}
