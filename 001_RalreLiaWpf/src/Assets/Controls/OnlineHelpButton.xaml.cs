/*
 * A help button that opens a support article on click, built by appending TopicId to a fixed base
 * address, and exposes a bindable brush for its icon colour.
 */
using System.Windows;
using System.Windows.Media;
using RalreLia.Wpf.Assets.Helper;

namespace RalreLia.Wpf.Assets.Controls;

public partial class OnlineHelpButton
{
    public static readonly DependencyProperty TopicIdProperty = DependencyProperty.Register("TopicId", typeof(string), typeof(OnlineHelpButton), new PropertyMetadata(null));

    public string TopicId
    {
        get { return (string)GetValue(TopicIdProperty); }
        set { SetValue(TopicIdProperty, value); }
    }


    /// <summary>
    /// The default brush is parsed once from a hex colour string, and that one object is the
    /// default for every instance.
    /// </summary>
    public static readonly DependencyProperty IconForegroundProperty = DependencyProperty.Register("IconForeground", typeof(Brush), typeof(OnlineHelpButton), new PropertyMetadata(new BrushConverter().ConvertFromString("#FF0099BC")));
    
    public Brush IconForeground
    {
        get { return (Brush)GetValue(IconForegroundProperty); }
        set { SetValue(IconForegroundProperty, value); }
    }


    private static string _baseUrl = "http://support.example/a/solutions/articles/";


    public OnlineHelpButton()
    {
        InitializeComponent();
    }


    /// <summary>
    /// If TopicId is unset, the null concatenates as empty, so the bare base address is opened.
    /// </summary>
    private void OnlineHelpButton_OnClick(object sender, RoutedEventArgs e)
    {
        OpenUrlHelper.OpenUrl(_baseUrl + TopicId);
    }
}
