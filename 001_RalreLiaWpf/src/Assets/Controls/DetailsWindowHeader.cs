using System.Windows;
using System.Windows.Controls;

namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// Header of a pop-out details window: the project, module and item title.
/// </summary>
public class DetailsWindowHeader : ContentControl
{
    public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(nameof(HeaderText),
        typeof(string), typeof(DetailsWindowHeader), new PropertyMetadata(null, (d, e) => ((DetailsWindowHeader)d).Content = e.NewValue));

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public int ModuleId { get; }
    public int InstanceId { get; }

    public DetailsWindowHeader(int moduleId, int instanceId)
    {
        ModuleId = moduleId;
        InstanceId = instanceId;
    }
}
