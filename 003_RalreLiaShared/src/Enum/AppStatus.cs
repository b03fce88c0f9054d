using System;
using System.ComponentModel;

namespace RalreLia.Shared.Enum
{
	/// <summary>
	/// Used as the value of a bit flag for filtering
	/// </summary>
	public enum AppStatus
	{
		[Description("Accepted")]
		Accepted = 1,

		[Description("Pending")]
		Pending = 2,

		[Description("Rationalised")]
		Rationalised = 3,

		[Description("Rejected")]
		Rejected = 4,

		NotSet = 9
	}

	/// <summary>
	/// Each flag is 1 &lt;&lt; its AppStatus value, e.g. Rationalised 3 becomes 0x8.
	/// AppStatus.NotSet (9) has no flag.
	/// </summary>
	[Flags]
	public enum AppStatusFlags
	{
		NotSet = 0x0,

		[Description("Accepted")]
		Accepted = 0x2,

		[Description("Pending")]
		Pending = 0x4,

		[Description("Rationalised")]
		Rationalised = 0x8,

		[Description("Rejected")]
		Rejected = 0x10
	}
}
