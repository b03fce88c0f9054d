/*
 * Backs a labelled numeric setting whose value is a nullable double, with optional integer bounds
 * and an AsDouble switch. The only behaviour in code-behind is the AsDouble callback, which sets
 * the NumberPicker element's IsInteger to the opposite of AsDouble. The other properties are
 * stored for the markup and never read here.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalreLia.Wpf.View.Administration.DictionaryControls;

/// <summary>
/// Interaction logic for NumberSetting.xaml
/// </summary>
public partial class NumberSetting : UserControl
{
    /// <summary>
    /// Defaults to a uniform thickness of 1.
    /// </summary>
    public static readonly DependencyProperty BorderThicknessValueProperty =
        DependencyProperty.Register(nameof(BorderThicknessValue), typeof(Thickness), typeof(NumberSetting), new PropertyMetadata(new Thickness(1)));

    public Thickness BorderThicknessValue
    {
        get => (Thickness)GetValue(BorderThicknessValueProperty);
        set => SetValue(BorderThicknessValueProperty, value);
    }

    /// <summary>
    /// Stored as a nullable double, the picker's own type, so a decimal typed in while AsDouble is
    /// on is kept; a whole number still binds to an int setting.
    /// </summary>
    public static readonly DependencyProperty SettingValueProperty =
        DependencyProperty.Register(nameof(SettingValue), typeof(double?), typeof(NumberSetting), new PropertyMetadata(null));

    public double? SettingValue
    {
        get => (double?)GetValue(SettingValueProperty);
        set => SetValue(SettingValueProperty, value);
    }

    public static readonly DependencyProperty SettingLabelProperty =
        DependencyProperty.Register(nameof(SettingLabel), typeof(string), typeof(NumberSetting), new PropertyMetadata(null));

    public string? SettingLabel
    {
        get => (string?)GetValue(SettingLabelProperty);
        set => SetValue(SettingLabelProperty, value);
    }

    public static readonly DependencyProperty SettingToolTipProperty =
        DependencyProperty.Register(nameof(SettingToolTip), typeof(string), typeof(NumberSetting), new PropertyMetadata(null));

    public string? SettingToolTip
    {
        get => (string?)GetValue(SettingToolTipProperty);
        set => SetValue(SettingToolTipProperty, value);
    }

    /// <summary>
    /// Null by default, unlike MaximumValue, so the default leaves no minimum value.
    /// </summary>
    public static readonly DependencyProperty MinimumValueProperty =
        DependencyProperty.Register(nameof(MinimumValue), typeof(int?), typeof(NumberSetting), new PropertyMetadata(null));

    public int? MinimumValue
    {
        get => (int?)GetValue(MinimumValueProperty);
        set => SetValue(MinimumValueProperty, value);
    }

    /// <summary>
    /// Defaults to int.MaxValue rather than null, so the upper limit holds a number until a host
    /// clears or replaces it.
    /// </summary>
    public static readonly DependencyProperty MaximumValueProperty =
        DependencyProperty.Register(nameof(MaximumValue), typeof(int?), typeof(NumberSetting), new PropertyMetadata(int.MaxValue));

    public int? MaximumValue
    {
        get => (int?)GetValue(MaximumValueProperty);
        set => SetValue(MaximumValueProperty, value);
    }

    /// <summary>
    /// Defaults to false; because a change callback fires only when the value changes, the callback
    /// does not touch NumberPicker until AsDouble first becomes true.
    /// </summary>
    public static readonly DependencyProperty AsDoubleProperty =
        DependencyProperty.Register(nameof(AsDouble), typeof(bool), typeof(NumberSetting), new PropertyMetadata(false, AsDoubleChangedCallback));

    public bool AsDouble
    {
        get => (bool)GetValue(AsDoubleProperty);
        set => SetValue(AsDoubleProperty, value);
    }

    /// <summary>
    /// InitializeComponent creates NumberPicker, the element the AsDouble callback writes to.
    /// </summary>
    public NumberSetting()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Example: setting AsDouble to true sets IsInteger to false; setting it back to false restores
    /// IsInteger to true.
    /// </summary>
    private static void AsDoubleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        NumberSetting numberSetting = ((NumberSetting)d);
        numberSetting.NumberPicker.IsInteger = !(bool)e.NewValue;
    }
}
