/*
 * Alert scope preference with display names. Paused is 0, so an unset value reads as Paused.
 */
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Enum
{
	public enum MyPrefsAlertScope
	{
		[Display(Name = "Paused")]
		Paused = 0,

		[Display(Name = "My Items Only")]
		MyItemsOnly = 1,

		[Display(Name = "All Items")]
		AllItems = 2,

		[Display(Name = "Filtered")]
		Filtered = 3
	}
}
