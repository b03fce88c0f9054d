using RalreLia.Shared.Enum;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.ModuleParts;

namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// An interface exposing ProjectConfig and additionally, the module type that is in focus.
/// </summary>
public interface IModuleProjectConfig
{
    /// <summary>
    /// Project Specific Configuration settings for modules are project related.
    /// Used for things like shared variable names, survey/firm/map sync rules, which lookups are required...
    /// </summary>
    ProjectSettings ProjectConfig { get; set; }

    /// <summary>
    /// The module that is in focus, but is a member of this type hierarchy
    /// </summary>
    ModuleType Module { get; set; }
}
