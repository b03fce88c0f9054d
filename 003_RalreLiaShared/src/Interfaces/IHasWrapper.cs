/*
 * Exposes an optional, read-only portal wrapper id that may be null.
 */
namespace RalreLia.Shared.Interfaces;

public interface IHasWrapper
{
	public int? PortalWrapperId { get; }
}
