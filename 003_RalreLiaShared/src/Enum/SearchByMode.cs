/*
 * Search modes numbered 1 to 4. No member is 0, so the default value names none of them.
 */
using System.ComponentModel;

namespace RalreLia.Shared.Enum
{
	public enum SearchByMode
	{
		[Description("Basic")]
		Basic = 1,

		[Description("Common")]
		Common = 2,

		[Description("Exclude")]
		Exclude = 3,

		[Description("AddTo")]
		AddTo = 4,
	}
}
