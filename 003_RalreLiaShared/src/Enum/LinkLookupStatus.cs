/*
 * Link lookup outcome where NotSet is 0, so an unassigned value reads as NotSet.
 */
namespace RalreLia.Shared.Enum
{
	public enum LinkLookupStatus
	{
		NotSet = 0,
		NotFound,
		Found,
		Blocked,
	}
}
