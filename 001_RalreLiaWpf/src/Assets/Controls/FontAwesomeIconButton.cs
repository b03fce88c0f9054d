using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// The program's labelled button (FontButton.xaml). LabelPt1 and LabelPt2 make up its text, the
/// Is...Button flags pick one of the FontButtonStyle looks, and ButtonClick is raised with Click.
/// </summary>
public partial class FontAwesomeIconButton : RadButton
{
    public FontAwesomeIconButton()
    {
        InitializeComponent();
        // The label bindings read this control's properties; a DataContext set on the button
        // itself by its parent still applies to the button's own bindings.
        LayoutRoot.DataContext = this;
    }

    public event EventHandler? ButtonClick;

    public static readonly DependencyProperty LabelPt1Property = DependencyProperty.Register(nameof(LabelPt1), typeof(string), typeof(FontAwesomeIconButton), new PropertyMetadata());
    public string? LabelPt1
    {
        get => (string)GetValue(LabelPt1Property);
        set => SetValue(LabelPt1Property, value);
    }

    public static readonly DependencyProperty LabelPt2Property = DependencyProperty.Register(nameof(LabelPt2), typeof(string), typeof(FontAwesomeIconButton), new PropertyMetadata());
    public string? LabelPt2
    {
        get => (string)GetValue(LabelPt2Property);
        set => SetValue(LabelPt2Property, value);
    }

    public static readonly DependencyProperty IsPrimaryButtonProperty = DependencyProperty.Register(nameof(IsPrimaryButton), typeof(bool), typeof(FontAwesomeIconButton), new PropertyMetadata(false, (d, e) => ((FontAwesomeIconButton)d).ApplyStyle(e, FontButtonStyle.Primary)));
    public bool IsPrimaryButton
    {
        get => (bool)GetValue(IsPrimaryButtonProperty);
        set => SetValue(IsPrimaryButtonProperty, value);
    }

    public static readonly DependencyProperty IsWarningButtonProperty = DependencyProperty.Register(nameof(IsWarningButton), typeof(bool), typeof(FontAwesomeIconButton), new PropertyMetadata(false, (d, e) => ((FontAwesomeIconButton)d).ApplyStyle(e, FontButtonStyle.Warning)));
    public bool IsWarningButton
    {
        get => (bool)GetValue(IsWarningButtonProperty);
        set => SetValue(IsWarningButtonProperty, value);
    }

    public static readonly DependencyProperty IsDeleteButtonProperty = DependencyProperty.Register(nameof(IsDeleteButton), typeof(bool), typeof(FontAwesomeIconButton), new PropertyMetadata(false, (d, e) => ((FontAwesomeIconButton)d).ApplyStyle(e, FontButtonStyle.Delete)));
    public bool IsDeleteButton
    {
        get => (bool)GetValue(IsDeleteButtonProperty);
        set => SetValue(IsDeleteButtonProperty, value);
    }

    /// <summary>
    /// As in FontIconOnlyButton: only a change to true applies a style, and the flag set last
    /// decides the look.
    /// </summary>
    private void ApplyStyle(DependencyPropertyChangedEventArgs e, FontButtonStyle style)
    {
        if ((bool)e.NewValue)
        {
            Style = TryFindResource(style + "Button") as Style;
        }
    }

    private void Button_OnClick(object sender, RoutedEventArgs e)
    {
        ButtonClick?.Invoke(this, e);
    }
}
