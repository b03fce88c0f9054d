/*
 * Grid view model for deployment unit lists, pairing DeploymentUnitsList rows with a
 * DeploymentUnitDetailsViewModel through the DeploymentUnits module base.
 */
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ChartView;
using RalreLia.Shared.FieldDefinitions;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Wpf.Support;

namespace RalreLia.Wpf.ViewModel.DeploymentUnits;

public class DeploymentUnitGridViewModel : GridObservableObject<Shared.Modules.DeploymentUnits.DeploymentUnitsList, DeploymentUnitDetailsViewModel>
{
    public DeploymentUnitGridViewModel() : base(ModuleType.DeploymentUnits)
    {
        // In the designer it returns early, so no commands are wired and no details view model is
        // created.
        if (DesignMode.IsInDesignMode) return;
        WireCommands();
        // The details view model is made once here and kept for the grid's lifetime.
        DetailsViewModel = new DeploymentUnitDetailsViewModel();
    }

    private void WireCommands() {}
}
