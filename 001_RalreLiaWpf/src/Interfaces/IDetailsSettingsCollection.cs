using RalreLia.Shared.Settings.ModuleParts;

namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// An interface exposing ModuleConfig settings and variables.
/// </summary>
public interface IDetailsSettingsCollection
{
    /// <summary>
    /// Module Specific Configuration Settings are per user/module related.
    /// Used for managing movable columns, page sizes, default pages...
    /// </summary>
    SettingsCollection ModuleConfig { get; set; }
}
