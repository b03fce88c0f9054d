/*
 * Int-backed bit flags for blueprint folders. Bits 1 to 6 hide the folder per module, and bits 7
 * to 18 give each module a block or move rule for new duplicates.
 */
using System;
using System.ComponentModel;

namespace RalreLia.Shared.Enum
{
	[Flags]
	public enum BlueprintFolderFlags
	{
		/// <summary>
		/// Bits 1 to 6 line up with the hide bits of BlueprintFlags, though that type is
		/// long-backed.
		/// </summary>
		NotSet = 0,

		[Description("Hide in Apps Module")]
		HideAppsFolder = 0x1 << 1,

		[Description("Hide in Users Module")]
		HideUsersFolder = 0x1 << 2,

		[Description("Hide in Devices Module")]
		HideDevicesFolder = 0x1 << 3,

		[Description("Hide in Mail Module")]
		HideMailFolder = 0x1 << 4,

		[Description("Hide in Bespoke Module")]
		HideBespokeFolder = 0x1 << 5,

		[Description("Hide in Deploy Unit Module")]
		HideDeployUnitFolder = 0x1 << 6,

		/// <summary>
		/// Each module's pair puts block on the lower bit and move on the next, e.g. Apps uses 128
		/// and 256. Both may be set at once, since the type does not forbid it.
		/// </summary>
		[Description("Unique Apps Folder - Block new Duplicates")]
		UniqueAppsFolderBlock = 0x1 << 7,

		[Description("Unique Apps Folder - Move new Duplicates")]
		UniqueAppsFolderMove = 0x1 << 8,

		[Description("Unique Users Folder - Block new Duplicates")]
		UniqueUsersFolderBlock = 0x1 << 9,

		[Description("Unique Users Folder - Move new Duplicates")]
		UniqueUsersFolderMove = 0x1 << 10,

		[Description("Unique Devices Folder - Block")]
		UniqueDevicesFolderBlock = 0x1 << 11,

		[Description("Unique Devices Folder - Move new Duplicates")]
		UniqueDevicesFolderMove = 0x1 << 12,

		[Description("Unique Mail Folder - Block new Duplicates")]
		UniqueMailFolderBlock = 0x1 << 13,

		[Description("Unique Mail Folder - Move new Duplicates")]
		UniqueMailFolderMove = 0x1 << 14,

		[Description("Unique Bespoke Folder - Block new Duplicates")]
		UniqueBespokeFolderBlock = 0x1 << 15,

		[Description("Unique Bespoke Folder - Move new Duplicates")]
		UniqueBespokeFolderMove = 0x1 << 16,

		[Description("Unique DeployUnit Folder - Block new Duplicates")]
		UniqueDeployUnitFolderBlock = 0x1 << 17,

		[Description("Unique DeployUnit Folder - Move new Duplicates")]
		UniqueDeployUnitFolderMove = 0x1 << 18,
	}
}
