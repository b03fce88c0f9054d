/*
 * Process status plus a matching flags type, so filters can cover several statuses at once.
 */
using System;
using System.ComponentModel;

namespace RalreLia.Shared.Enum
{
	/// <summary>
	/// Bit flagged filtering on Project Main. Do not change Description
	/// </summary>
	public enum ProcessStatus
	{
		[Description("Inactive")]
		Inactive = 1,

		[Description("In Progress")]
		InProgress = 2,

		[Description("On Hold")]
		OnHold = 3,

		[Description("Ready")]
		Ready = 4,

		[Description("Out of Scope")]
		OutOfScope = 5
	}

	/// <summary>
	/// Each flag equals 1 &lt;&lt; the ProcessStatus number, e.g. OnHold 3 maps to 0x8 and
	/// OutOfScope 5 to 0x20, so a shift converts a status to its bit.
	/// </summary>
	[Flags]
	public enum ProcessStatusFlags
	{
		NotSet = 0,

		[Description("Inactive")]
		Inactive = 0x2,

		[Description("In Progress")]
		InProgress = 0x4,

		[Description("On Hold")]
		OnHold = 0x8,

		[Description("Ready")]
		Ready = 0x10,

		[Description("Out of Scope")]
		OutOfScope = 0x20
	}
}
