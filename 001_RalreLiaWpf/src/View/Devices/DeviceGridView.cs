using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.Devices;

namespace RalreLia.Wpf.View.Devices;

/// <summary>
/// The devices grid page that the main menu opens.
/// </summary>
public class DeviceGridView : ModuleGridView
{
    public DeviceGridView() : base(ModuleType.Devices, Ioc.Default.GetService<DeviceGridViewModel>(), new DeviceDetailsView(false))
    {
    }
}
