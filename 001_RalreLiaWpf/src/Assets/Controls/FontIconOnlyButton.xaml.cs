/*
 * A WPF user control wrapping one inner Button that shows a font icon. Its dependency properties
 * hold the icon, size, brush, corner radius, command and parameter for bindings under LayoutRoot,
 * because the constructor makes the control itself that element's DataContext. Three boolean flags
 * switch the inner button between cached styles, and an automation id is copied onto the inner
 * button. The constructor looks up the styles that the flag callbacks assign, and clicks on the
 * inner button are raised again as ButtonClick.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RalreLia.Wpf.Assets.Controls;

public partial class FontIconOnlyButton : UserControl
{
    /// <summary>
    /// Filled once in the constructor. Each one is null if the resource found is not a Style, and
    /// assigning null leaves the inner button with no local style.
    /// </summary>
    private readonly Style? _primaryButtonStyle;
    private readonly Style? _warningButtonStyle;
    private readonly Style? _deleteButtonStyle;
    private readonly Style? _basicButtonStyle;

    /// <summary>
    /// The default is false, and WPF calls the callback only when the value actually changes, so
    /// setting false on a new control does nothing.
    /// </summary>
    public static readonly DependencyProperty IsPrimaryButtonProperty = DependencyProperty.Register(
        nameof(IsPrimaryButton), typeof(bool), typeof(FontIconOnlyButton), new PropertyMetadata(false, IsPrimaryButtonPropertyChangedCallback));

    public bool IsPrimaryButton
    {
        get => (bool)GetValue(IsPrimaryButtonProperty);
        set => SetValue(IsPrimaryButtonProperty, value);
    }

    /// <summary>
    /// Only a change to true applies a style. If several flags are set true, the one changed last
    /// wins: IsPrimaryButton=true followed by IsDeleteButton=true ends with the delete style.
    /// </summary>
    private static void IsPrimaryButtonPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var fontIconOnlyButton = (FontIconOnlyButton)d;
        if ((bool)e.NewValue == true)
        {
            fontIconOnlyButton.Button.Style = fontIconOnlyButton._primaryButtonStyle;
        }
    }

    public static readonly DependencyProperty IsWarningButtonProperty = DependencyProperty.Register(
        nameof(IsWarningButton), typeof(bool), typeof(FontIconOnlyButton), new PropertyMetadata(false, IsWarningButtonPropertyChangedCallback));

    public bool IsWarningButton
    {
        get => (bool)GetValue(IsWarningButtonProperty);
        set => SetValue(IsWarningButtonProperty, value);
    }

    private static void IsWarningButtonPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var fontIconOnlyButton = (FontIconOnlyButton)d;
        if ((bool)e.NewValue == true)
        {
            fontIconOnlyButton.Button.Style = fontIconOnlyButton._warningButtonStyle;
        }
    }

    public static readonly DependencyProperty IsDeleteButtonProperty = DependencyProperty.Register(
        nameof(IsDeleteButton), typeof(bool), typeof(FontIconOnlyButton), new PropertyMetadata(false, IsDeleteButtonPropertyChangedCallback));

    public bool IsDeleteButton
    {
        get => (bool)GetValue(IsDeleteButtonProperty);
        set => SetValue(IsDeleteButtonProperty, value);
    }

    private static void IsDeleteButtonPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var fontIconOnlyButton = (FontIconOnlyButton)d;
        if ((bool)e.NewValue == true)
        {
            fontIconOnlyButton.Button.Style = fontIconOnlyButton._deleteButtonStyle;
        }
    }

    /// <summary>
    /// Command and CommandParameter have no callbacks; they are stored only for bindings to read.
    /// </summary>
    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
        nameof(CommandParameter), typeof(object), typeof(FontIconOnlyButton), new PropertyMetadata(null));

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        nameof(Command), typeof(ICommand), typeof(FontIconOnlyButton), new PropertyMetadata(null));

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public static readonly DependencyProperty FontIconProperty = DependencyProperty.Register(
        nameof(FontIcon), typeof(string), typeof(FontIconOnlyButton), new PropertyMetadata(null));

    public string FontIcon
    {
        get => (string)GetValue(FontIconProperty);
        set => SetValue(FontIconProperty, value);
    }

    /// <summary>
    /// Typed as int, so values from markup must be whole numbers. The default is 16.
    /// </summary>
    public static readonly DependencyProperty FontIconSizeProperty = DependencyProperty.Register(
        nameof(FontIconSize), typeof(int), typeof(FontIconOnlyButton), new PropertyMetadata(16));

    public int FontIconSize
    {
        get => (int)GetValue(FontIconSizeProperty);
        set => SetValue(FontIconSizeProperty, value);
    }

    public static readonly DependencyProperty RegisterAutomationIdProperty = DependencyProperty.Register(
        nameof(RegisterAutomationId), typeof(string), typeof(FontIconOnlyButton), new PropertyMetadata(null, RegisterAutomationIdChangedCallback));

    public string RegisterAutomationId
    {
        get => (string)GetValue(RegisterAutomationIdProperty);
        set => SetValue(RegisterAutomationIdProperty, value);
    }

    /// <summary>
    /// A null id becomes an empty string, so the inner Button always gets a non-null AutomationId.
    /// It is set on the Button itself, not on this UserControl.
    /// </summary>
    private static void RegisterAutomationIdChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var fontIconOnlyButton = (FontIconOnlyButton)d;
        fontIconOnlyButton.Button.SetValue(AutomationProperties.AutomationIdProperty, fontIconOnlyButton.RegisterAutomationId ?? "");
    }

    /// <summary>
    /// Only a SolidColorBrush is accepted. The default is the shared Brushes.Black.
    /// </summary>
    public static readonly DependencyProperty ForeColorBrushProperty = DependencyProperty.Register(
        nameof(ForeColorBrush), typeof(SolidColorBrush), typeof(FontIconOnlyButton), new PropertyMetadata(Brushes.Black));

    public SolidColorBrush ForeColorBrush
    {
        get => (SolidColorBrush)GetValue(ForeColorBrushProperty);
        set => SetValue(ForeColorBrushProperty, value);
    }

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
        nameof(CornerRadius), typeof(int), typeof(FontIconOnlyButton), new PropertyMetadata(0));

    public int CornerRadius
    {
        get => (int)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public FontIconOnlyButton()
    {
        InitializeComponent();

        // FindResource searches up the element tree and then the application resources, and throws
        // if a key is missing. It runs after InitializeComponent so that any resources declared in
        // this control's XAML are already in place.
        _primaryButtonStyle = FindResource("PrimaryButton") as Style;
        _warningButtonStyle = FindResource("WarningButton") as Style;
        _deleteButtonStyle = FindResource("DeleteButton") as Style;
        _basicButtonStyle = FindResource("BasicButton") as Style;

        // In the designer, the constructor stops before the DataContext is assigned.
        if (DesignerProperties.GetIsInDesignMode(this))
        {
            return;
        }
        // Set on LayoutRoot rather than on the control, so the control's own DataContext is still
        // inherited from its parent. Bindings that users write on this control's properties
        // therefore keep resolving against the outer data.
        LayoutRoot.DataContext = this;
    }

    public event EventHandler? ButtonClick;

    /// <summary>
    /// Raised with this control as sender, so handlers see the wrapper instead of the inner Button.
    /// The original RoutedEventArgs are passed on.
    /// </summary>
    private void Button_OnClick(object sender, RoutedEventArgs e)
    {
        ButtonClick?.Invoke(this, e);
    }
}
