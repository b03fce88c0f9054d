/*
 * User control wrapping one button: it exposes command, parameter, icon, two label parts and an
 * automation id as dependency properties, and makes itself the data context of its layout root.
 * Two flags switch the inner button between primary and warning styles looked up once at
 * construction, and clicks are re-raised as ButtonClick with the control as sender.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalreLia.Wpf.Assets.Controls;

public partial class QuickActionButton : UserControl
{
    public QuickActionButton()
    {
        InitializeComponent();
            
        // Looked up after InitializeComponent so resources from the control's markup are found;
        // FindResource throws on a missing key, and as yields null when the resource is not a
        // Style.
        _primaryButtonStyle = FindResource("PrimaryButton") as Style;
        _warningButtonStyle = FindResource("WarningButton") as Style;
        // Only LayoutRoot gets this as data context, so the control's own DataContext still comes
        // from its parent for bindings set on it from outside.
        LayoutRoot.DataContext = this;
    }
        
    public event EventHandler? ButtonClick;
    public static readonly DependencyProperty RegisterAutomationIdProperty = DependencyProperty.Register(nameof(RegisterAutomationId), typeof(string), typeof(QuickActionButton), new PropertyMetadata(null, RegisterAutomationIdChangedCallback));
    public string RegisterAutomationId
    {
        get => (string) GetValue(RegisterAutomationIdProperty);
        set => SetValue(RegisterAutomationIdProperty, value);
    }

    private static void RegisterAutomationIdChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        QuickActionButton control = (QuickActionButton) d;
        // Copies the id onto the inner button, where UI automation reads it; a null id becomes an
        // empty string.
        control.Button.SetValue(AutomationProperties.AutomationIdProperty, (control.RegisterAutomationId ?? ""));
    }
    
    public static readonly DependencyProperty IsPrimaryButtonProperty = DependencyProperty.Register(nameof(IsPrimaryButton), typeof(bool), typeof(QuickActionButton), new PropertyMetadata(false, IsPrimaryButtonPropertyChangedCallback));
    public bool IsPrimaryButton
    {
        get => (bool) GetValue(IsPrimaryButtonProperty);
        set => SetValue(IsPrimaryButtonProperty, value);
    }
    
    /// <summary>
    /// Any change of the flag, including to false, assigns the primary style, so with both flags
    /// set the one changed last decides the style, and clearing a flag never restores the default
    /// style.
    /// </summary>
    private static void IsPrimaryButtonPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        QuickActionButton control = (QuickActionButton) d;
        control.Button.Style = control._primaryButtonStyle;
    }
    
    public static readonly DependencyProperty IsWarningButtonProperty = DependencyProperty.Register(nameof(IsWarningButton), typeof(bool), typeof(QuickActionButton), new PropertyMetadata(false, IsWarningButtonPropertyChangedCallback));
    public bool IsWarningButton
    {
        get => (bool) GetValue(IsWarningButtonProperty);
        set => SetValue(IsWarningButtonProperty, value);
    }
    
    private static void IsWarningButtonPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        QuickActionButton control = (QuickActionButton) d;
        control.Button.Style = control._warningButtonStyle;
    }

    /// <summary>
    /// Command, parameter, icon and labels have no change callback and this class's code never
    /// reads them; they only hold values.
    /// </summary>
    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(QuickActionButton), new PropertyMetadata());
    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }
    
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(QuickActionButton), new PropertyMetadata());
    public ICommand? Command
    {
        get => (ICommand) GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public static readonly DependencyProperty FontIconProperty = DependencyProperty.Register(nameof(FontIcon), typeof(string), typeof(QuickActionButton), new PropertyMetadata());
    public string? FontIcon
    {
        get => (string) GetValue(FontIconProperty);
        set => SetValue(FontIconProperty, value);
    }
        
    public static readonly DependencyProperty LabelPt1Property = DependencyProperty.Register(nameof(LabelPt1), typeof(string), typeof(QuickActionButton), new PropertyMetadata());
    public string? LabelPt1
    {
        get => (string) GetValue(LabelPt1Property);
        set => SetValue(LabelPt1Property, value);
    }
    
    public static readonly DependencyProperty LabelPt2Property = DependencyProperty.Register(nameof(LabelPt2), typeof(string), typeof(QuickActionButton), new PropertyMetadata());
    public string? LabelPt2
    {
        get => (string) GetValue(LabelPt2Property);
        set => SetValue(LabelPt2Property, value);
    }

    private readonly Style? _primaryButtonStyle;
    private readonly Style? _warningButtonStyle;

    /// <summary>
    /// Re-raised with the control as sender instead of the inner button, passing the routed event
    /// args through unchanged.
    /// </summary>
    private void Button_OnClick(object sender, RoutedEventArgs e)
    {
        ButtonClick?.Invoke(this, e);
    }
}
