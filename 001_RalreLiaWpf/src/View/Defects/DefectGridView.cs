using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.Defects;

namespace RalreLia.Wpf.View.Defects;

/// <summary>
/// The defects grid page that the main menu opens.
/// </summary>
public class DefectGridView : ModuleGridView
{
    public DefectGridView() : base(ModuleType.Defects, Ioc.Default.GetService<DefectsGridViewModel>(), new DefectDetailsView(false))
    {
    }
}
