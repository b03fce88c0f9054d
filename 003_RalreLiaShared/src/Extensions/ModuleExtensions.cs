/*
 * Turns module types and items into display text using the singular names configured in
 * CoreSettings.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Settings.Modules.CoreSettings;

namespace RalreLia.Shared.Extensions;

public static class ModuleExtensions
{
    /// <summary>
    /// Blueprints use the fixed text "Blueprint", and any module type not listed falls back to its
    /// enum name.
    /// </summary>
    public static string GetCustomModuleName(this ModuleType module, CoreSettings settings) => module switch
    {
        ModuleType.Applications => settings.Applications.SingularName,
        ModuleType.Tasks => settings.Tasks.SingularName,
        ModuleType.UserMigrations => settings.UserMigrations.SingularName,
        ModuleType.Blueprints => "Blueprint",
        ModuleType.Mailboxes => settings.Mailboxes.SingularName,
        ModuleType.BespokeModule => settings.BespokeModule.SingularName,
        ModuleType.Defects => settings.Defects.SingularName,
        ModuleType.DeploymentUnits => settings.DeploymentUnits.SingularName,
        ModuleType.Devices => settings.Devices.SingularName,
        _ => module.ToString()
    };

    public static string GetTitle(this IHasItemName itemDetails, CoreSettings settings)
    {
        // ModuleId is cast directly to ModuleType, so an id with no matching member reaches the
        // fallback name. For example, module Devices with singular name "Laptop", id 12 and item
        // "X1" gives "Laptop #12: X1".
        var module = (ModuleType)itemDetails.ModuleId;
        return $"{module.GetCustomModuleName(settings)} #{itemDetails.Id}: {itemDetails.ItemName}";
    }
}
