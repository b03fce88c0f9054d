using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel.Administration;

namespace RalreLia.Wpf.View.Administration.Controls;

/// <summary>
/// Shows one service plan of the plan group open in the administration page in its own window.
/// </summary>
public partial class ServicePlanPopoutWindow : ProjectWindowBase
{
    public ServicePlanPopoutWindow()
    {
        InitializeComponent();
    }

    public void LoadPlan(int instanceId, int moduleId)
    {
        var section = Ioc.Default.GetService<AdministrationViewModel>().ExtensionTabList?.FirstOrDefault(x => x.InstanceId == instanceId);
        if (section == null)
            return;

        Header = $"{(ModuleType)moduleId} Service Plan: {section.SectionName}";
        PlanView.PreviewCustomForm([section], section.SectionName);
    }
}
