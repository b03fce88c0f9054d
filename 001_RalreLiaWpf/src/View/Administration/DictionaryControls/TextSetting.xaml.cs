/*
 * Backs a labelled free-text setting with a value, label, tooltip, multi-line switch, line range
 * and watermark, all as dependency properties so that a host can bind them. None of these
 * properties has a change callback, and the code-behind never reads them, so it adds no behaviour
 * beyond storing them.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Administration.DictionaryControls;

/// <summary>
/// Interaction logic for TextSetting.xaml
/// </summary>
public partial class TextSetting : UserControl
{
    /// <summary>
    /// Null by default, so an unbound control starts with no text value rather than an empty
    /// string.
    /// </summary>
    public static readonly DependencyProperty SettingValueProperty =
        DependencyProperty.Register(nameof(SettingValue), typeof(string), typeof(TextSetting), new PropertyMetadata(null));

    public string SettingValue
    {
        get => (string)GetValue(SettingValueProperty);
        set => SetValue(SettingValueProperty, value);
    }

    public static readonly DependencyProperty SettingLabelProperty =
        DependencyProperty.Register(nameof(SettingLabel), typeof(string), typeof(TextSetting), new PropertyMetadata(null));

    public string SettingLabel
    {
        get => (string)GetValue(SettingLabelProperty);
        set => SetValue(SettingLabelProperty, value);
    }

    public static readonly DependencyProperty SettingToolTipProperty =
        DependencyProperty.Register(nameof(SettingToolTip), typeof(string), typeof(TextSetting), new PropertyMetadata(null));

    public string SettingToolTip
    {
        get => (string)GetValue(SettingToolTipProperty);
        set => SetValue(SettingToolTipProperty, value);
    }

    /// <summary>
    /// False by default; the code-behind never changes it based on MinLines or MaxLines, so hosts
    /// set it separately.
    /// </summary>
    public static readonly DependencyProperty IsMultiLineProperty =
        DependencyProperty.Register(nameof(IsMultiLine), typeof(bool), typeof(TextSetting), new PropertyMetadata(false));

    public bool IsMultiLine
    {
        get => (bool)GetValue(IsMultiLineProperty); 
        set => SetValue(IsMultiLineProperty, value);
    }

    public static readonly DependencyProperty MinLinesProperty =
        DependencyProperty.Register(nameof(MinLines), typeof(int), typeof(TextSetting), new PropertyMetadata(1));

    public int MinLines
    {
        get => (int)GetValue(MinLinesProperty);
        set => SetValue(MinLinesProperty, value);
    }

    /// <summary>
    /// Defaults to 1, the same as MinLines, so the default range is exactly one line.
    /// </summary>
    public static readonly DependencyProperty MaxLinesProperty =
        DependencyProperty.Register(nameof(MaxLines), typeof(int), typeof(TextSetting), new PropertyMetadata(1));

    public int MaxLines
    {
        get => (int)GetValue(MaxLinesProperty);
        set => SetValue(MaxLinesProperty, value);
    }

    /// <summary>
    /// Null by default, so there is no watermark text unless a host supplies one.
    /// </summary>
    public static readonly DependencyProperty WatermarkProperty =
        DependencyProperty.Register(nameof(Watermark), typeof(string), typeof(TextSetting), new PropertyMetadata(null));

    public string Watermark
    {
        get => (string)GetValue(WatermarkProperty);
        set => SetValue(WatermarkProperty, value);
    }

    public TextSetting()
    {
        this.InitializeComponent();
    }
}
