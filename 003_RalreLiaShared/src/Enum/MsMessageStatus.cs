/*
 * Message levels numbered upward from Info 0 to Exception 4.
 */
namespace RalreLia.Shared.Enum
{
	public enum MsMessageStatus
	{
		Info = 0,
		Success = 1,
		Warning = 2,
		Error = 3,
		Exception = 4,
	}
}
