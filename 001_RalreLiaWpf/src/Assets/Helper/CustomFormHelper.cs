using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.Assets.Helper;

/// <summary>
/// Builds the controls of custom form fields from their config, and reads the entered values back
/// as the text that is stored: several values are joined with "|", the separator that
/// CustomFieldClientConfig.SplitValueToList splits on, and yes/no values are "True" or "False".
/// A field shows its FieldValue, or its DefaultValue while it has none.
/// </summary>
public static class CustomFormHelper
{
    private static string Value(CustomFieldClientConfig field) => field.FieldValue ?? field.DefaultValue;

    private static List<string> Values(CustomFieldClientConfig field) => field.SplitValueToList(Value(field));

    #region Builders

    /// <summary>
    /// A switch that shows or hides other fields of the form. The switch is the grid's first child
    /// and carries the field in its Tag.
    /// </summary>
    public static Grid GetToggleUISwitchButton(CustomFieldClientConfig field, Style labelStyle)
    {
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        var toggleSwitch = new RadToggleSwitchButton
        {
            IsChecked = field.GetCheckedValue(),
            IsEnabled = !field.IsReadOnly,
            Tag = field
        };
        var label = new TextBlock { Text = field.GetFieldLabel(), Style = labelStyle, Margin = new Thickness(5, 0, 0, 0) };
        Grid.SetColumn(label, 1);

        grid.Children.Add(toggleSwitch);
        grid.Children.Add(label);
        return grid;
    }

    public static RadListBox GetListBox(CustomFieldClientConfig field, Style style)
    {
        var listBox = new RadListBox
        {
            ItemsSource = field.GetListOptions("Items"),
            SelectionMode = field.GetBoolOption("Multiple") ? SelectionMode.Multiple : SelectionMode.Single,
            IsEnabled = !field.IsReadOnly,
            Style = style
        };

        foreach (var value in Values(field).Where(v => field.GetListOptions("Items").Contains(v)))
        {
            listBox.SelectedItems.Add(value);
        }

        return listBox;
    }

    /// <summary>
    /// As a list, one check box per item of the field; otherwise a single yes/no check box.
    /// </summary>
    public static WrapPanel GetCheckBoxGroup(CustomFieldClientConfig field, Style style, bool asList)
    {
        var panel = new WrapPanel { Orientation = asList ? Orientation.Vertical : Orientation.Horizontal };

        if (!asList)
        {
            panel.Children.Add(new CheckBox { Content = field.GetFieldLabel(), IsChecked = field.GetCheckedValue(), IsEnabled = !field.IsReadOnly, Style = style });
            return panel;
        }

        var values = Values(field);
        foreach (var item in field.GetListOptions("Items"))
        {
            panel.Children.Add(new CheckBox { Content = item, IsChecked = values.Contains(item), IsEnabled = !field.IsReadOnly, Style = style });
        }

        return panel;
    }

    public static WrapPanel GetRadioButtonGroup(CustomFieldClientConfig field, Style style, bool readOnly)
    {
        var panel = new WrapPanel();
        var value = Value(field);
        // The group name keeps each field's buttons apart when a form shows the field of several items.
        var groupName = $"{field.FieldId}-{field.InstanceId}";

        foreach (var item in field.GetListOptions("Items"))
        {
            panel.Children.Add(new RadioButton
            {
                Content = item,
                GroupName = groupName,
                IsChecked = item == value,
                IsEnabled = !readOnly && !field.IsReadOnly,
                Style = style
            });
        }

        return panel;
    }

    public static RadComboBox GetComboBox(CustomFieldClientConfig field, Style style, bool readOnly)
    {
        var items = field.GetListOptions("Items");
        var value = Value(field);
        return new RadComboBox
        {
            ItemsSource = items,
            SelectedItem = items.Contains(value) ? value : null,
            IsEnabled = !readOnly && !field.IsReadOnly,
            Style = style
        };
    }

    public static RadRating GetStarRating(CustomFieldClientConfig field, Style style, bool readOnly)
    {
        var rating = new RadRating { IsReadOnly = readOnly, Style = style };
        if (double.TryParse(Value(field), out double stars))
        {
            rating.Value = stars;
        }

        return rating;
    }

    /// <summary>
    /// The picker offers only the dates between the field's MinDate and MaxDate options, where set.
    /// </summary>
    public static RadDateTimePicker GetDateTimePicker(CustomFieldClientConfig field, InputMode inputMode, Style style)
    {
        var picker = new RadDateTimePicker
        {
            InputMode = inputMode,
            SelectableDateStart = field.GetDateTimeOption("MinDate"),
            SelectableDateEnd = field.GetDateTimeOption("MaxDate"),
            IsEnabled = !field.IsReadOnly,
            Style = style
        };

        if (DateTime.TryParse(Value(field), out DateTime date))
        {
            picker.SelectedValue = date;
        }

        return picker;
    }

    /// <summary>
    /// Shows the field's value as a percentage between the MinValue and MaxValue options.
    /// </summary>
    public static RadProgressBar GetProgressBar(CustomFieldClientConfig field, Style style)
    {
        var progressBar = new RadProgressBar
        {
            Minimum = field.GetIntOption("MinValue", 0),
            Maximum = field.GetIntOption("MaxValue", 100),
            Style = style
        };

        if (double.TryParse(Value(field), out double progress))
        {
            progressBar.Value = progress;
        }

        return progressBar;
    }

    /// <summary>
    /// The field's HTML, shown read-only as its text.
    /// </summary>
    public static RadRichTextBox GetHtmlViewBox(CustomFieldClientConfig field, Style style)
    {
        var text = System.Text.RegularExpressions.Regex.Replace(Value(field) ?? "", "<[^>]+>", "");
        var richTextBox = new RadRichTextBox { IsReadOnly = true, Style = style };
        richTextBox.Document.Blocks.Clear();
        richTextBox.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(System.Net.WebUtility.HtmlDecode(text))));
        return richTextBox;
    }

    /// <summary>
    /// A button that saves the form and then runs the field's UI button. It is disabled while the
    /// field is read-only.
    /// </summary>
    public static FontAwesomeIconButton GetButton(CustomFieldClientConfig field)
    {
        return new FontAwesomeIconButton
        {
            LabelPt1 = field.GetFieldLabel(),
            IsEnabled = !field.IsReadOnly,
            HorizontalAlignment = HorizontalAlignment.Left
        };
    }

    /// <summary>
    /// A switch to schedule the field's task, and the date and time it runs. The switch is the
    /// grid's first child and the picker its second. The stored value is the scheduled time, or
    /// empty while nothing is scheduled.
    /// </summary>
    public static Grid GetScheduleATask(CustomFieldClientConfig field, Style style, bool readOnly)
    {
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        var isScheduled = DateTime.TryParse(Value(field), out DateTime runAt);
        var toggleSwitch = new RadToggleSwitchButton { IsChecked = isScheduled, IsEnabled = !readOnly && !field.IsReadOnly };
        var picker = new RadDateTimePicker
        {
            InputMode = InputMode.DateTimePicker,
            SelectedValue = isScheduled ? runAt : null,
            IsEnabled = isScheduled && !readOnly && !field.IsReadOnly,
            Style = style
        };
        toggleSwitch.Checked += (_, _) => picker.IsEnabled = true;
        toggleSwitch.Unchecked += (_, _) => picker.IsEnabled = false;
        Grid.SetColumn(picker, 1);

        grid.Children.Add(toggleSwitch);
        grid.Children.Add(picker);
        return grid;
    }

    /// <summary>
    /// Points the link at the field's value. Web and file addresses open on click; anything else
    /// is shown as text only.
    /// </summary>
    public static void ConfigHyperLinkButton(RadHyperlinkButton hyperlinkButton, CustomFieldClientConfig field)
    {
        var value = Value(field);
        hyperlinkButton.Content = string.IsNullOrWhiteSpace(value) ? field.GetFieldLabel() : value;
        hyperlinkButton.NavigateUri = Uri.TryCreate(value, UriKind.Absolute, out Uri uri) ? uri : null;
    }

    #endregion

    #region Readers

    public static string GetSelectedListBoxItems(RadListBox listBox)
    {
        return string.Join("|", listBox.SelectedItems.Cast<object>());
    }

    public static string GetCheckedToggleSwitch(this Grid grid)
    {
        return (grid.Children.OfType<RadToggleSwitchButton>().FirstOrDefault()?.IsChecked ?? false).ToString();
    }

    /// <summary>
    /// As a list, the checked items joined with "|"; otherwise the single box as "True" or "False".
    /// </summary>
    public static string GetCheckedCheckboxes(this WrapPanel panel, bool asList)
    {
        var checkBoxes = panel.Children.OfType<CheckBox>().ToList();
        if (!asList)
        {
            return (checkBoxes.FirstOrDefault()?.IsChecked ?? false).ToString();
        }

        return string.Join("|", checkBoxes.Where(c => c.IsChecked == true).Select(c => c.Content));
    }

    public static string GetCheckedRadioButton(this WrapPanel panel)
    {
        return panel.Children.OfType<RadioButton>().FirstOrDefault(r => r.IsChecked == true)?.Content?.ToString() ?? "";
    }

    public static string GetSelectedScheduleTask(Grid grid)
    {
        if (grid.Children.OfType<RadToggleSwitchButton>().FirstOrDefault()?.IsChecked != true)
        {
            return "";
        }

        return grid.Children.OfType<RadDateTimePicker>().FirstOrDefault()?.SelectedValue?.ToString(StaticStrings.UniversalDateFormat) ?? "";
    }

    #endregion

    /// <summary>
    /// Runs the UI button named by the field's ButtonId option for the field's item, and returns
    /// the button's messages. Project-level forms (RalreLia) run the project's button.
    /// </summary>
    public static async Task<List<MsMessage>> ExecuteCustomFormButton(ModuleType module, CustomFieldClientConfig buttonField, ObservableIsBusy isBusy)
    {
        var buttonId = buttonField.GetIntOption("ButtonId");
        if (buttonId == null)
        {
            return [new MsMessage($"'{buttonField.GetFieldLabel()}' has no ButtonId option", MsMessageStatus.Warning)];
        }

        var api = Ioc.Default.GetService<MainViewModel>().Api;
        var actions = module == ModuleType.RalreLia ? api.Actions : api.ServiceLocator.Base(module).Actions;

        isBusy.IsBusy = true;
        try
        {
            return await actions.ExecuteButtonAsync(buttonId.Value, buttonField.FieldValue ?? "", true, buttonField.InstanceId);
        }
        finally
        {
            isBusy.IsBusy = false;
        }
    }
}
