/*
 * Schedule interval choices with display names, numbered 1 to 12 from AtSpecificTime onward. No
 * member is 0, so default(ScheduleInterval) matches none of them.
 */
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Enum;

public enum ScheduleInterval
{
	[Display(Name = "At Specific Time")]
	AtSpecificTime = 1,

	[Display(Name = "Every 15 Min")]
	Every15Min,

	[Display(Name = "Every 30 Min")]
	Every30Min,

	[Display(Name = "Every Hour")]
	EveryHour,

	[Display(Name = "Every 2 Hours")]
	Every2Hours,

	[Display(Name = "Every 3 Hours")]
	Every3Hours,

	[Display(Name = "Every 4 Hours")]
	Every4Hours,

	[Display(Name = "1st X Day of Month")]
	X1OfMonth,

	[Display(Name = "2nd X Day of Month")]
	X2OfMonth,

	[Display(Name = "3rd X Day of Month")]
	X3OfMonth,

	[Display(Name = "4th X Day of Month")]
	X4OfMonth,

	/// <summary>
	/// X5OfMonth has the value 12 and is shown as the last such day, not a fifth.
	/// </summary>
	[Display(Name = "Last X Day of Month")]
	X5OfMonth,
}
