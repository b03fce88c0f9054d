/*
 * Survey sign-in methods as bits 1 to 7. Bits 1 to 3, 6 and 7 share values with
 * PortalAuthRuleFlag.
 */
using System;

namespace RalreLia.Shared.Enum
{
	[Flags]
	public enum SurveyAuthFlag
	{
		NotSet = 0,
		AuthMsAccNative = 0x1 << 1,
		AuthMsAccWindows = 0x1 << 2,
		AuthMsAccAzure = 0x1 << 3,
		AuthMsUserWindows = 0x1 << 4,
		AuthMsUserAzure = 0x1 << 5,
		AuthAnyUserWindows = 0x1 << 6,
		AuthAnyUserAzure = 0x1 << 7,
	}
}
