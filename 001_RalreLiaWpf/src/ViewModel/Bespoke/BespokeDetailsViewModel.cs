/*
 * Holds the details of one bespoke module item. Both constructors pass the module type to the base
 * and call WireCommands, and only the one that takes an id loads that item at once.
 */
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.ViewModel.Bespoke
{
	public class BespokeDetailsViewModel : DetailsViewModelBase<BespokeMigrationDetails>, IInFocusTabChanged
	{
		public BespokeDetailsViewModel(int instanceId)
			: base(Shared.Enum.ModuleType.BespokeModule)
		{
			WireCommands();
			// GetInstance runs after WireCommands, so any commands exist before the instance
			// loads.
			GetInstance(instanceId);
		}

		public BespokeDetailsViewModel()
			: base(Shared.Enum.ModuleType.BespokeModule)
		{
			WireCommands();
		}

		public void InFocusTabChanged()
		{
		}

		#region CommandWiring
		private void WireCommands()
		{
		}
		#endregion
	}
}
