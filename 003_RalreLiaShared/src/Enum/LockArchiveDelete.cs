/*
 * Three actions, each followed by its inverse, with values 0 to 5. The default is Lock.
 */
namespace RalreLia.Shared.Enum
{
	public enum LockArchiveDelete
	{
		Lock,
		Unlock,
		Archive,
		Unarchive,
		Delete,
		Undelete
	}
}
