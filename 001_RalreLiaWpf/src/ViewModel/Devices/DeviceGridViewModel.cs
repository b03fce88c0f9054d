/*
 * Builds the grid for ModuleType.Devices, with DeviceMigrationsList rows and a
 * DeviceDetailsViewModel for details. At design time it returns right after the base constructor,
 * so no commands are wired and no details view model is created.
 */
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.BaseViewModel;

namespace RalreLia.Wpf.ViewModel.Devices
{
    public class DeviceGridViewModel : GridObservableObject<DeviceMigrationsList, DeviceDetailsViewModel>
    {

        public DeviceGridViewModel() : base(ModuleType.Devices)
        {
            if (DesignMode.IsInDesignMode)
            {
                return;
            }
            WireCommands();
            // Uses the parameterless constructor, so no instance is loaded at this point.
            DetailsViewModel = new DeviceDetailsViewModel();
        }
        private void WireCommands()
        {

        }
    }
}
