/*
 * Code-behind for an icon control that shows tooltip text and hides itself when there is none. It
 * starts hidden, and each change of ToolTipText sets Visibility: Hidden for null, empty or
 * whitespace text, Visible otherwise.
 */
using System.Windows;
using System.Windows.Media;

namespace RalreLia.Wpf.Assets.Controls;

public partial class TooltipIcon
{
    public string ToolTipText
    {
        get { return (string)GetValue(ToolTipTextProperty); }
        set { SetValue(ToolTipTextProperty, value); }
    }
    public static readonly DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(TooltipIcon), new PropertyMetadata(null, ToolTipTextChangedCallback));
    /// <summary>
    /// Hidden rather than Collapsed keeps the icon's space in the layout, so neighbouring elements
    /// don't shift when text arrives or goes.
    /// </summary>
    private static void ToolTipTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as TooltipIcon)!.Visibility = string.IsNullOrWhiteSpace(e.NewValue?.ToString()) ? Visibility.Hidden : Visibility.Visible;


    public Brush ForegroundBrush
    {
        get { return (Brush)GetValue(ForegroundBrushProperty); }
        set { SetValue(ForegroundBrushProperty, value); }
    }
    /// <summary>
    /// The default brush is parsed once, when the property is registered, and shared by every
    /// instance that doesn't set its own.
    /// </summary>
    public static readonly DependencyProperty ForegroundBrushProperty = DependencyProperty.Register("ForegroundBrush", typeof(Brush), typeof(TooltipIcon), new PropertyMetadata(new BrushConverter().ConvertFrom("#FF0099BC") as SolidColorBrush));


    public TooltipIcon()
    {
        InitializeComponent();
        Visibility = Visibility.Hidden;
    }
}
