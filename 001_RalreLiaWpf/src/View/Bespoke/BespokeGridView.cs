using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.Bespoke;

namespace RalreLia.Wpf.View.Bespoke;

/// <summary>
/// The bespoke grid page that the main menu opens.
/// </summary>
public class BespokeGridView : ModuleGridView
{
    public BespokeGridView() : base(ModuleType.BespokeModule, Ioc.Default.GetService<BespokeGridViewModel>(), new BespokeDetailsView(false))
    {
    }
}
