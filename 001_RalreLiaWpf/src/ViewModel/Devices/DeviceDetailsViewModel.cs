/*
 * Configures a details view model for ModuleType.Devices. Both constructors call WireCommands, and
 * only the one given an id also loads data, by calling GetInstance with that id.
 */
using RalreLia.Shared;
using RalreLia.Shared.Attributes;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.ViewModel.BaseViewModel;

namespace RalreLia.Wpf.ViewModel.Devices
{
    public class DeviceDetailsViewModel : DetailsViewModelBase<DeviceDetails>, IInFocusTabChanged
    {
        public DeviceDetailsViewModel(int instanceId) : base(ModuleType.Devices)
        {
            WireCommands();
            // Runs after WireCommands. The parameterless constructor skips this step, so no
            // instance is loaded through it.
            GetInstance(instanceId);
        }

        public DeviceDetailsViewModel() : base(ModuleType.Devices)
        {
            WireCommands();
        }

        public void InFocusTabChanged()
        {
        }
        private void WireCommands()
        {

        }
    }
}
