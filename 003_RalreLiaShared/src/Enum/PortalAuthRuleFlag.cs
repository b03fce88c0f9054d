/*
 * Portal sign-in methods as combinable bits 1 to 8. Bit 0 is unused, and AuthGridUserOneTimePass
 * (256) is declared out of order.
 */
using System;

namespace RalreLia.Shared.Enum
{
	[Flags]
	public enum PortalAuthRuleFlag
	{
		NotSet = 0,
		AuthMsAccNative = 0x1 << 1,
		AuthMsAccWindows = 0x1 << 2,
		AuthMsAccAzure = 0x1 << 3,
		AuthGridUserWindows = 0x1 << 4,
		AuthGridUserAzure = 0x1 << 5,
		AuthGridUserOneTimePass = 0x1 << 8,
		AuthAnyUserWindows = 0x1 << 6,
		AuthAnyUserAzure = 0x1 << 7,
	}
}
