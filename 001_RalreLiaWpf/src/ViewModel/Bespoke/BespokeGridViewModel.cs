/*
 * Grid view model for the bespoke module that pairs list rows with a BespokeDetailsViewModel.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.BaseViewModel;

namespace RalreLia.Wpf.ViewModel.Bespoke
{
	public class BespokeGridViewModel : GridObservableObject<BespokeMigrationsList, BespokeDetailsViewModel>
	{
		public BespokeGridViewModel()
			:base(Shared.Enum.ModuleType.BespokeModule)
		{
			// In the designer the constructor returns here, so DetailsViewModel stays unset.
			if(DesignMode.IsInDesignMode)
			{
				return;
			}

			WireCommands();
			DetailsViewModel = new BespokeDetailsViewModel();
		}





		#region CommandWiring
		private void WireCommands()
		{
		}
		#endregion
	}
}
