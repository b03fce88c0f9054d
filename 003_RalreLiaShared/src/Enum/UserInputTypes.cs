/*
 * Input field kinds numbered 1 to 11, each with a description label that can differ from its name.
 */
using System.ComponentModel;

namespace RalreLia.Shared.Enum
{
	public enum UserInputTypes
	{
		[Description("Text - Single Line")]
		TextSingleLine = 1,

		[Description("Text - Multi Line")]
		TextMultiLine = 2,

		[Description("Integer")]
		Integer = 3,

		[Description("Decimal")]
		Decimal = 4,

		[Description("Date and Time")]
		DateTime = 5,

		[Description("Date Only")]
		Date = 6,

		[Description("Time Only")]
		Time = 7,

		/// <summary>
		/// Bool carries the label Checkbox, so the label and the member name differ.
		/// </summary>
		[Description("Checkbox")]
		Bool = 8,

		[Description("Dropdown")]
		Dropdown = 9,

		[Description("ListBox")]
		ListBox = 10,

		[Description("ModuleItem(s)")]
		ModuleItems = 11
	}
}
