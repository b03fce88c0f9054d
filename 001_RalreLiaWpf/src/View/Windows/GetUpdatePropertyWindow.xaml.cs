using System;
using System.Globalization;
using System.Windows;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Asks for the new value of one field, for updating that field on many items at once. The editor
/// shown follows the field's control type: text (textline, multiline, utcoffset), number (int,
/// long, decimal) or date and time. GetValue gives the value as the text the update call sends.
/// </summary>
public partial class GetUpdatePropertyWindow : ProjectWindowBase
{
    private string _controlType;

    public GetUpdatePropertyWindow()
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }

    public void Load(DetailsFieldSetting field)
    {
        DialogResult = false;
        _controlType = field.MsControlType?.ToLower() ?? "textline";
        Header = "Update " + field.DisplayName;
        FieldName.Text = field.DisplayName;

        TextValue.Text = "";
        TextValue.WatermarkContent = field.Watermark;
        TextValue.AcceptsReturn = _controlType == "multiline";
        TextValue.MinHeight = _controlType == "multiline" ? 80 : 0;
        NumberValue.Value = null;
        NumberValue.IsInteger = _controlType is "int" or "long";
        DateTimeValue.SelectedValue = null;

        var isNumber = _controlType is "int" or "long" or "decimal";
        var isDateTime = _controlType == "datetime";
        NumberValue.Visibility = isNumber ? Visibility.Visible : Visibility.Collapsed;
        DateTimeValue.Visibility = isDateTime ? Visibility.Visible : Visibility.Collapsed;
        TextValue.Visibility = isNumber || isDateTime ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// An empty editor gives "", which clears the field.
    /// </summary>
    public string GetValue()
    {
        switch (_controlType)
        {
            case "int":
            case "long":
            case "decimal":
                return NumberValue.Value?.ToString(CultureInfo.InvariantCulture) ?? "";
            case "datetime":
                // Same fixed pattern as GetInputWindow, independent of how the picker shows dates.
                return DateTimeValue.SelectedValue?.ToString("yyyy-MM-dd HH:mm:ss") ?? "";
            default:
                return TextValue.Text.Trim();
        }
    }

    private void Update_Click(object sender, EventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
