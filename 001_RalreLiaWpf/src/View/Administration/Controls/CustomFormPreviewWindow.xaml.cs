using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Project.CustomForms;

namespace RalreLia.Wpf.View.Administration.Controls;

/// <summary>
/// Shows the custom form being edited in CustomFormAdmin as users will see it, without saving.
/// </summary>
public partial class CustomFormPreviewWindow : ProjectWindowBase
{
    public CustomFormPreviewWindow()
    {
        InitializeComponent();
    }

    public void LoadPreview(List<CustomClientSectionExt> tabs, string activeTab)
    {
        FormView.PreviewCustomForm(tabs.Cast<CustomClientSection>().ToList(), activeTab);
    }
}
