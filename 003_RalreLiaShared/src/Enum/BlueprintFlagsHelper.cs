/*
 * Builds named bitmask unions over BlueprintFlags for two groups of options: mirroring between the
 * app, user and device entities, and link modes between pairs of entities, including mail with
 * users. Each method is a stateless expression that returns a fixed OR of enum members, so the
 * methods can be called in any order and their results combined freely. Each entity gets three
 * mirror masks: add, remove and secondary. Link masks are grouped by entity pair, by entity, and
 * by Loose versus Bias mode.
 */
namespace RalreLia.Shared.Enum;

public static class BlueprintFlagsHelper
{
    /// <summary>
    /// Union of the six per-entity add and remove masks. Each direction appears in both its
    /// source's mask and its target's mask, so the result holds all six directions in both add and
    /// remove form, twelve members in all.
    /// </summary>
    public static BlueprintFlags GetAnyMirrorFlags()
    {
        return GetAppMirrorAddFlags() | GetUserMirrorAddFlags() | GetDeviceMirrorAddFlags()
                                      | GetAppMirrorRemoveFlags() | GetUserMirrorRemoveFlags() | GetDeviceMirrorRemoveFlags();
    }

    /// <summary>
    /// Holds every mirror direction that has the app at either end, in add form.
    /// MirrorUserToDeviceBlueprints is absent because the app is at neither end. The user and
    /// device add masks follow the same rule.
    /// </summary>
    public static BlueprintFlags GetAppMirrorAddFlags()
    {
        return BlueprintFlags.MirrorAppToUserBlueprints | BlueprintFlags.MirrorAppToDeviceBlueprints | BlueprintFlags.MirrorUserToAppBlueprints | BlueprintFlags.MirrorDeviceToAppBlueprints;
    }

    public static BlueprintFlags GetUserMirrorAddFlags()
    {
        return BlueprintFlags.MirrorAppToUserBlueprints | BlueprintFlags.MirrorUserToDeviceBlueprints | BlueprintFlags.MirrorUserToAppBlueprints | BlueprintFlags.MirrorDeviceToUserBlueprints;
    }

    public static BlueprintFlags GetDeviceMirrorAddFlags()
    {
        return BlueprintFlags.MirrorAppToDeviceBlueprints | BlueprintFlags.MirrorUserToDeviceBlueprints | BlueprintFlags.MirrorDeviceToUserBlueprints | BlueprintFlags.MirrorDeviceToAppBlueprints;
    }

    /// <summary>
    /// Holds the same four directions as GetAppMirrorAddFlags, taken from the Remove members. The
    /// user and device remove masks pair with their add masks in the same way.
    /// </summary>
    public static BlueprintFlags GetAppMirrorRemoveFlags()
    {
        return BlueprintFlags.MirrorAppToUserBlueprintsRemove | BlueprintFlags.MirrorAppToDeviceBlueprintsRemove | BlueprintFlags.MirrorUserToAppBlueprintsRemove | BlueprintFlags.MirrorDeviceToAppBlueprintsRemove;
    }

    public static BlueprintFlags GetUserMirrorRemoveFlags()
    {
        return BlueprintFlags.MirrorAppToUserBlueprintsRemove | BlueprintFlags.MirrorUserToDeviceBlueprintsRemove | BlueprintFlags.MirrorUserToAppBlueprintsRemove | BlueprintFlags.MirrorDeviceToUserBlueprintsRemove;
    }

    public static BlueprintFlags GetDeviceMirrorRemoveFlags()
    {
        return BlueprintFlags.MirrorAppToDeviceBlueprintsRemove | BlueprintFlags.MirrorUserToDeviceBlueprintsRemove | BlueprintFlags.MirrorDeviceToUserBlueprintsRemove | BlueprintFlags.MirrorDeviceToAppBlueprintsRemove;
    }

    /// <summary>
    /// Holds only the directions whose target is the app, in both add and remove form. App-to-user
    /// and app-to-device are therefore excluded here, even though they are in the app add mask.
    /// </summary>
    public static BlueprintFlags GetAppMirrorSecondaryFlags()
    {
        return BlueprintFlags.MirrorUserToAppBlueprints | BlueprintFlags.MirrorUserToAppBlueprintsRemove | BlueprintFlags.MirrorDeviceToAppBlueprints | BlueprintFlags.MirrorDeviceToAppBlueprintsRemove;
    }

    /// <summary>
    /// Applies the same target-only rule to users: app-to-user and device-to-user, each with its
    /// Remove form.
    /// </summary>
    public static BlueprintFlags GetUserMirrorSecondaryFlags()
    {
        return BlueprintFlags.MirrorAppToUserBlueprints | BlueprintFlags.MirrorAppToUserBlueprintsRemove | BlueprintFlags.MirrorDeviceToUserBlueprints |
               BlueprintFlags.MirrorDeviceToUserBlueprintsRemove;
    }

    public static BlueprintFlags GetDeviceMirrorSecondaryFlags()
    {
        return BlueprintFlags.MirrorAppToDeviceBlueprints | BlueprintFlags.MirrorAppToDeviceBlueprintsRemove | BlueprintFlags.MirrorUserToDeviceBlueprints |
               BlueprintFlags.MirrorUserToDeviceBlueprintsRemove;
    }

    /// <summary>
    /// Holds all twelve link members: four entity pairs, each with one Loose variant and two Bias
    /// variants. The same members are split between GetLooseLinkFlags and GetBiasLinkFlags.
    /// </summary>
    public static BlueprintFlags GetAnyLinkFlags()
    {
        return BlueprintFlags.UserAppLinksLoose
               | BlueprintFlags.UserAppLinksBiasApps
               | BlueprintFlags.UserAppLinksBiasUsers
               | BlueprintFlags.AppDeviceLinksLoose
               | BlueprintFlags.AppDeviceLinksBiasDevices
               | BlueprintFlags.AppDeviceLinksBiasApps
               | BlueprintFlags.DeviceUserLinksLoose
               | BlueprintFlags.DeviceUserLinksBiasUsers
               | BlueprintFlags.DeviceUserLinksBiasDevices
               | BlueprintFlags.MailUserLinksLoose
               | BlueprintFlags.MailUserLinksBiasUsers
               | BlueprintFlags.MailUserLinksBiasMail;
    }

    public static BlueprintFlags GetUserAppLinkFlags()
    {
        return BlueprintFlags.UserAppLinksLoose
               | BlueprintFlags.UserAppLinksBiasApps
               | BlueprintFlags.UserAppLinksBiasUsers;
    }

    public static BlueprintFlags GetAppDeviceLinkFlags()
    {
        return BlueprintFlags.AppDeviceLinksLoose
               | BlueprintFlags.AppDeviceLinksBiasDevices
               | BlueprintFlags.AppDeviceLinksBiasApps;
    }

    public static BlueprintFlags GetDeviceUserLinkFlags()
    {
        return BlueprintFlags.DeviceUserLinksLoose
               | BlueprintFlags.DeviceUserLinksBiasUsers
               | BlueprintFlags.DeviceUserLinksBiasDevices;
    }

    /// <summary>
    /// Holds the same three members as GetMailLinkFlags. Mail takes part only in the mail-user
    /// pairing, so its per-pair mask and its per-entity mask are the same.
    /// </summary>
    public static BlueprintFlags GetMailUserLinksFlags()
    {
        return BlueprintFlags.MailUserLinksLoose
               | BlueprintFlags.MailUserLinksBiasUsers
               | BlueprintFlags.MailUserLinksBiasMail;
    }

    /// <summary>
    /// Each per-entity mask is the union of the pairings that involve that entity. The app joins
    /// user-app and app-device, giving six members; users have three pairings and nine members;
    /// devices have two pairings and six members.
    /// </summary>
    public static BlueprintFlags GetAppLinkFlags()
    {
        return BlueprintFlags.UserAppLinksLoose
               | BlueprintFlags.UserAppLinksBiasApps
               | BlueprintFlags.UserAppLinksBiasUsers
               | BlueprintFlags.AppDeviceLinksLoose
               | BlueprintFlags.AppDeviceLinksBiasDevices
               | BlueprintFlags.AppDeviceLinksBiasApps;
    }

    public static BlueprintFlags GetUserLinkFlags()
    {
        return BlueprintFlags.UserAppLinksLoose
               | BlueprintFlags.UserAppLinksBiasApps
               | BlueprintFlags.UserAppLinksBiasUsers
               | BlueprintFlags.DeviceUserLinksLoose
               | BlueprintFlags.DeviceUserLinksBiasUsers
               | BlueprintFlags.DeviceUserLinksBiasDevices
               | BlueprintFlags.MailUserLinksLoose
               | BlueprintFlags.MailUserLinksBiasUsers
               | BlueprintFlags.MailUserLinksBiasMail;
    }

    public static BlueprintFlags GetDeviceLinkFlags()
    {
        return BlueprintFlags.AppDeviceLinksLoose
               | BlueprintFlags.AppDeviceLinksBiasDevices
               | BlueprintFlags.AppDeviceLinksBiasApps
               | BlueprintFlags.DeviceUserLinksLoose
               | BlueprintFlags.DeviceUserLinksBiasUsers
               | BlueprintFlags.DeviceUserLinksBiasDevices;
    }

    public static BlueprintFlags GetMailLinkFlags()
    {
        return BlueprintFlags.MailUserLinksLoose
               | BlueprintFlags.MailUserLinksBiasUsers
               | BlueprintFlags.MailUserLinksBiasMail;
    }

    /// <summary>
    /// Holds one Loose member per pairing. GetBiasLinkFlags lists the other eight members of
    /// GetAnyLinkFlags, and no member appears in both.
    /// </summary>
    public static BlueprintFlags GetLooseLinkFlags()
    {
        return BlueprintFlags.UserAppLinksLoose
               | BlueprintFlags.AppDeviceLinksLoose
               | BlueprintFlags.DeviceUserLinksLoose
               | BlueprintFlags.MailUserLinksLoose;
    }

    public static BlueprintFlags GetBiasLinkFlags()
    {
        return BlueprintFlags.UserAppLinksBiasApps
               | BlueprintFlags.UserAppLinksBiasUsers
               | BlueprintFlags.AppDeviceLinksBiasDevices
               | BlueprintFlags.AppDeviceLinksBiasApps
               | BlueprintFlags.DeviceUserLinksBiasUsers
               | BlueprintFlags.DeviceUserLinksBiasDevices
               | BlueprintFlags.MailUserLinksBiasUsers
               | BlueprintFlags.MailUserLinksBiasMail;
    }
}
