using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.Applications;

namespace RalreLia.Wpf.View.Applications;

/// <summary>
/// The applications grid page that the main menu opens.
/// </summary>
public class ApplicationGridView : ModuleGridView
{
    public ApplicationGridView() : base(ModuleType.Applications, Ioc.Default.GetService<ApplicationGridViewModel>(), new ApplicationDetailsView(false))
    {
    }
}
