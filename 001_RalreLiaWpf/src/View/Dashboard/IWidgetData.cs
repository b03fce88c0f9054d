using RalreLia.Shared.Modules.Dashboard;

namespace RalreLia.Wpf.View.Dashboard;

/// <summary>
/// An interface intended for the UI layer that allows the UI
/// application to further deserialize the data given by the AC.
/// The AC doesn't know what that type-specific data will be, and thus
/// its left up to the UI layer to convert the data into something
/// more meaningful.
/// </summary>
public interface IWidgetData
{
    /// <summary>
    /// Raw JSON deserialized data
    /// </summary>
    DashboardWidgetData RawData { get; set; }
}
