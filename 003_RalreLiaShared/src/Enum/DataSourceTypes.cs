/*
 * Data source kind names as consts, which are copied into callers at compile time.
 */
namespace RalreLia.Shared.Enum;

public static class DataSourceTypes
{
	public const string Panel = "Panel";
	public const string Custom = "Custom";
	public const string All = "All";
}
