using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Wpf.Project.Messages;

namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// Header of a details tab in a module grid page: the item's title and a close button. Closing
/// sends CloseDetailsTabsMsg, which the module's grid acts on.
/// </summary>
public class DetailsTabHeader : ContentControl
{
    public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(nameof(HeaderText),
        typeof(string), typeof(DetailsTabHeader), new PropertyMetadata(null, (d, e) => ((DetailsTabHeader)d)._text.Text = (string)e.NewValue));

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    private readonly TextBlock _text = new() { VerticalAlignment = VerticalAlignment.Center };

    public DetailsTabHeader(int moduleId, int instanceId)
    {
        var closeButton = new Button { Content = "✕", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(2, 0, 2, 0) };
        closeButton.Click += (_, _) => WeakReferenceMessenger.Default.Send(new CloseDetailsTabsMsg(moduleId, instanceId));

        var panel = new StackPanel { Orientation = Orientation.Horizontal };
        panel.Children.Add(_text);
        panel.Children.Add(closeButton);
        Content = panel;
    }
}
