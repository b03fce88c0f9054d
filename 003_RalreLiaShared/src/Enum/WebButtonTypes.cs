/*
 * Web button kinds numbered 0 to 3. SurveyButton is labelled Portal Form Button.
 */
using System.ComponentModel;

namespace RalreLia.Shared.Enum
{
	public enum WebButtonTypes
	{
		[Description("Not Set")]
		NotSet,

		[Description("Portal Form Button")]
		SurveyButton,

		[Description("Self-Schedule Button")]
		SelfScheduleButton,

		[Description("PS Script Button")]
		ScriptButton
	}
}
