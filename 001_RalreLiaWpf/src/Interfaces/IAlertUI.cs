namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// Marks a view model that sends user notifications through the AlertUI and AlertWindow
/// extensions (see AlertUIViewModelExtensions).
/// </summary>
public interface IAlertUI
{
}
