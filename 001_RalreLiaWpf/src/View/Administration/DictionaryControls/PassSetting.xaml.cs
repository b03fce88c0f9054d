/*
 * Backs a labelled password setting by syncing SettingValue with the PasswordBox element in both
 * directions, which is needed because PasswordBox.Password is a plain property and cannot be
 * bound. A SettingValue change pushes the new string into the box, and typing raises
 * PasswordChanged, whose handler copies the box back into SettingValue only when the two differ.
 * The remaining properties are stored for the markup and never read here.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalreLia.Wpf.View.Administration.DictionaryControls;

/// <summary>
/// Interaction logic for PassSetting.xaml
/// </summary>
public partial class PassSetting : UserControl
{
    /// <summary>
    /// Fires when SettingValue changes, whether from a binding or from the handler below, and
    /// writes the new string into the box.
    /// </summary>
    private static void PasswordBoxChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        PassSetting passSetting = (PassSetting)d;
        passSetting.PasswordBox.Password = (string)e.NewValue;
    }

    /// <summary>
    /// The inequality guard keeps a value that came from SettingValue from being written back.
    /// Example: typing 'a' sets SettingValue to 'a', and the callback writes 'a' into the box. If
    /// that write raises PasswordChanged again, the handler finds both values equal and stops.
    /// </summary>
    private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (PasswordBox.Password != SettingValue)
            SettingValue = PasswordBox.Password;
    }

    /// <summary>
    /// Null by default; registering PasswordBoxChangedCallback here is what carries outside changes
    /// into the box.
    /// </summary>
    public static readonly DependencyProperty SettingValueProperty =
        DependencyProperty.Register(nameof(SettingValue), typeof(string), typeof(PassSetting), new PropertyMetadata(null, PasswordBoxChangedCallback));

    public string SettingValue
    {
        get => (string)GetValue(SettingValueProperty);
        set => SetValue(SettingValueProperty, value);
    }

    public static readonly DependencyProperty SettingLabelProperty =
        DependencyProperty.Register(nameof(SettingLabel), typeof(string), typeof(PassSetting), new PropertyMetadata(null));

    public string SettingLabel
    {
        get => (string)GetValue(SettingLabelProperty);
        set => SetValue(SettingLabelProperty, value);
    }

    public static readonly DependencyProperty SettingToolTipProperty =
        DependencyProperty.Register(nameof(SettingToolTip), typeof(string), typeof(PassSetting), new PropertyMetadata(null));

    public string SettingToolTip
    {
        get => (string)GetValue(SettingToolTipProperty);
        set => SetValue(SettingToolTipProperty, value);
    }

    public static readonly DependencyProperty IsMultiLineProperty =
        DependencyProperty.Register(nameof(IsMultiLine), typeof(bool), typeof(PassSetting), new PropertyMetadata(false));

    public bool IsMultiLine
    {
        get => (bool)GetValue(IsMultiLineProperty); 
        set => SetValue(IsMultiLineProperty, value);
    }

    /// <summary>
    /// MinLines and MaxLines both default to 1, so the default range is a single line until a host
    /// widens it.
    /// </summary>
    public static readonly DependencyProperty MinLinesProperty =
        DependencyProperty.Register(nameof(MinLines), typeof(int), typeof(PassSetting), new PropertyMetadata(1));

    public int MinLines
    {
        get => (int)GetValue(MinLinesProperty);
        set => SetValue(MinLinesProperty, value);
    }

    public static readonly DependencyProperty MaxLinesProperty =
        DependencyProperty.Register(nameof(MaxLines), typeof(int), typeof(PassSetting), new PropertyMetadata(1));

    public int MaxLines
    {
        get => (int)GetValue(MaxLinesProperty);
        set => SetValue(MaxLinesProperty, value);
    }

    /// <summary>
    /// Null by default, so there is no watermark text unless a host supplies one.
    /// </summary>
    public static readonly DependencyProperty WatermarkProperty =
        DependencyProperty.Register(nameof(Watermark), typeof(string), typeof(PassSetting), new PropertyMetadata(null));

    public string Watermark
    {
        get => (string)GetValue(WatermarkProperty);
        set => SetValue(WatermarkProperty, value);
    }

    public PassSetting()
    {
        this.InitializeComponent();
    }
}
