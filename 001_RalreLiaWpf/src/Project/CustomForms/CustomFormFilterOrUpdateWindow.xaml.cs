/*
 * A WPF window that, for one custom form, lets the user either build a filter on one field or set
 * one field's value on many records at once. LoadInFilterMode or LoadInUpdateMode must be called
 * first. Each stores the form id and a mode string, shows the matching panels and buttons, and
 * starts an asynchronous load that fills a tree of sections and fields. Selecting a field routes,
 * by mode, to building either an editor control or the matching filter inputs. The filter button
 * fills AdvFilterObj and closes the window with DialogResult true, while the save button reads the
 * editor and sends one update per stored id through the API.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls;
using WpfInputMode = Telerik.Windows.Controls.InputMode;

namespace RalreLia.Wpf.Project.CustomForms
{
    public partial class CustomFormFilterOrUpdateWindow : ProjectWindowBase, IComponentConnector
    {
        /// <summary>
        /// API client taken from the MainViewModel in the default IoC container; it loads form
        /// definitions and saves field updates.
        /// </summary>
        private readonly Api.Api _api;
        /// <summary>
        /// Passed to the service locator when saving, to choose which module's custom-form endpoint
        /// receives the updates.
        /// </summary>
        private readonly ModuleType _moduleType;

        /// <summary>
        /// Set by both Load methods and read by BuildCustomFormTree after its await.
        /// </summary>
        private int _customFormId;
        /// <summary>
        /// Set only by LoadInUpdateMode; UpdateFieldTask builds one updater per entry, so it stays
        /// null in filter mode, where the save button is hidden.
        /// </summary>
        private List<int> _ids;
        /// <summary>
        /// Either "Filter" or "Update"; it decides which fields the tree lists and which handler a
        /// tree selection runs.
        /// </summary>
        private string _mode;
        /// <summary>
        /// Sections from the last load, replaced each time BuildCustomFormTree runs.
        /// </summary>
        private List<CustomClientSection> _customForm;
        /// <summary>
        /// Styles resolved once by resource key; the `as Style` cast yields null for a resource of
        /// another type. The control, checkbox and radio button styles are handed to the
        /// CustomFormHelper builders.
        /// </summary>
        private readonly Style _fieldContainerStyle;
        private readonly Style _fieldHeaderStyle;
        private readonly Style _fieldLabelStyle;
        private readonly Style _fieldControlStyle;
        private readonly Style _fieldCheckBoxStyle;
        private readonly Style _fieldRadioButtonStyle;
        private readonly Style _fieldHorizontalRuleStyle;

        /// <summary>
        /// Result of filter mode, recreated on each filter click and meant to be read by the caller
        /// once DialogResult is true.
        /// </summary>
        public CustomFormAdvFilter AdvFilterObj { get; set; }

        /// <summary>
        /// Takes the module whose endpoint receives saved updates; the styles must exist in the
        /// window's resources for FindResource to succeed.
        /// </summary>
        public CustomFormFilterOrUpdateWindow(ModuleType moduleType)
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _api = Ioc.Default.GetService<MainViewModel>().Api;

            _fieldHeaderStyle = FindResource("FieldHeaderStyle") as Style;
            _fieldContainerStyle = FindResource("FieldContainerStyle") as Style;
            _fieldLabelStyle = FindResource("FieldLabelStyle") as Style;
            _fieldControlStyle = FindResource("FieldControlStyle") as Style;
            _fieldCheckBoxStyle = FindResource("FieldCheckBoxStyle") as Style;
            _fieldRadioButtonStyle = FindResource("FieldRadioButtonStyle") as Style;
            _fieldHorizontalRuleStyle = FindResource("FieldHorizontalRuleStyle") as Style;
            _moduleType = moduleType;
        }


        #region Observers

        public void LoadInFilterMode(int customFormId, int? fieldId, string customFormName)
        {
            // Starts the result at false, so closing by any route other than the filter button
            // leaves it false.
            DialogResult = false;

            _customFormId = customFormId;
            _mode = "Filter";

            Header = customFormName;
            SummaryMessage.Text = customFormName;
            // Drops any editor left from an earlier load so a stale control cannot be read on
            // save.
            UpdateControlsPanel.Children.Clear();

            FilterControlsPanel.Visibility = Visibility.Visible;
            UpdateControlsPanel.Visibility = Visibility.Collapsed;

            FilterButton.Visibility = Visibility.Visible;
            SaveButton.Visibility = Visibility.Collapsed;

            // All filter groups stay hidden until a field is chosen; OnFieldFilterMode_Selected
            // then reveals exactly one.
            DateFilters.Visibility = Visibility.Collapsed;
            NumberFilters.Visibility = Visibility.Collapsed;
            ListFilters.Visibility = Visibility.Collapsed;
            StringFilters.Visibility = Visibility.Collapsed;
            FilterNotSupported.Visibility = Visibility.Collapsed;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Not awaited, so this method returns before the tree is filled. A positive fieldId
            // narrows the tree to that single field and preselects it.
            TaskUtilities.FireAndForgetSafeAsync(BuildCustomFormTree(fieldId));
        }

        public void LoadInUpdateMode(List<int> ids, int customFormId, string customFormName)
        {
            DialogResult = false;

            // Each id here receives one updater with the same field and value when the user saves.
            _ids = ids;

            _customFormId = customFormId;
            _mode = "Update";

            Header = customFormName;
            SummaryMessage.Text = customFormName;
            UpdateControlsPanel.Children.Clear();

            FilterControlsPanel.Visibility = Visibility.Collapsed;
            UpdateControlsPanel.Visibility = Visibility.Visible;

            FilterButton.Visibility = Visibility.Collapsed;
            SaveButton.Visibility = Visibility.Visible;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Null lists every eligible field instead of preselecting one.
            TaskUtilities.FireAndForgetSafeAsync(BuildCustomFormTree(null));
        }

        /// <summary>
        /// Fetches the form and rebuilds the tree. Hidden sections and fields are skipped, fields
        /// are ordered by DisplayOrder, and non-content controls are left out; update mode also
        /// drops read-only fields. With a positive filterFieldId only the matching field is added,
        /// selected and has its filter inputs prepared, so a form of two sections asked for field 7
        /// shows just the section holding field 7 with one child.
        /// </summary>
        private async Task BuildCustomFormTree(int? filterFieldId)
        {
            _customForm = await _api.Project.CustomForms.GetCustomFormByIdAsync(_customFormId);

            // Cleared only after the fetch succeeds, so a failed fetch leaves the previous tree in
            // place.
            CustomFormTreeView.Items.Clear();

            foreach (var section in _customForm)
            {
                if (!section.IsVisible) continue;

                var sectionItem = new RadTreeViewItem
                {
                    Header = section.SectionName,
                    Tag = section
                };

                foreach (var field in section.CustomFormFields.Where(x => x.IsVisible).OrderBy(x => x.DisplayOrder))
                {
                    if (_mode == "Update" && field.IsReadOnly) continue;

                    if (CustomControlTypes.NonContentControls.Contains(field.ControlType)) continue;

                    var fieldItem = new RadTreeViewItem
                    {
                        Header = field.FieldName,
                        Tag = field
                    };

                    // The lifted comparison is false for null, so zero, negative and null ids all
                    // list every field.
                    if (filterFieldId.HasValue && filterFieldId > 0)
                    {
                        if (field.FieldId == filterFieldId)
                        {
                            fieldItem.IsSelected = true;
                            sectionItem.Items.Add(fieldItem);
                            // Prepares the filter inputs at once for the preselected field, rather
                            // than waiting for a user selection.
                            OnFieldFilterMode_Selected(field);
                        }
                    }
                    else
                    {
                        sectionItem.Items.Add(fieldItem);
                    }
                }

                // Sections left without any field, for example when all are read-only in update
                // mode, are not shown.
                if (sectionItem.Items.Count > 0)
                {
                    CustomFormTreeView.Items.Add(sectionItem);
                }
            }

            // With a single preselected field every section is expanded so it is visible;
            // otherwise only the first section opens.
            if (filterFieldId.HasValue && filterFieldId > 0)
            {
                CustomFormTreeView.ExpandAll();
            }
            else if (CustomFormTreeView.Items.Count > 0)
            {
                ((RadTreeViewItem)CustomFormTreeView.Items[0]).IsExpanded = true;
            }
        }

        #endregion Observers

        #region Events

        /// <summary>
        /// Section items carry a CustomClientSection in Tag, so the cast yields null and selecting
        /// a section does nothing.
        /// </summary>
        private void CustomFormTreeView_Selected(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var field = (CustomFormTreeView?.SelectedItem as RadTreeViewItem)?.Tag as CustomFieldClientConfig;
            if (field == null) return;

            switch (_mode)
            {
                case "Update":
                    OnFieldUpdateMode_Selected(field);
                    break;
                case "Filter":
                    OnFieldFilterMode_Selected(field);
                    break;
            }
        }

        /// <summary>
        /// Replaces the editor with one control chosen by ControlType. UpdateFieldTask later reads
        /// Children[0] and casts it by the same ControlType, so the two switches must agree. A type
        /// with no case here, such as TOGGLEUIELEMENTS, leaves the panel empty, and saving then
        /// returns early.
        /// </summary>
        private void OnFieldUpdateMode_Selected(CustomFieldClientConfig field)
        {
            // Uniform margin of 5 on every side, applied to each editor built below.
            var margin = new Thickness(5);

            UpdateControlsPanel.Children.Clear();

            switch (field.ControlType)
            {
                case "LISTBOX":
                {
                    var listbox = CustomFormHelper.GetListBox(field, _fieldControlStyle);
                    listbox.Margin = margin;
                    UpdateControlsPanel.Children.Add(listbox);

                    break;
                }
                case "NUMBERPICKERINT":
                {
                    var numberInt = new RadNumericUpDown { IsInteger = true, Margin = margin };
                    UpdateControlsPanel.Children.Add(numberInt);

                    break;
                }
                case "NUMBERPICKERDEC":
                // Star ratings are edited with the same decimal spinner, two digits after the
                // point.
                case "STARRATING":
                {
                    var numberDec = new RadNumericUpDown { IsInteger = false, NumberDecimalDigits = 2, Margin = margin };
                    UpdateControlsPanel.Children.Add(numberDec);

                    break;
                }
                case "DATETIMEPICKER":
                {
                    var datetime = CustomFormHelper.GetDateTimePicker(field, WpfInputMode.DateTime, _fieldControlStyle);
                    datetime.Margin = margin;
                    UpdateControlsPanel.Children.Add(datetime);

                    break;
                }
                case "DATEPICKER":
                {
                    var date = CustomFormHelper.GetDateTimePicker(field, WpfInputMode.DatePicker, _fieldControlStyle);
                    date.Margin = margin;
                    UpdateControlsPanel.Children.Add(date);

                    break;
                }
                case "TIMEPICKER":
                {
                    var time = CustomFormHelper.GetDateTimePicker(field, WpfInputMode.TimePicker, _fieldControlStyle);
                    time.Margin = margin;
                    UpdateControlsPanel.Children.Add(time);

                    break;
                }
                case "PASSWORD":
                {
                    var pass = new RadPasswordBox { Margin = margin, WatermarkContent = field.Watermark };
                    UpdateControlsPanel.Children.Add(pass);

                    break;
                }
                case "CHECKBOX":
                {
                    var checkbox = CustomFormHelper.GetCheckBoxGroup(field, _fieldCheckBoxStyle, false);
                    checkbox.Margin = margin;
                    UpdateControlsPanel.Children.Add(checkbox);

                    break;
                }
                case "CHECKBOXLIST":
                {
                    var checkboxlist = CustomFormHelper.GetCheckBoxGroup(field, _fieldCheckBoxStyle, true);
                    checkboxlist.Margin = margin;
                    UpdateControlsPanel.Children.Add(checkboxlist);

                    break;
                }
                case "RADIOBUTTON":
                {
                    var radio = CustomFormHelper.GetRadioButtonGroup(field, _fieldRadioButtonStyle, false);
                    radio.Margin = margin;
                    UpdateControlsPanel.Children.Add(radio);

                    break;
                }
                case "COMBOBOX":
                {
                    var combobox = CustomFormHelper.GetComboBox(field, _fieldControlStyle, false);
                    combobox.Margin = margin;
                    UpdateControlsPanel.Children.Add(combobox);

                    break;
                }
                // List and multi-line fields share one box that accepts Enter and grows from 66 to
                // 100 pixels before scrolling.
                case "TEXTBOXLIST":
                case "TEXTBOXMULTILINE":
                {
                    UpdateControlsPanel.Children.Add(new RadWatermarkTextBox
                    {
                        Margin = margin,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Visible,
                        WatermarkContent = field.Watermark,
                        AcceptsReturn = true,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        MinHeight = 66,
                        MaxHeight = 100
                    });

                    break;
                }
                case "TEXTBOX":
                {
                    UpdateControlsPanel.Children.Add(new RadWatermarkTextBox { Margin = margin, WatermarkContent = field.Watermark });

                    break;
                }
            }
        }

        /// <summary>
        /// Starts the save without awaiting it, so the click handler returns at once.
        /// </summary>
        private void UpdateField_Click(object sender, EventArgs e)
        {
            TaskUtilities.FireAndForgetSafeAsync(UpdateFieldTask());
        }

        /// <summary>
        /// Reads the editor's value as a string by ControlType, builds one CustomFieldUpdater per
        /// stored id with that field id and value, and sends them all in one UpdateManyAsync call.
        /// The returned message is broadcast so other views can react; the busy indicator covers
        /// the call.
        /// </summary>
        private async Task UpdateFieldTask()
        {
            var field = ((CustomFormTreeView?.SelectedItem as RadTreeViewItem)?.Tag as CustomFieldClientConfig);
            if (field == null) return;

            // No editor means the selected field's type had no case in OnFieldUpdateMode_Selected,
            // so there is nothing to read.
            if (UpdateControlsPanel.Children.Count == 0) return;
            var fieldControl = UpdateControlsPanel.Children[0];

            var updates = new List<CustomFieldUpdater>();
            string value;

            switch (field.ControlType)
            {
                case "LISTBOX":
                {
                    // Selected items are joined with pipes: choosing "A" and "B" builds "A|B|",
                    // trimmed to "A|B"; no selection gives an empty string.
                    value = ((RadListBox)fieldControl).SelectedItems.Cast<object>()
                        .Aggregate("", (current, item) => current + $"{item}|").TrimEnd('|');
                    break;
                }
                case "NUMBERPICKERDEC":
                case "NUMBERPICKERINT":
                case "STARRATING":
                {
                    // An empty spinner yields null, which is sent as the new value.
                    value = ((RadNumericUpDown)fieldControl).Value?.ToString();
                    break;
                }
                case "DATEPICKER":
                case "DATETIMEPICKER":
                {
                    // Dates use StaticStrings.UniversalDateFormat; an empty picker yields null.
                    value = ((RadDateTimePicker)fieldControl).SelectedValue?.ToString(StaticStrings.UniversalDateFormat);
                    break;
                }
                case "TIMEPICKER":
                {
                    // "t" is the current culture's short time pattern, so the saved text follows
                    // the machine's culture.
                    value = ((RadDateTimePicker)fieldControl).SelectedValue?.ToString("t");
                    break;
                }
                case "TOGGLEUIELEMENTS":
                {
                    value = ((Grid)fieldControl).GetCheckedToggleSwitch();
                    break;
                }
                case "CHECKBOX":
                {
                    value = ((WrapPanel)fieldControl).GetCheckedCheckboxes(false);
                    break;
                }
                case "CHECKBOXLIST":
                {
                    value = ((WrapPanel)fieldControl).GetCheckedCheckboxes(true);
                    break;
                }
                case "PASSWORD":
                {
                    value = ((RadPasswordBox)fieldControl).Password;
                    break;
                }
                case "COMBOBOX":
                {
                    value = ((RadComboBox)fieldControl).SelectedItem?.ToString();
                    break;
                }
                case "RADIOBUTTON":
                {
                    value = ((WrapPanel)fieldControl).GetCheckedRadioButton();
                    break;
                }
                // Covers TEXTBOX, TEXTBOXLIST and TEXTBOXMULTILINE, each of which was built as a
                // RadWatermarkTextBox.
                default:
                {
                    value = ((RadWatermarkTextBox)fieldControl).Text;
                    break;
                }
            }

            BusyIndicator.IsBusy = true;

            // For ids 4 and 9 this adds two updaters, (4, field, value) and (9, field, value),
            // sent in one request.
            foreach (var counterId in _ids)
            {
                updates.Add(new CustomFieldUpdater(counterId, field.FieldId, value));
            }

            var msg = await _api.ServiceLocator.Base(_moduleType).CustomForms.UpdateManyAsync(updates);
            // Delivers the returned message to every recipient registered for its type.
            WeakReferenceMessenger.Default.Send(msg);

            BusyIndicator.IsBusy = false;
        }

        /// <summary>
        /// Hides every filter group, then shows and resets the one suited to the field's
        /// ControlType, so inputs from a previously selected field do not carry over.
        /// </summary>
        private void OnFieldFilterMode_Selected(CustomFieldClientConfig field)
        {
            DateFilters.Visibility = Visibility.Collapsed;
            NumberFilters.Visibility = Visibility.Collapsed;
            ListFilters.Visibility = Visibility.Collapsed;
            StringFilters.Visibility = Visibility.Collapsed;
            FilterNotSupported.Visibility = Visibility.Collapsed;

            switch (field.ControlType)
            {
                case "LISTBOX":
                case "CHECKBOXLIST":
                case "RADIOBUTTON":
                case "COMBOBOX":
                {
                    ListFilters.Visibility = Visibility.Visible;

                    // Options come from the field's "Items" list, with Yes, No and N/A passed as
                    // the second argument; "<Blank>" is appended so empty values can be filtered
                    // for, and the previous selection is cleared.
                    var items = field.GetListOptions("Items", ["Yes", "No", "N/A"]);
                    items.Add("<Blank>");
                    ListboxFilter.ItemsSource = items;
                    ListboxFilter.SelectedItems.Clear();
                    break;
                }
                case "CHECKBOX":
                {
                    ListFilters.Visibility = Visibility.Visible;

                    // A single checkbox is filtered by its state rather than by option text.
                    var values = new List<string> { "Checked", "Unchecked", "<Blank>" };
                    ListboxFilter.ItemsSource = values;
                    break;
                }
                case "NUMBERPICKERINT":
                case "NUMBERPICKERDEC":
                case "STARRATING":
                {
                    NumberFilters.Visibility = Visibility.Visible;

                    // Both spinners start as integer and empty; only NUMBERPICKERDEC switches them
                    // to two decimals, so star ratings are filtered with whole numbers.
                    UpperNumFilter.IsInteger = true;
                    UpperNumFilter.Value = null;

                    LowerNumberFilter.IsInteger = true;
                    LowerNumberFilter.Value = null;

                    if (field.ControlType == "NUMBERPICKERDEC")
                    {
                        UpperNumFilter.IsInteger = false;
                        UpperNumFilter.NumberDecimalDigits = 2;

                        LowerNumberFilter.IsInteger = false;
                        LowerNumberFilter.NumberDecimalDigits = 2;
                    }
                    break;
                }
                case "DATEPICKER":
                case "TIMEPICKER":
                case "DATETIMEPICKER":
                {
                    DateFilters.Visibility = Visibility.Visible;

                    var dtInputMode = WpfInputMode.DateTime;
                    if (field.ControlType == "DATEPICKER")
                        dtInputMode = WpfInputMode.DatePicker;
                    if (field.ControlType == "TIMEPICKER")
                        dtInputMode = WpfInputMode.TimePicker;

                    // This picker is never shown; it is built only to copy its range, input mode
                    // and culture onto the two filter pickers.
                    var datetime = CustomFormHelper.GetDateTimePicker(field, dtInputMode, _fieldControlStyle);

                    UpperDateFilter.SelectedValue = null;
                    UpperDateFilter.SelectableDateEnd = datetime.SelectableDateEnd;
                    UpperDateFilter.DisplayDateEnd = datetime.DisplayDateEnd;
                    UpperDateFilter.SelectableDateStart = datetime.SelectableDateStart;
                    UpperDateFilter.DisplayDateStart = datetime.DisplayDateStart;
                    UpperDateFilter.InputMode = datetime.InputMode;
                    UpperDateFilter.Culture = datetime.Culture;
                    UpperDateFilter.Culture.DateTimeFormat.ShortDatePattern = datetime.Culture.DateTimeFormat.ShortDatePattern;
                    UpperDateFilter.Culture.DateTimeFormat.ShortTimePattern = datetime.Culture.DateTimeFormat.ShortTimePattern;

                    LowerDateFilter.SelectedValue = null;
                    LowerDateFilter.SelectableDateEnd = datetime.SelectableDateEnd;
                    LowerDateFilter.DisplayDateEnd = datetime.DisplayDateEnd;
                    LowerDateFilter.SelectableDateStart = datetime.SelectableDateStart;
                    LowerDateFilter.DisplayDateStart = datetime.DisplayDateStart;
                    LowerDateFilter.InputMode = datetime.InputMode;
                    LowerDateFilter.Culture = datetime.Culture;
                    LowerDateFilter.Culture.DateTimeFormat.ShortDatePattern = datetime.Culture.DateTimeFormat.ShortDatePattern;
                    LowerDateFilter.Culture.DateTimeFormat.ShortTimePattern = datetime.Culture.DateTimeFormat.ShortTimePattern;

                    // Start and end times are copied only for time pickers.
                    if (field.ControlType == "TIMEPICKER")
                    {
                        UpperDateFilter.EndTime = datetime.EndTime;
                        UpperDateFilter.StartTime = datetime.StartTime;
                        LowerDateFilter.EndTime = datetime.EndTime;
                        LowerDateFilter.StartTime = datetime.StartTime;
                    }
                    break;
                }
                case "TEXTBOX":
                case "TEXTBOXLIST":
                case "TEXTBOXMULTILINE":
                {
                    StringFilters.Visibility = Visibility.Visible;
                    // Only the text is reset; the match-mode radio buttons keep their previous
                    // choice.
                    StringFilterText.Text = "";
                    break;
                }
                default:
                {
                    // Other types, such as password fields, show a message naming the type instead
                    // of filter inputs.
                    FilterNotSupported.Visibility = Visibility.Visible;
                    FilterNotSupportedText.Text = field.ControlType + " Not Supported";
                    break;
                }
            }
        }

        /// <summary>
        /// Builds AdvFilterObj from the filter group that matches the selected field's ControlType,
        /// then closes with DialogResult true. For an unsupported type it shows the message and
        /// returns without closing, leaving AdvFilterObj holding only the type and field id.
        /// </summary>
        private void FilterField_Click(object sender, EventArgs e)
        {
            var field = ((CustomFormTreeView?.SelectedItem as RadTreeViewItem)?.Tag as CustomFieldClientConfig);
            if (field == null) return;

            AdvFilterObj = new CustomFormAdvFilter
            {
                ControlType = field.ControlType,
                FieldId = field.FieldId
            };

            switch (field.ControlType)
            {
                case "LISTBOX":
                case "CHECKBOXLIST":
                case "RADIOBUTTON":
                case "COMBOBOX":
                case "CHECKBOX":
                {
                    // Every list source set in OnFieldFilterMode_Selected holds strings, so the
                    // string cast succeeds.
                    foreach (string item in ListboxFilter.SelectedItems)
                    {
                        AdvFilterObj.FilterItems.Add(item);
                    }
                    break;
                }
                case "NUMBERPICKERINT":
                {
                    // The spinners are in integer mode for this type, so the cast drops nothing:
                    // 3.0 becomes 3. An empty spinner gives null, meaning no bound on that side.
                    AdvFilterObj.UpperIntLimit = UpperNumFilter.Value.HasValue ? (int)UpperNumFilter.Value.Value : null;
                    AdvFilterObj.LowerIntLimit = LowerNumberFilter.Value.HasValue ? (int)LowerNumberFilter.Value.Value : null;
                    break;
                }
                case "NUMBERPICKERDEC":
                case "STARRATING":
                {
                    // Star ratings keep their double limits, even though their spinners only take
                    // whole numbers.
                    AdvFilterObj.UpperDoubleLimit = UpperNumFilter.Value;
                    AdvFilterObj.LowerDoubleLimit = LowerNumberFilter.Value;
                    break;
                }
                case "DATEPICKER":
                case "TIMEPICKER":
                case "DATETIMEPICKER":
                {
                    AdvFilterObj.UpperDateLimit = UpperDateFilter.SelectedValue;
                    AdvFilterObj.LowerDateLimit = LowerDateFilter.SelectedValue;
                    break;
                }
                case "TEXTBOX":
                case "TEXTBOXLIST":
                case "TEXTBOXMULTILINE":
                {
                    AdvFilterObj.FilterString = StringFilterText.Text;
                    // The checks run in order, so if several were checked the last match wins;
                    // with none checked the mode keeps the default from CustomFormAdvFilter.
                    if (FilterStringExactMatch.IsChecked == true)
                        AdvFilterObj.FilterStringMode = "Exact";

                    if (FilterStringContains.IsChecked == true)
                        AdvFilterObj.FilterStringMode = "Contains";

                    if (FilterStringNotLike.IsChecked == true)
                        AdvFilterObj.FilterStringMode = "NotLike";

                    if (FilterStringIsBlank.IsChecked == true)
                        AdvFilterObj.FilterStringMode = "IsBlank";
                    break;
                }
                default:
                {
                    FilterNotSupported.Visibility = Visibility.Visible;
                    FilterNotSupportedText.Text = field.ControlType + " Not Supported";
                    return;
                }
            }

            // Marks success before closing so the caller can read AdvFilterObj.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closes without touching DialogResult, which stays false from the Load call.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion Events
    }
}
