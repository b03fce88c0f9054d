/*
 * Turns custom-form section and field configurations into WPF tabs, one Telerik RadTabItem per
 * visible section. BuildSectionsUI orders the sections. BuildSectionUI wraps each section's grid
 * in a scrollable tab. AddUIControlsToGrid places each field's bordered cell, built by
 * GetFieldControl, on a 12-column grid. Every value-holding control is registered in FormControls
 * under 'FieldId-InstanceId' with its control type and config, so it can be read back later; the
 * dictionary's Add throws on duplicate keys, so RecycleFormControls must run before the same
 * fields are built again. Toggle-switch fields show and hide other cells by matching each cell
 * Border's Tag, once after layout and again on every switch change, cascading into nested
 * switches. Hyperlink editing, HTML expand and BUTTON clicks are handled here, and button clicks
 * are passed on through OnButtonClickEvent.
 */
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Input;
using SelectionMode = System.Windows.Controls.SelectionMode;
using TextBox = System.Windows.Controls.TextBox;

namespace RalreLia.Wpf.Project.CustomForms
{
    /// <summary>
    /// One instance can build the tabs of a whole form, and its FormControls dictionary and preview
    /// counter are shared by every section it builds.
    /// </summary>
    public class BuildCustomFormUI : UserControl
    {
        /// <summary>
        /// Dependency property behind CustomFormName, so the name can be bound or styled; its
        /// default value is null.
        /// </summary>
        public static readonly DependencyProperty CustomFormNameProperty = DependencyProperty.Register(
        "CustomFormName",
        typeof(string),
        typeof(BuildCustomFormUI),
        new PropertyMetadata(null));

        /// <summary>
        /// Supplies replacement ids for fields whose FieldId is 0. GetFieldControl post-decrements
        /// it, so such fields get 0, -1, -2 and so on. Nothing resets it, not even
        /// RecycleFormControls, so the numbers keep falling across rebuilds.
        /// </summary>
        private int _previewControlsIndex = 0;

        /// <summary>
        /// The styles and tooltip template are resolved once in the constructor and reused for
        /// every control built; a null style leaves a control with its default look.
        /// </summary>
        private readonly Style _fieldContainerStyle;
        private readonly Style _fieldLabelStyle;
        private readonly Style _fieldControlStyle;
        private readonly Style _fieldCheckBoxStyle;
        private readonly Style _fieldRadioButtonStyle;
        private readonly Style _fieldHorizontalRuleStyle;
        private readonly DataTemplate _toolTipContentTemplate;

        /// <summary>
        /// Control-wide read-only flag passed to the radio, combo and schedule-task helpers. It
        /// starts false and no member of this class changes it; other cases use the per-field
        /// readOnly instead.
        /// </summary>
        private bool IsReadOnly = false;

        //FormControls keyed by FieldId-InstanceId
        public Dictionary<string, Tuple<string, object, CustomFieldClientConfig>> FormControls { get; set; }

        /// <summary>
        /// Goes through GetValue/SetValue so that bindings and styles set on CustomFormNameProperty
        /// are honoured.
        /// </summary>
        public string CustomFormName
        {
            get { return (string)GetValue(CustomFormNameProperty); }
            set { SetValue(CustomFormNameProperty, value); }
        }

        /// <summary>
        /// FindResource walks the resource tree and throws if a key is not found, so all seven
        /// resources must be reachable when the control is constructed; the 'as' casts turn a
        /// resource of the wrong type into null.
        /// </summary>
        public BuildCustomFormUI()
        {
            //FormControls keyed by FieldId-InstanceId
            FormControls = new Dictionary<string, Tuple<string, object, CustomFieldClientConfig>>();
            _fieldContainerStyle = FindResource("FieldContainerStyle") as Style;
            _fieldLabelStyle = FindResource("FieldLabelStyle") as Style;
            _fieldControlStyle = FindResource("FieldControlStyle") as Style;
            _fieldCheckBoxStyle = FindResource("FieldCheckBoxStyle") as Style;
            _fieldRadioButtonStyle = FindResource("FieldRadioButtonStyle") as Style;
            _fieldHorizontalRuleStyle = FindResource("FieldHorizontalRuleStyle") as Style;
            _toolTipContentTemplate = FindResource("TooltipTemplate") as DataTemplate;
        }

        /// <summary>
        /// Replaces the dictionary instead of clearing it, so the same FieldId-InstanceId keys can
        /// be added again on a rebuild. Controls already in the visual tree stay where they are.
        /// </summary>
        public void RecycleFormControls()
        {
            FormControls = new Dictionary<string, Tuple<string, object, CustomFieldClientConfig>>();
        }

        /// <summary>
        /// Returns one tab per visible, non-deleted section, in display order. Without an order
        /// field, sections sort by DisplayOrder and then SectionName. With one, each section's
        /// TabDisplayOrder is rebuilt from the matching field's value and the sections are sorted
        /// by that string.
        /// </summary>
        internal List<RadTabItem> BuildSectionsUI(List<CustomClientSection> sections, string tabDisplayOrderInternalFieldName, bool enableDetailedSectionHeaderTooltip)
        {
            List<RadTabItem> tabItems = new List<RadTabItem>();

            //Order sections
            if (string.IsNullOrWhiteSpace(tabDisplayOrderInternalFieldName))
            {
                sections = sections.OrderBy(x => x.DisplayOrder)
                .ThenBy(x => x.SectionName)
                .ToList();
            }
            else
            {
                foreach (var section in sections)
                {
                    var field = section.CustomFormFields.FirstOrDefault(x => x.InternalName == tabDisplayOrderInternalFieldName);
                    // Example: the field value '2' and a previous TabDisplayOrder 'A' give '2-A'.
                    // A null value and default give '-A', and a section without the field gets its
                    // SectionName. Sorting is by string, so '10-A' comes before '2-A'. The section
                    // object itself is changed, so a second call prefixes again and gives '2-2-A'.
                    section.TabDisplayOrder = field == null ? section.SectionName : (field.FieldValue ?? field.DefaultValue) + "-" + section.TabDisplayOrder;
                }
                sections = sections.OrderBy(x => x.TabDisplayOrder).ToList();
            }
            // Filtering after sorting keeps the relative order; hidden or deleted sections produce
            // no tab at all.
            foreach (CustomClientSection section in sections)
            {
                if (section.IsVisible == true && section.DeleteThis == false)
                {
                    RadTabItem tabControl = BuildSectionUI(section, enableDetailedSectionHeaderTooltip);
                    //section tab
                    tabItems.Add(tabControl);
                }
            }
            return tabItems;
        }
        /// <summary>
        /// Sorts the section's fields by DisplayOrder and then FieldName, writes that order back
        /// into the section, and builds the field grid inside a ScrollViewer as the tab content.
        /// </summary>
        private RadTabItem BuildSectionUI(CustomClientSection section, bool enableDetailedSectionHeaderTooltip)
        {
            //Make sure sections are in order
            section.CustomFormFields = new ObservableCollection<CustomFieldClientConfig>(section.CustomFormFields.OrderBy(x => x.DisplayOrder)
            .ThenBy(x => x.FieldName)
            .ToList());

            // AddUIControlsToGrid sorts again by DisplayOrder only. LINQ OrderBy is stable, so the
            // FieldName tie-break made above survives.
            Grid grid = AddUIControlsToGrid(section.CustomFormFields.ToList());
            //Styling and adding IDs
            RadTabItem tabItem = new RadTabItem();
            tabItem.HorizontalAlignment = HorizontalAlignment.Stretch;
            tabItem.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            tabItem.Content = new ScrollViewer()
            {
                Content = grid
            };
            // Tag keeps the section config on the tab for anyone mapping a tab back to its
            // section.
            tabItem.Tag = section;
            // The automation id is InternalName when that is not blank, otherwise the numeric
            // SectionId, with '_Tab' appended. For example, section 7 without an internal name
            // gets '7_Tab'.
            string tabSectionId = $"{section.SectionId}";
            if (string.IsNullOrWhiteSpace(section.InternalName) == false)
            {
                tabSectionId = section.InternalName;
            }

            tabItem.SetValue(AutomationProperties.AutomationIdProperty, $"{tabSectionId}_Tab");
            var tabTextBlock = new TextBlock();
            tabTextBlock.Text = $"{section.SectionName}";
            tabTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            if (enableDetailedSectionHeaderTooltip)
            {
                // Diagnostic tooltip listing the section's identifiers; it is added only when the
                // caller asks for it.
                tabTextBlock.ToolTip = $"SectionId: {section.SectionId}, InstanceId: {section.InstanceId}, CustomFormId: {section.CustomFormId}, InternalName: {section.InternalName}, InternalId: {section.InternalId}";
            }
            tabItem.Header = tabTextBlock;
            return tabItem;
        }
        /// <summary>
        /// Lays out the fields left to right on a 12-column grid and wraps to a new row when a
        /// field's width does not fit. Each field's Border is placed at the current row and column
        /// with a column span equal to its width. Toggle switches are applied only after every cell
        /// has been added, because ToggleUIFromSwitch searches this grid's children for the Borders
        /// it targets.
        /// </summary>
        public Grid AddUIControlsToGrid(List<CustomFieldClientConfig> fields)
        {
            int columns = 12; // Define the number of columns in the grid
            int currentRow = 0;
            int currentColumn = 0;

            // Create a new grid
            Grid grid = new Grid
            {
                ShowGridLines = false   // set this to true or false for testing
            };

            // Define columns
            for (int i = 0; i < columns; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            // Define the first row and all others will be added dynamically
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            List<CustomFieldClientConfig> fieldsWithToggleSwitches = new List<CustomFieldClientConfig>();

            // Only visible, non-deleted fields get a cell; the others take no columns.
            fields = fields.OrderBy(x => x.DisplayOrder).ToList();
            foreach (CustomFieldClientConfig field in fields)
            {
                if (field.IsVisible == true && field.DeleteThis == false)
                {

                    bool onNewLine = field.OnNewLine;

                    // Width is counted in grid columns. A value of 0 or less becomes 4 and
                    // anything above 12 becomes 12, so every field fits within a single row.
                    int width = field.Width;
                    if (width <= 0)
                    {
                        width = 4;
                    }
                    if (width > 12)
                    {
                        width = 12;
                    }


                    // Wraps when the field would run past column 12. For example, currentColumn 8
                    // with width 6 gives 8+6=14>12, so the field starts at column 0 of a new row.
                    // The | operator evaluates both sides, and OnNewLine alone also wraps here.
                    if ((width + currentColumn > columns) | onNewLine)
                    {
                        grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        currentColumn = 0;
                        currentRow++;
                    }

                    // Force onto new row
                    if (onNewLine)
                    {
                        // OnNewLine fields advance once more here. Together with the block above
                        // they land two rows down with an empty Auto row between, and an OnNewLine
                        // field that comes first in the list lands in row 2.
                        grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                        currentColumn = 0;
                        currentRow++;
                    }

                    //Generate Field Control
                    Border fieldControl = GetFieldControl(field, grid);

                    // Set the position of the label and limit to 1 row
                    Grid.SetRow(fieldControl, currentRow);
                    // The span equals the width, so a field of width 4 at column 8 covers columns
                    // 8 to 11.
                    Grid.SetColumn(fieldControl, currentColumn);
                    Grid.SetColumnSpan(fieldControl, width);
                    grid.Children.Add(fieldControl);
                    // Update the column position
                    currentColumn += width;
                    //Store List Toggle Switches so we run through at the end.
                    if (field.ControlType == "TOGGLEUIELEMENTS")
                    {
                        // Switches are only collected here, so they can be applied once every
                        // target Border already exists in the grid.
                        fieldsWithToggleSwitches.Add(field);
                    }
                }
            }
            // Switches are applied in descending DisplayOrder. When two switches target the same
            // field, the one with the lower DisplayOrder runs last and its visibility wins.
            fieldsWithToggleSwitches = fieldsWithToggleSwitches.OrderByDescending(x => x.DisplayOrder).ToList();
            //Check Toggle Switches to see what sections are On and set accordingly.
            foreach (CustomFieldClientConfig field in fieldsWithToggleSwitches)
            {
                // GetCheckedValue gives the stored state, so the initial show/hide happens without
                // any user event.
                ToggleUIFromSwitch(field, grid, field.GetCheckedValue());
            }
            return grid;
        }

        /// <summary>
        /// Builds one field cell: an inner 2x2 grid with the label and the tooltip icon in row 0
        /// and the control spanning both columns in row 1, wrapped in a Border. Value-holding
        /// controls are also registered in FormControls. The Border, Margin and Padding options
        /// then adjust the outer Border.
        /// </summary>
        private Border GetFieldControl(CustomFieldClientConfig field, Grid parentGrid)
        {
            // labelWidth is passed to AddControlToGrid as the row index, so the value 1 puts each
            // control in the second row, under the label.
            int labelWidth = 1;
            int gridMargin = 2;
            Grid grid = new Grid()
            {
                Margin = new Thickness(gridMargin),
                ShowGridLines = false
            };
            // The Tag must stay as three '|'-separated parts. ToggleUIFromSwitch skips any Border
            // with a different count, for example when an InternalName contains '|'.
            Border border_off = new Border()
            {
                BorderBrush = new SolidColorBrush(Colors.LightGray),
                Style = _fieldContainerStyle,
                Child = grid,
                Tag = $"{field.FieldId}|{field.InternalId}|{field.InternalName}",
            };

            bool readOnly = field.IsReadOnly;

            //Control Columns                 
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });

            //Control Rows
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            //Label Like Header, Info, Spacer, Line control types
            grid.Children.Add(AddLabelToGrid(field));
            grid.Children.Add(AddTooltipToGrid(field.ToolTip, field.ControlType));

            // Turns missing options into an empty string before the control-specific option reads
            // below.
            if (string.IsNullOrEmpty(field.Options))
            {
                field.Options = "";
            }

            // Key for FormControls in the form 'FieldId-InstanceId'. When FieldId is 0 the
            // post-decremented counter takes its place, so the first such field gets '0-x' and the
            // next '-1-x'. Add throws on a duplicate key.
            string internalId = $"{(field.FieldId == 0 ? _previewControlsIndex-- : field.FieldId)}-{field.InstanceId}";

            // Matches ControlType as exact, case-sensitive strings; any type not listed falls
            // through to the single-line text box in the default case.
            switch (field.ControlType)
            {
                case "HEADER":
                    // Header text comes from the Text option and falls back to FieldName when
                    // blank; INFO below does the same without the bold weight.
                    string strHeaderText = field.GetStringOption("Text");
                    if (string.IsNullOrWhiteSpace(strHeaderText))
                    {
                        strHeaderText = field.FieldName;
                    }
                    TextBlock headerText = new TextBlock()
                    {
                        TextWrapping = TextWrapping.Wrap,
                        Text = strHeaderText,
                        Style = _fieldLabelStyle,
                        FontWeight = FontWeights.SemiBold
                    };
                    grid.Children.Add(AddControlToGrid(headerText, labelWidth));
                    break;

                case "INFO":
                    string strInfoText = field.GetStringOption("Text");
                    if (string.IsNullOrWhiteSpace(strInfoText))
                    {
                        strInfoText = field.FieldName;
                    }
                    TextBlock infoText = new TextBlock()
                    {
                        TextWrapping = TextWrapping.Wrap,
                        Text = strInfoText,
                        Style = _fieldLabelStyle
                    };
                    grid.Children.Add(AddControlToGrid(infoText, labelWidth));
                    break;

                // SPACER, LINE, HEADER and INFO are layout only and are never added to
                // FormControls.
                case "SPACER":
                    var space = new TextBlock() { Text = " " };
                    grid.Children.Add(AddControlToGrid(space, labelWidth));
                    break;

                case "LINE":
                    var newLine = new Border()
                    {
                        BorderBrush = Brushes.LightGray,
                        BorderThickness = new Thickness(0, 1, 0, 0),
                        Style = _fieldHorizontalRuleStyle
                    };
                    grid.Children.Add(AddControlToGrid(newLine, labelWidth));
                    break;

                case "TOGGLEUIELEMENTS":
                    // Handlers are attached only when the switch is the first child of the
                    // helper's grid. Otherwise the switch is shown but toggles nothing.
                    var uiSwitchGrid = CustomFormHelper.GetToggleUISwitchButton(field, _fieldLabelStyle);
                    if (uiSwitchGrid.Children[0] is RadToggleSwitchButton radToggleSwitchButton)
                    {
                        // Checked and Unchecked go to the same handler, which reads IsChecked to
                        // decide the direction.
                        radToggleSwitchButton.Checked += ToggleUISwitchChanged;
                        radToggleSwitchButton.Unchecked += ToggleUISwitchChanged;
                        //Provide grid so we can get its children
                        radToggleSwitchButton.CommandParameter = parentGrid;
                    }

                    // FormControls stores the whole switch grid for this type, not the switch
                    // itself.
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, uiSwitchGrid, field));
                    grid.Children.Add(AddControlToGrid(uiSwitchGrid, labelWidth));
                    break;

                case "LISTBOX":
                    RadListBox radListBox = CustomFormHelper.GetListBox(field, _fieldControlStyle);
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, radListBox, field));
                    grid.Children.Add(AddControlToGrid(radListBox, labelWidth));
                    break;

                case "CHECKBOX":
                    WrapPanel WrapCheckBox = CustomFormHelper.GetCheckBoxGroup(field, _fieldCheckBoxStyle, asList: false);
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, WrapCheckBox, field));
                    grid.Children.Add(AddControlToGrid(WrapCheckBox, labelWidth));
                    break;

                case "CHECKBOXLIST":
                    WrapPanel wrapCheckBoxList = CustomFormHelper.GetCheckBoxGroup(field, _fieldCheckBoxStyle, asList: true);
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, wrapCheckBoxList, field));
                    grid.Children.Add(AddControlToGrid(wrapCheckBoxList, labelWidth));
                    break;

                case "RADIOBUTTON":

                    // Uses the control-wide IsReadOnly rather than the field's own readOnly, as do
                    // COMBOBOX and SCHEDULETASK.
                    WrapPanel wrapRadioButtonList = CustomFormHelper.GetRadioButtonGroup(field, _fieldRadioButtonStyle, IsReadOnly);
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, wrapRadioButtonList, field));
                    grid.Children.Add(AddControlToGrid(wrapRadioButtonList, labelWidth));
                    break;

                case "COMBOBOX":
                    RadComboBox radComboBox = CustomFormHelper.GetComboBox(field, _fieldControlStyle, IsReadOnly);
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, radComboBox, field));
                    grid.Children.Add(AddControlToGrid(radComboBox, labelWidth));
                    break;

                case "NUMBERPICKERINT":
                    // Bounds come from the MinValue and MaxValue options and are open-ended when
                    // these are absent. The Default option sets the starting value.
                    var radNumInt = new RadNumericUpDown()
                    {
                        IsInteger = true,
                        IsReadOnly = readOnly,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Minimum = field.GetIntOption("MinValue") ?? double.MinValue,
                        Maximum = field.GetIntOption("MaxValue") ?? double.MaxValue,
                        Value = field.GetIntOption("Default"),
                        ShowButtons = !readOnly,
                        Style = _fieldControlStyle
                    };
                    radNumInt.SetValue(AutomationProperties.AutomationIdProperty, field.GetAutomationId() ?? "");
                    // A FieldValue that parses as an int replaces the default; '3.5' or a blank
                    // value fails to parse and leaves the Default option in place.
                    if (int.TryParse(field.FieldValue, out int intValue))
                    {
                        radNumInt.Value = intValue;
                    }
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, radNumInt, field));
                    grid.Children.Add(AddControlToGrid(radNumInt, labelWidth));
                    break;

                case "NUMBERPICKERDEC":
                    // Works like the integer picker, but the bounds and default go through
                    // GetDoubleOption and two decimal places are shown.
                    var radNumDec = new RadNumericUpDown()
                    {
                        IsInteger = false,
                        IsReadOnly = readOnly,
                        HorizontalContentAlignment = HorizontalAlignment.Left,
                        Minimum = GetDoubleOption(field, "MinValue") ?? double.MinValue,
                        Maximum = GetDoubleOption(field, "MaxValue") ?? double.MaxValue,
                        Value = GetDoubleOption(field, "Default"),
                        ShowButtons = !readOnly,
                        Style = _fieldControlStyle,
                        NumberDecimalDigits = 2
                    };
                    radNumDec.SetValue(AutomationProperties.AutomationIdProperty, field.GetAutomationId() ?? "");
                    // double.TryParse uses the current culture, so whether '1,5' or '1.5' parses
                    // depends on the locale.
                    if (double.TryParse(field.FieldValue, out double doubleValue))
                    {
                        radNumDec.Value = doubleValue;
                    }
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, radNumDec, field));
                    grid.Children.Add(AddControlToGrid(radNumDec, labelWidth));
                    break;

                case "STARRATING":
                    RadRating ratingControl = CustomFormHelper.GetStarRating(field, _fieldControlStyle, readOnly);

                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, ratingControl, field));
                    grid.Children.Add(AddControlToGrid(ratingControl, labelWidth));
                    break;

                case "DATEPICKER":
                    RadDateTimePicker DateControl = CustomFormHelper.GetDateTimePicker(field, InputMode.DatePicker, _fieldControlStyle);

                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, DateControl, field));
                    grid.Children.Add(AddControlToGrid(DateControl, labelWidth));
                    break;

                case "DATETIMEPICKER":
                    RadDateTimePicker DateTimeControl = CustomFormHelper.GetDateTimePicker(field, InputMode.DateTimePicker, _fieldControlStyle);

                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, DateTimeControl, field));
                    grid.Children.Add(AddControlToGrid(DateTimeControl, labelWidth));
                    break;

                case "TIMEPICKER":
                    RadDateTimePicker TimeControl = CustomFormHelper.GetDateTimePicker(field, InputMode.TimePicker, _fieldControlStyle);

                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, TimeControl, field));
                    grid.Children.Add(AddControlToGrid(TimeControl, labelWidth));
                    break;

                // The progress bar and the HTML block are display-only and are not registered in
                // FormControls.
                case "PROGRESSBAR":
                    //Read only
                    RadProgressBar progressBar = CustomFormHelper.GetProgressBar(field, _fieldControlStyle);
                    grid.Children.Add(AddControlToGrid(progressBar, labelWidth));
                    break;

                case "HTMLBLOCK":
                    //Read only
                    RadRichTextBox richTextBox = CustomFormHelper.GetHtmlViewBox(field, _fieldControlStyle);
                    grid.Children.Add(AddControlToGrid(richTextBox, labelWidth));
                    // The expand button toggles the HTML box's height cap through
                    // OnToggleHtmlViewerExpand_Click, which finds the box among the children of
                    // this inner grid.
                    var expandButton = new FontIconOnlyButton() { FontIcon = FontIcons.Expand };
                    Grid.SetRow(expandButton, 1);
                    Grid.SetColumn(expandButton, 1);
                    expandButton.ButtonClick += OnToggleHtmlViewerExpand_Click;
                    // labelWidth - 1 is 0, so AddControlToGrid sets row 0 and a span of 2,
                    // replacing the row 1 set above; the column stays 1.
                    grid.Children.Add(AddControlToGrid(expandButton, labelWidth - 1));
                    break;

                case "BUTTON":
                    FontAwesomeIconButton button = CustomFormHelper.GetButton(field);
                    //Handle click event
                    if (button.IsEnabled)
                    {
                        button.CommandParameter = field;
                        button.ButtonClick += OnButtonClick;
                    }
                    grid.Children.Add(AddControlToGrid(button, labelWidth));
                    break;

                case "SCHEDULETASK":
                    Grid scheduleTasktoggleControl = CustomFormHelper.GetScheduleATask(field, _fieldControlStyle, IsReadOnly);

                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, scheduleTasktoggleControl, field));
                    grid.Children.Add(AddControlToGrid(scheduleTasktoggleControl, labelWidth));
                    break;

                case "SETTINGSTABLE":
                    // The settings table is constructed directly from the field and stored as it
                    // is.
                    CustomFormSettingTable cfst = new CustomFormSettingTable(field);
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, cfst, field));
                    grid.Children.Add(AddControlToGrid(cfst, labelWidth));
                    break;

                case "HYPERLINK":
                    // GetHyperLink returns the outer Border, and that Border is what FormControls
                    // stores.
                    var hyperLink = GetHyperLink(field, _fieldContainerStyle);

                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, hyperLink, field));
                    grid.Children.Add(AddControlToGrid(hyperLink, labelWidth));
                    break;

                case "PASSWORD":
                    // The password box is filled from FieldValue, and its reveal button is always
                    // shown.
                    RadPasswordBox passwordBox = new RadPasswordBox()
                    {
                        WatermarkContent = field.Watermark,
                        IsReadOnly = readOnly,
                        Password = field.FieldValue,
                        Style = _fieldControlStyle,
                        ShowPasswordButtonVisibility = ShowPasswordButtonVisibilityMode.Always,
                    };
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, passwordBox, field));
                    grid.Children.Add(AddControlToGrid(passwordBox, labelWidth));
                    break;

                // Shows FieldValue split into lines on CR or LF with empty entries dropped, so
                // 'a\r\n\r\nb' lists 'a' and 'b'. The items are a fixed List and the box is not
                // registered in FormControls.
                case "TEXTBOXLIST":
                    List<string> listBoxLines = new List<string>();
                    if (string.IsNullOrWhiteSpace(field.FieldValue) == false)
                    {
                        listBoxLines = field.FieldValue.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    }
                    ListBox listBoxList = new ListBox();
                    listBoxList.SelectionMode = SelectionMode.Extended;
                    listBoxList.MinHeight = 60;
                    listBoxList.MaxHeight = 200;
                    listBoxList.SetValue(AutomationProperties.AutomationIdProperty, field.GetAutomationId() ?? "");
                    listBoxList.BorderThickness = new Thickness(1);
                    listBoxList.ItemsSource = listBoxLines;
                    listBoxList.Style = _fieldControlStyle;
                    Extensions.ListBoxBehaviour.SetAutoCopy(listBoxList, true);

                    var monoSpaceFontList = field.GetBoolOption("MonoSpaced");
                    var boldFontList = field.GetBoolOption("Bold");
                    if (monoSpaceFontList)
                    {
                        listBoxList.FontFamily = new FontFamily("Courier New");
                    }

                    if (boldFontList)
                    {
                        listBoxList.FontWeight = FontWeights.SemiBold;
                    }
                    grid.Children.Add(AddControlToGrid(listBoxList, labelWidth));
                    break;

                case "TEXTBOXMULTILINE":
                    var monoSpaceFont = field.GetBoolOption("MonoSpaced");
                    var boldFont = field.GetBoolOption("Bold");
                    var maxLines = field.GetIntOption("MaxLines");
                    var minLines = field.GetIntOption("MinLines");
                    // TextWrappingOff set to true means no wrapping plus a horizontal scroll bar;
                    // false or missing means wrapping with horizontal scrolling disabled.
                    var textWrap = field.GetBoolOption("TextWrappingOff");
                    var defaultValue = field.GetStringOption("Default");
                    // When the options are missing, the line counts default to a minimum of 3 and
                    // a maximum of 6.
                    RadWatermarkTextBox textBoxMulti = new RadWatermarkTextBox()
                    {
                        AcceptsReturn = true,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        IsReadOnly = readOnly,
                        MinLines = minLines ?? 3,
                        MaxLines = maxLines ?? 6,
                        WatermarkContent = field.Watermark,
                        Style = _fieldControlStyle,
                        TextAlignment = System.Windows.TextAlignment.Left,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                    };
                    textBoxMulti.SetValue(AutomationProperties.AutomationIdProperty, field.GetAutomationId() ?? "");
                    if (monoSpaceFont)
                    {
                        textBoxMulti.FontFamily = new FontFamily("Courier New");
                    }

                    if (boldFont)
                    {
                        textBoxMulti.FontWeight = FontWeights.SemiBold;
                    }

                    if (textWrap)
                    {
                        textBoxMulti.TextWrapping = TextWrapping.NoWrap;
                        textBoxMulti.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    }
                    else
                    {
                        textBoxMulti.TextWrapping = TextWrapping.Wrap;
                        textBoxMulti.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }

                    // The Default option is set first and a non-blank FieldValue overrides it; a
                    // FieldValue of only whitespace leaves the default showing.
                    textBoxMulti.Text = defaultValue;
                    if (string.IsNullOrWhiteSpace(field.FieldValue) == false)
                    {
                        textBoxMulti.Text = field.FieldValue;
                    }

                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, textBoxMulti, field));
                    grid.Children.Add(AddControlToGrid(textBoxMulti, labelWidth));
                    break;

                // Any other ControlType, including plain text, becomes a single-line watermark
                // text box.
                default:
                    var monoSpaceFontDefault = field.GetBoolOption("MonoSpaced");
                    var boldFontDefault = field.GetBoolOption("Bold");
                    var defaultValueDefault = field.GetStringOption("Default");
                    RadWatermarkTextBox textBox = new RadWatermarkTextBox()
                    {
                        WatermarkContent = field.Watermark,
                        IsReadOnly = readOnly,
                        Text = field.FieldValue,
                        Style = _fieldControlStyle
                    };
                    textBox.SetValue(AutomationProperties.AutomationIdProperty, field.GetAutomationId() ?? "");
                    if (monoSpaceFontDefault)
                    {
                        textBox.FontFamily = new FontFamily("Courier New");
                    }

                    if (boldFontDefault)
                    {
                        textBox.FontWeight = FontWeights.SemiBold;
                    }

                    // This overwrites the FieldValue set in the initializer with the Default
                    // option; FieldValue comes back only when it is not blank. For example,
                    // FieldValue ' ' with Default 'n/a' shows 'n/a'.
                    textBox.Text = defaultValueDefault;
                    if (string.IsNullOrWhiteSpace(field.FieldValue) == false)
                    {
                        textBox.Text = field.FieldValue;
                    }
                    FormControls.Add(internalId, new Tuple<string, object, CustomFieldClientConfig>(field.ControlType, textBox, field));
                    grid.Children.Add(AddControlToGrid(textBox, labelWidth));
                    break;
            }

            //Change Border Stype
            string border = field.GetStringOption("Border");
            // Each of these three options is applied only when it is non-blank and
            // ThicknessExtensions.TryParse accepts it; otherwise the value from the container
            // style stays.
            if (string.IsNullOrWhiteSpace(border) == false && ThicknessExtensions.TryParse(border_off.BorderThickness, border, out Thickness parsedBorder))
            {
                border_off.BorderThickness = parsedBorder;
            }
            //Change Margin
            string margin = field.GetStringOption("Margin");
            if (string.IsNullOrWhiteSpace(margin) == false && ThicknessExtensions.TryParse(border_off.Margin, margin, out Thickness parsedMargin))
            {
                border_off.Margin = parsedMargin;
            }
            //Change Padding
            string padding = field.GetStringOption("Padding");
            if (string.IsNullOrWhiteSpace(padding) == false && ThicknessExtensions.TryParse(border_off.Padding, padding, out Thickness parsedPadding))
            {
                border_off.Padding = parsedPadding;
            }
            return border_off;
        }
        /// <summary>
        /// Puts a control in the given row, spanning both columns of the cell grid, so it sits
        /// under the label and the tooltip icon. Callers pass labelWidth as rowIndex.
        /// </summary>
        private UIElement AddControlToGrid(UIElement ctrl, int rowIndex)
        {
            Grid.SetRow(ctrl, rowIndex);
            Grid.SetColumnSpan(ctrl, 2);
            return ctrl;
        }
        /// <summary>
        /// Parses a double option and returns null when it is missing or not a number, so callers
        /// can fall back with ??.
        /// </summary>
        private static double? GetDoubleOption(CustomFieldClientConfig field, string name)
        {
            return double.TryParse(field.GetStringOption(name), out double value) ? value : (double?)null;
        }
        /// <summary>
        /// The label goes in row 0, column 0. Its text comes from the Label option with FieldName
        /// passed alongside, and its tooltip shows LastUpdatedToolTip. It is collapsed for the
        /// layout-only types and for switches whose HeaderMode option is set.
        /// </summary>
        private TextBlock AddLabelToGrid(CustomFieldClientConfig field)
        {
            TextBlock label = new TextBlock()
            {
                Style = _fieldLabelStyle,
                Text = field.GetStringOption("Label", field.FieldName),
                ToolTip = field.LastUpdatedToolTip
            };
            switch (field.ControlType)
            {
                case "HEADER":
                case "INFO":
                case "SPACER":
                case "LINE":
                    label.Visibility = Visibility.Collapsed;
                    break;

                case "TOGGLEUIELEMENTS":
                    if (field.GetBoolOption("HeaderMode"))
                    {
                        label.Visibility = Visibility.Collapsed;
                    }
                    break;

                default:
                    break;
            }
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            return label;
        }     

        /// <summary>
        /// Info icon in column 1. It is collapsed, not left out, when the text is blank. For the
        /// layout-only types it moves to row 1, next to the content, because their label row is
        /// collapsed.
        /// </summary>
        private Image AddTooltipToGrid(string text, string ctrlType)
        {
            var tooltip = new Image
            {
                VerticalAlignment = VerticalAlignment.Center,
                Source = FontIcons.CreateImageSourceFromName("info", FontIcons.BrushColor.Info, emSize: 100),
                Width = 12,
                Height = 12
            };
            RadToolTipService.SetToolTipContentTemplate(tooltip, _toolTipContentTemplate);
            RadToolTipService.SetShowDuration(tooltip, 600000);
            RadToolTipService.SetToolTipContent(tooltip, text);
            if (string.IsNullOrWhiteSpace(text))
            {
                tooltip.Visibility = Visibility.Collapsed;
            }
            // Set the position of the tooltip
            int rowIndex = 0;
            switch (ctrlType)
            {
                case "HEADER":
                case "INFO":
                case "SPACER":
                case "LINE":
                    rowIndex = 1;
                    break;

                default:
                    break;
            }
            Grid.SetRow(tooltip, rowIndex);
            Grid.SetColumn(tooltip, 1);

            return tooltip;
        }

        /// <summary>
        /// Shows or hides field Borders in the grid according to the switch field's On and Off
        /// option lists. Entries in the On lists are visible when on and collapsed when off;
        /// entries in the Off lists get the reverse. Each Border's three Tag parts are matched
        /// case-insensitively. Then every matched field that is itself a switch is re-applied:
        /// forced off when this switch is off, otherwise set to its own checked state, so nested
        /// switches cascade.
        /// </summary>
        private void ToggleUIFromSwitch(CustomFieldClientConfig field, Grid grid, bool on)
        {
            //Find all Ids  defined in the Control and Toggle their Visibility
            List<string> onFieldIds = field.GetListOptions("OnFieldIds");
            List<string> offFieldIds = field.GetListOptions("OffFieldIds");

            //Find all Internal Ids defined in the Control and Toggle their Visibility
            List<string> onInternalIds = field.GetListOptions("OnInternalFieldIds");
            List<string> offInternalIds = field.GetListOptions("OffInternalFieldIds");

            //Find all Internal names defined in the Control and Toggle their Visibility
            List<string> onInternalNames = field.GetListOptions("OnInternalFieldNames");
            List<string> offInternalNames = field.GetListOptions("OffInternalFieldNames");

            List<int> toggledFields = new List<int>();

            // Only direct children of the section grid are examined, and these are the per-field
            // Borders from AddUIControlsToGrid; Borders nested inside a cell are not reached.
            foreach (var uiElement in grid.Children)
            {
                if (uiElement is Border border)
                {
                    // For example, a Tag of '12|abc|Notes' splits into '12', 'abc' and 'Notes'; a
                    // Border with a null Tag or a different part count is skipped.
                    List<string> tagParts = border.Tag?.ToString().Split('|').ToList();
                    if (tagParts != null && tagParts.Count == 3)
                    {
                        string tagFieldId = tagParts[0];
                        string tagInternalId = tagParts[1];
                        string tagInternalName = tagParts[2];

                        // A FieldId part that is not numeric leaves toggledFieldId at 0.
                        int.TryParse(tagFieldId, out int toggledFieldId);
                        if (onFieldIds.Contains(tagFieldId, StringComparer.OrdinalIgnoreCase))
                        {
                            border.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
                            toggledFields.Add(toggledFieldId);
                        }

                        if (onInternalIds.Contains(tagInternalId, StringComparer.OrdinalIgnoreCase))
                        {
                            border.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
                            toggledFields.Add(toggledFieldId);
                        }

                        if (onInternalNames.Contains(tagInternalName, StringComparer.OrdinalIgnoreCase))
                        {
                            border.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
                            toggledFields.Add(toggledFieldId);
                        }

                        // The Off lists are checked after the On lists, so a field named in both
                        // ends up in the Off state.
                        if (offFieldIds.Contains(tagFieldId, StringComparer.OrdinalIgnoreCase))
                        {
                            border.Visibility = on == false ? Visibility.Visible : Visibility.Collapsed;
                            toggledFields.Add(toggledFieldId);
                        }

                        if (offInternalIds.Contains(tagInternalId, StringComparer.OrdinalIgnoreCase))
                        {
                            border.Visibility = on == false ? Visibility.Visible : Visibility.Collapsed;
                            toggledFields.Add(toggledFieldId);
                        }

                        if (offInternalNames.Contains(tagInternalName, StringComparer.OrdinalIgnoreCase))
                        {
                            border.Visibility = on == false ? Visibility.Visible : Visibility.Collapsed;
                            toggledFields.Add(toggledFieldId);
                        }
                    }
                }
            }

            // toggledFields can hold the same id several times, once per matching list, and each
            // occurrence triggers another recursive pass.
            if (toggledFields.Any())
            {
                //Get toggled UI elements
                foreach (var toggledFieldId in toggledFields)
                {
                    // Looks up the matched field's registration by FieldId; when several entries
                    // share an id, such as several fields with FieldId 0, the first one wins.
                    var toggledFieldItem = FormControls.Values.FirstOrDefault(x => x.Item3.FieldId == toggledFieldId);
                    if (toggledFieldItem != null)
                    {
                        //We found some toggled UI to toggle
                        if (toggledFieldItem.Item3.ControlType.Equals("TOGGLEUIELEMENTS"))
                        {
                            //toggle everything off if we're off
                            if (on == false)
                            {
                                // Off cascades down: a nested switch then hides everything it
                                // controls, whatever its own state.
                                ToggleUIFromSwitch(toggledFieldItem.Item3, grid, false);
                            }
                            else //toggle Checked value
                            {
                                // On: the nested switch re-applies its own stored checked state.
                                ToggleUIFromSwitch(toggledFieldItem.Item3, grid, toggledFieldItem.Item3.GetCheckedValue());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cell content for HYPERLINK. The link button and a hidden TextBox share column 0, and an
        /// edit button in column 1 is added only when the field is not read-only. The returned
        /// Border's DataContext passes the field down to the inner grid by inheritance, and
        /// EditHyperLink_Click reads it from there.
        /// </summary>
        private Border GetHyperLink(CustomFieldClientConfig field, Style style)
        {
            //LINK and Buttons to edit Control
            Grid grid = new Grid()
            {
                ShowGridLines = false   // set this to true or false for testing
            };

            //Grid columns HyperLink, EditButton
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });

            //Grid row
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            var hyperlinkBtn = new RadHyperlinkButton();
            CustomFormHelper.ConfigHyperLinkButton(hyperlinkBtn, field);
            Grid.SetRow(hyperlinkBtn, 0);
            Grid.SetColumn(hyperlinkBtn, 0);
            grid.Children.Add(hyperlinkBtn);

            TextBox textBox = new TextBox()
            {
                Text = field.FieldValue,
                Style = _fieldControlStyle,
                Visibility = Visibility.Collapsed,
                MinWidth = 150,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            Grid.SetRow(textBox, 0);
            Grid.SetColumn(textBox, 0);
            grid.Children.Add(textBox);

            if (!field.IsReadOnly)
            {
                var btnEdit = new FontIconOnlyButton()
                {
                    FontIcon = FontIcons.Edit,
                    IsWarningButton = true,
                    Margin = new Thickness(10, 0, 0, 0),
                    VerticalContentAlignment = VerticalAlignment.Center

                };
                btnEdit.ButtonClick += EditHyperLink_Click;
                ToolTipService.SetToolTip(btnEdit, "Edit Link. Prefix with http:// or https:// for web links and file:// for files or shares");
                Grid.SetRow(btnEdit, 0);
                Grid.SetColumn(btnEdit, 1);
                grid.Children.Add(btnEdit);
            }

            Border border_Off = new Border()
            {
                Style = style,
                Child = grid,
                DataContext = field
            };
                     
            return border_Off;
        }

        /// <summary>
        /// Switches between the link and the text box in the grid that holds the button. On every
        /// click, whether entering or leaving edit mode, the text box content is written to the
        /// field's FieldValue and the link is reconfigured from it. Returns without changes when
        /// the grid, link or text box cannot be found.
        /// </summary>
        private void EditHyperLink_Click(object sender, EventArgs e)
        {
            var clickbutton = (FontIconOnlyButton)sender;
            Grid grid = clickbutton.GetVisualParent<Grid>();
            if (grid is null)
			{
                return;
			}

            RadHyperlinkButton hyperlinkButton = null;
            TextBox textBox = null;

            foreach (UIElement control in grid.Children)
            {
                // Compares exact types, so subclasses of these controls are not picked up.
                if (control.GetType() == typeof(RadHyperlinkButton))
                {
                    hyperlinkButton = (RadHyperlinkButton)control;
                }
                else if (control.GetType() == typeof(TextBox))
                {
                    textBox = (TextBox)control;
                }
            }

            if (hyperlinkButton is null)
            {
                return;
			}
            
            if (textBox is null)
            {
                return;
			}

            hyperlinkButton.Visibility = hyperlinkButton.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            textBox.Visibility = textBox.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

            // The DataContext is inherited from the Border built in GetHyperLink and must be a
            // CustomFieldClientConfig, or the cast throws.
            var task = (CustomFieldClientConfig)grid.DataContext;
            //Update the value
            task.FieldValue = textBox.Text;
            CustomFormHelper.ConfigHyperLinkButton(hyperlinkButton, task);
        }

        /// <summary>
        /// Toggles the height cap of the RichTextBox that shares the button's grid: an infinite
        /// MaxHeight becomes 200, and any other value becomes infinite.
        /// </summary>
        private void OnToggleHtmlViewerExpand_Click(object? sender, EventArgs e)
        {
            var clickbutton = (FontIconOnlyButton)sender;
            Grid grid = clickbutton.GetVisualParent<Grid>();
            if (grid is null)
            {
                return;
            }

            RadRichTextBox radRichTextBox = null;
            foreach (UIElement control in grid.Children)
            {
                if (control.GetType() == typeof(RadRichTextBox))
                {
                    radRichTextBox = (RadRichTextBox)control;
                }
            }

            if (radRichTextBox is null)
            {
                return;
            }

            if (double.IsPositiveInfinity(radRichTextBox.MaxHeight))
            {
                radRichTextBox.MaxHeight = 200;
            }
            else
            {
                radRichTextBox.MaxHeight = double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked. It reads the field from the switch's Tag and the
        /// section grid from the CommandParameter set in GetFieldControl, and changes nothing when
        /// either is missing. A null IsChecked counts as off.
        /// </summary>
        private void ToggleUISwitchChanged(object? sender, RoutedEventArgs e)
        {
            if (sender is RadToggleSwitchButton switchButton)
            {
                //Get field
                var field = switchButton.Tag as CustomFieldClientConfig;
                if (field is not null)
                {
                    //Get grid
                    if (switchButton.CommandParameter is Grid grid)
                    {
                        ToggleUIFromSwitch(field, grid, switchButton.IsChecked.GetValueOrDefault());
                    }
                }
            }
        }

        /// <summary>
        /// Raised when an enabled BUTTON field is clicked, carrying that field's config.
        /// </summary>
        public event EventHandler<ButtonClickEventArgs>? OnButtonClickEvent;

        /// <summary>
        /// Both casts assume the sender is a FontAwesomeIconButton whose CommandParameter was set
        /// to its field in GetFieldControl.
        /// </summary>
        private void OnButtonClick(object? sender, EventArgs e)
        {
            var taskButton = (FontAwesomeIconButton)sender;
            var taskParameter = (CustomFieldClientConfig)taskButton.CommandParameter;

            OnButtonClickEvent?.Invoke(this, new ButtonClickEventArgs(taskParameter));
        }
    }
}
