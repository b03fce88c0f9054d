using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.DeploymentUnits;

namespace RalreLia.Wpf.View.DeploymentUnits;

/// <summary>
/// The deployment units grid page that the main menu opens.
/// </summary>
public class DeploymentUnitGridView : ModuleGridView
{
    public DeploymentUnitGridView() : base(ModuleType.DeploymentUnits, Ioc.Default.GetService<DeploymentUnitGridViewModel>(), new DeploymentUnitDetailsView(false))
    {
    }
}
