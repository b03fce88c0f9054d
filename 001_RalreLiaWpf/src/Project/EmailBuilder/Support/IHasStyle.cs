/*
 * Marks a type as exposing one read-only style view model.
 */
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.Support;

public interface IHasStyle
{
    /// <summary>
    /// Get-only, so callers cannot replace the style through this interface.
    /// </summary>
    StyleViewModelBase Style { get; }
}
