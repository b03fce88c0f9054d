/*
 * Cross-project sharing modes with implicit values 0 to 4, where Ignore is the default.
 */
namespace RalreLia.Shared.Enum
{
	public enum CrossProjectShareType
	{
		Ignore,
		AllTo,
		AllToAndBack,
		SpecificTo,
		SpecificToAndBack,
	}
}
