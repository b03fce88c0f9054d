using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel.Administration;

namespace RalreLia.Wpf.View.Administration.Controls;

/// <summary>
/// Lays out a module's visible detail fields as the details page places them (order, width, new
/// lines, read-only), from the settings being edited in the administration page.
/// </summary>
public partial class DetailsPreviewWindow : ProjectWindowBase
{
    public DetailsPreviewWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Rebuilds the preview from scratch each call. A module with no settings in the config leaves
    /// the panel empty.
    /// </summary>
    public void LoadPreview(int module)
    {
        FieldsPanel.Children.Clear();
        var config = Ioc.Default.GetService<AdministrationViewModel>().ProjectConfig;
        if (!config.Core.TryGetValue(module, out var settings))
            return;

        WrapPanel line = null;
        // A field shows only when both visibility flags are set. Fields with the same DisplayOrder
        // keep their list order, since OrderBy is stable.
        foreach (var field in settings.DetailFields.Where(x => x.MsIsVisible && x.IsVisible).OrderBy(x => x.DisplayOrder))
        {
            // The first field always opens a line, even when it is not marked OnNewLine.
            if (line == null || field.OnNewLine)
            {
                line = new WrapPanel();
                FieldsPanel.Children.Add(line);
            }

            var box = new StackPanel { Margin = new Thickness(4) };
            box.Children.Add(new TextBlock { Text = field.DisplayName, ToolTip = field.Tooltip });
            // A width of 0 or less leaves the box auto-sized (NaN), but it is never narrower than
            // 120.
            box.Children.Add(new TextBox
            {
                Text = field.Watermark,
                IsReadOnly = field.IsReadOnly || field.MsIsReadOnly,
                Width = field.Width > 0 ? field.Width : double.NaN,
                MinWidth = 120
            });
            line.Children.Add(box);
        }
    }
}
