/*
 * Long-backed bit flags for blueprint settings, grouped as per-module hide switches, per-module
 * "all" markers, link-stack modes and mirror add/remove pairs. Bit 0 is unused, so the lowest flag
 * is 2 and the highest is 1L << 36.
 */
using System;
using System.ComponentModel;

namespace RalreLia.Shared.Enum
{
	[Flags]
	public enum BlueprintFlags : long
	{
		/// <summary>
		/// NotSet is zero, so HasFlag(NotSet) is true for every value.
		/// </summary>
		NotSet = 0,

		[Description("Hide in Apps Module")]
		HideAppsBlueprint = 0x1 << 1,

		[Description("Hide in Users Module")]
		HideUsersBlueprint = 0x1 << 2,

		[Description("Hide in Devices Module")]
		HideDevicesBlueprint = 0x1 << 3,

		[Description("Hide in Mail Module")]
		HideMailBlueprint = 0x1 << 4,

		[Description("Hide in Bespoke Module")]
		HideBespokeBlueprint = 0x1 << 5,

		[Description("Hide in Deploy Unit Module")]
		HideDeployUnitBlueprint = 0x1 << 6,

		/// <summary>
		/// Bits 7 to 12 follow the same module order as hide bits 1 to 6, from Apps through
		/// DeployUnit.
		/// </summary>
		[Description("All Apps Blueprint")]
		AllAppsBlueprint = 0x1 << 7,

		[Description("All Users Blueprint")]
		AllUsersBlueprint = 0x1 << 8,

		[Description("All Devices Blueprint")]
		AllDevicesBlueprint = 0x1 << 9,

		[Description("All Mail Blueprint")]
		AllMailBlueprint = 0x1 << 10,

		[Description("All Bespoke Blueprint")]
		AllBespokeBlueprint = 0x1 << 11,

		[Description("All DeployUnit Blueprint")]
		AllDeployUnitBlueprint = 0x1 << 12,

		/// <summary>
		/// Each of the four stacks takes three bits, an add-only mode and two dynamic modes; e.g.
		/// User-App uses bits 13 to 15. Nothing in the type stops several of them being set
		/// together.
		/// </summary>
		[Description("User-App Stack - Add Only")]
		UserAppLinksLoose = 0x1 << 13,

		[Description("User-App Stack - Dynamic Apps")]
		UserAppLinksBiasApps = 0x1 << 14,

		[Description("User-App Stack - Dynamic Users")]
		UserAppLinksBiasUsers = 0x1 << 15,

		[Description("App-Device Stack - Add Only")]
		AppDeviceLinksLoose = 0x1 << 16,

		[Description("App-Device Stack - Dynamic Devices")]
		AppDeviceLinksBiasDevices = 0x1 << 17,

		[Description("App-Device Stack - Dynamic Apps")]
		AppDeviceLinksBiasApps = 0x1 << 18,

		[Description("Device-User Stack - Add Only")]
		DeviceUserLinksLoose = 0x1 << 19,

		[Description("Device-User Stack - Dynamic Users")]
		DeviceUserLinksBiasUsers = 0x1 << 20,

		[Description("Device-User Stack - Dynamic Devices")]
		DeviceUserLinksBiasDevices = 0x1 << 21,

		[Description("Mail-User Stack - Add Only")]
		MailUserLinksLoose = 0x1 << 22,

		[Description("Mail-User Stack - Dynamic Users")]
		MailUserLinksBiasUsers = 0x1 << 23,

		[Description("Mail-User Stack - Dynamic Mail")]
		MailUserLinksBiasMail = 0x1 << 24,

		/// <summary>
		/// Mirror flags come in add/remove pairs with add on the lower bit, covering all six
		/// directions between apps, users and devices.
		/// </summary>
		[Description("Mirror App to User Blueprints - Add")]
		MirrorAppToUserBlueprints = 0x1 << 25,

		[Description("Mirror App to User Blueprints - Remove")]
		MirrorAppToUserBlueprintsRemove = 0x1 << 26,

		[Description("Mirror App to Device Blueprints - Add")]
		MirrorAppToDeviceBlueprints = 0x1 << 27,

		[Description("Mirror App to Device Blueprints - Remove")]
		MirrorAppToDeviceBlueprintsRemove = 0x1 << 28,

		[Description("Mirror User to Device Blueprints - Add")]
		MirrorUserToDeviceBlueprints = 0x1 << 29,

		[Description("Mirror User to Device Blueprints - Remove")]
		MirrorUserToDeviceBlueprintsRemove = 0x1 << 30,

		/// <summary>
		/// From bit 31 the shift uses 1L because the int 0x1 &lt;&lt; 31 is negative and would
		/// sign-extend into the upper long bits; 1L &lt;&lt; 31 gives 2147483648.
		/// </summary>
		[Description("Mirror User to App Blueprints - Add")]
		MirrorUserToAppBlueprints = 1L << 31,

		[Description("Mirror User to App Blueprints - Remove")]
		MirrorUserToAppBlueprintsRemove = 1L << 32,

		[Description("Mirror Device to User Blueprints - Add")]
		MirrorDeviceToUserBlueprints = 1L << 33,

		[Description("Mirror Device to User Blueprints - Remove")]
		MirrorDeviceToUserBlueprintsRemove = 1L << 34,

		[Description("Mirror Device to App Blueprints - Add")]
		MirrorDeviceToAppBlueprints = 1L << 35,

		[Description("Mirror Device to App Blueprints - Remove")]
		MirrorDeviceToAppBlueprintsRemove = 1L << 36,
	}
}
