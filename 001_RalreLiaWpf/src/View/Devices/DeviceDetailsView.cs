using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.View.Devices;

/// <summary>
/// Details of one device item, in a grid page tab or a window of its own.
/// </summary>
public class DeviceDetailsView : ModuleDetailsView
{
    public DeviceDetailsView() : this(true)
    {
    }

    /// <param name="showTitleBox">False in a grid page tab, whose header already names the item.</param>
    public DeviceDetailsView(bool showTitleBox) : base(ModuleType.Devices, showTitleBox)
    {
    }
}
