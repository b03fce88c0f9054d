/*
 * Backs a labelled pick-list setting: a host sets ItemValues as one pipe-separated string, and a
 * change callback splits it into a trimmed list that becomes the ItemsSource of the ItemPicker
 * element. SettingValue, SettingLabel, SettingToolTip and BorderThicknessValue are plain
 * dependency properties that the code-behind stores but never reads itself.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.Linq;

namespace RalreLia.Wpf.View.Administration.DictionaryControls;

/// <summary>
/// Interaction logic for DropdownSetting.xaml
/// </summary>
public partial class DropdownSetting : UserControl
{
    /// <summary>
    /// Defaults to a uniform thickness of 1 on every side when no host sets it.
    /// </summary>
    public static readonly DependencyProperty BorderThicknessValueProperty =
        DependencyProperty.Register(nameof(BorderThicknessValue), typeof(Thickness), typeof(DropdownSetting), new PropertyMetadata(new Thickness(1)));

    public Thickness BorderThicknessValue
    {
        get => (Thickness)GetValue(BorderThicknessValueProperty);
        set => SetValue(BorderThicknessValueProperty, value);
    }

    public static readonly DependencyProperty SettingValueProperty =
        DependencyProperty.Register(nameof(SettingValue), typeof(string), typeof(DropdownSetting), new PropertyMetadata(null));

    public string SettingValue
    {
        get => (string)GetValue(SettingValueProperty);
        set => SetValue(SettingValueProperty, value);
    }

    public static readonly DependencyProperty SettingLabelProperty =
        DependencyProperty.Register(nameof(SettingLabel), typeof(string), typeof(DropdownSetting), new PropertyMetadata(null));

    public string SettingLabel
    {
        get => (string)GetValue(SettingLabelProperty);
        set => SetValue(SettingLabelProperty, value);
    }

    public static readonly DependencyProperty SettingToolTipProperty =
        DependencyProperty.Register(nameof(SettingToolTip), typeof(string), typeof(DropdownSetting), new PropertyMetadata(null));

    public string SettingToolTip
    {
        get => (string)GetValue(SettingToolTipProperty);
        set => SetValue(SettingToolTipProperty, value);
    }

    /// <summary>
    /// Registering ItemValuesChangedCallback here is the only route by which the picker's items get
    /// filled from code-behind.
    /// </summary>
    public static readonly DependencyProperty ItemValuesProperty =
        DependencyProperty.Register(nameof(ItemValues), typeof(string), typeof(DropdownSetting), new PropertyMetadata(null, ItemValuesChangedCallback));

    // Add a string property for the items to show in the picker as strings separated by pipes
    public string ItemValues
    {
        get => (string)GetValue(ItemValuesProperty);
        set => SetValue(ItemValuesProperty, value);
    }

    /// <summary>
    /// Runs only when ItemValues actually changes, and each run replaces ItemsSource with a fresh
    /// list rather than editing the old one. Example: " Low | Medium|High" becomes [Low, Medium,
    /// High]; an empty string yields one empty item, and duplicates are kept in their original
    /// order.
    /// </summary>
    private static void ItemValuesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DropdownSetting dropdownSetting = (DropdownSetting)d;
        List<string> items = ((string)e.NewValue).Split('|').Select(p => p.Trim()).ToList();
        dropdownSetting.ItemPicker.ItemsSource = items;
    }

    /// <summary>
    /// InitializeComponent creates ItemPicker, the element the ItemValues callback writes to.
    /// </summary>
    public DropdownSetting()
    {
        this.InitializeComponent();
    }
}
