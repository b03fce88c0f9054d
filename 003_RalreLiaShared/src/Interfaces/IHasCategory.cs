/*
 * Exposes an optional, read-only category that may be null.
 */
namespace RalreLia.Shared.Interfaces
{
	public interface IHasCategory
	{
		string? Category { get; }
	}
}
