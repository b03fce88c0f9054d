/*
 * Builds the WPF controls for a details form, one cell per DetailsFieldSetting. The constructor
 * looks up shared styles, templates and a converter once from the host user control. GetControl
 * then turns one setting into a bordered cell holding a label, an info icon and an editor chosen
 * by the lower-cased control type. Each editor is bound by path into InstanceDetails on the
 * inherited data context, or into the application's Locator resource for list contents. The
 * combo-box fields share one SelectionChanged handler, which finds the paired read-only text box
 * under _layoutGrid by name and copies the chosen item's display text into it. The process combo
 * is registered by name in _layoutGrid's name scope so that subprocess combos can bind to its
 * selected item by element name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls;
using RalreLia.Wpf.Assets;
using RalreLia.Wpf;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.CustomForms;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Settings.ModuleParts;

namespace RalreLia.Wpf.Assets.Helper;

/// <summary>
/// Contains all subroutines to format most common Xaml forms.
/// </summary>
public class FormBuilderHelper
{
    /// <summary>
    /// Set once in the constructor. When true, list fields and most user-list fields become
    /// read-only text boxes instead of combo boxes; only the AssignedTo, DelegateTo1 and
    /// DelegateTo2 user lists keep a combo.
    /// </summary>
    private bool _isCrossProjChild;

    #region Variables

    /// <summary>
    /// Host control used for every resource lookup. FindResource walks up from it through the
    /// element tree and the application resources, so every key named in this class must be
    /// reachable from here.
    /// </summary>
    private readonly UserControl _userControl;
    /// <summary>
    /// Converter stored under the FaNameToIcon key. Fonticon fields pass it the NameToCode
    /// parameter to turn the bound property into the text of the icon glyph.
    /// </summary>
    private readonly IValueConverter _fontIconNameToIconConverter;
    private readonly Style _fontIconStyle;
    private readonly Style _fieldContainerStyle;
    private readonly Style _fieldLabelStyle;
    private readonly Style _fieldHeaderStyle;
    private readonly Style _fieldControlStyle;
    private readonly Style _fieldCheckBoxStyle;
    /// <summary>
    /// Used by GetNewLine. It is declared nullable because the as-cast leaves it null when the
    /// resource is not a Style.
    /// </summary>
    private readonly Style? _fieldHorizontalRuleStyle;
    /// <summary>
    /// Template for the info icon's Telerik tooltip. It is null when the TooltipTemplate resource
    /// is not a DataTemplate.
    /// </summary>
    private readonly DataTemplate? _toolTipContentTemplate;
    /// <summary>
    /// The process combo is registered in this grid's name scope, and the selection handler
    /// searches this grid for the paired text box by name.
    /// </summary>
    private readonly Grid _layoutGrid;
    /// <summary>
    /// Index into Main.ProjectConfig.Core in every Locator binding path. For example, 3 gives
    /// Main.ProjectConfig.Core[3].VisibleProcessList.
    /// </summary>
    private readonly int _moduleId;

    #endregion

    /// <summary>
    /// Stores the collaborators and resolves the nine shared resource keys once, so repeated
    /// GetControl calls reuse them. FindResource throws when a key cannot be found at all, so
    /// construction fails unless uc can reach every key. A key that resolves to the wrong type only
    /// becomes null through the as-cast.
    /// </summary>
    public FormBuilderHelper(UserControl uc, Grid layoutGrid, int moduleId, bool isCrossProjChild)
    {
        _userControl = uc;
        _layoutGrid = layoutGrid;
        _moduleId = moduleId;
        _isCrossProjChild = isCrossProjChild;

        _fontIconNameToIconConverter = _userControl.FindResource("FaNameToIcon") as IValueConverter;
        _fontIconStyle = _userControl.FindResource("FontIconStyle") as Style;
        _fieldContainerStyle = _userControl.FindResource("FieldContainerStyle") as Style;
        _fieldLabelStyle = _userControl.FindResource("FieldLabelStyle") as Style;
        _fieldHeaderStyle = _userControl.FindResource("FieldHeaderStyle") as Style;
        _fieldControlStyle = _userControl.FindResource("FieldControlStyle") as Style;
        _fieldCheckBoxStyle = _userControl.FindResource("FieldDetailCheckBoxStyle") as Style;
        _fieldHorizontalRuleStyle = _userControl.FindResource("FieldHorizontalRuleStyle") as Style;
        _toolTipContentTemplate = _userControl.FindResource("TooltipTemplate") as DataTemplate;
    }

    /// <summary>
    /// Builds the whole cell for one field and returns it without a parent. The caller must add it
    /// to a Grid for the row, column and span set below to take effect. Every binding here without
    /// a Source resolves against the data context the cell inherits there, and that context must
    /// expose InstanceDetails.
    /// </summary>
    public Border GetControl(DetailsFieldSetting cfg, int colPos, int rowPos)
    {
        /************************************************
         * Border       --> Container
         *      Grid    --> Detail Layout
         *          .   --> Label
         *          .   --> Tooltip
         *          .   --> Control
         ***********************************************/

        //Create Border / Container for each custom field
        Border fieldContainerBorder = new()
        {
            BorderBrush = new SolidColorBrush(Colors.LightGray),
            Style = _fieldContainerStyle
        };

        //set the attached properties  ( Col / Row / Width)
        fieldContainerBorder.SetValue(Grid.ColumnSpanProperty, cfg.Width);
        // Example: cfg.Width 2 with colPos 1 and rowPos 4 makes the cell cover columns 1 and 2 of
        // row 4 in the parent grid.
        fieldContainerBorder.SetValue(Grid.ColumnProperty, colPos);
        fieldContainerBorder.SetValue(Grid.RowProperty, rowPos);

        //the Grid that contains the fields label and control
        Grid fieldLayoutGrid = new Grid();
        // Two columns and two rows. The label takes the default cell, row 0 column 0, and the info
        // icon takes row 0 of the auto-width column 1. Each editor goes in row 1 spanning both
        // columns, and the star row gives it the remaining height.
        fieldLayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        fieldLayoutGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        fieldLayoutGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
        fieldLayoutGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        // The label shows DisplayName for every type except spacer and line, which blank it.
        // Header and customfieldspanel only swap its style.
        TextBlock fieldLabel = new TextBlock
        {
            Style = _fieldLabelStyle,
            Text = cfg.DisplayName
        };

        //set binding for label hover - get the tooltip
        BindingOperations.SetBinding(fieldLabel, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

        //set the automation id
        fieldLabel.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_Label");

        // No row or column is set, so the label lands in row 0, column 0.
        fieldLayoutGrid.Children.Add(fieldLabel);

        //Create the tooltip info icon and text
        Image fieldTooltipInfo = new Image
        {
            VerticalAlignment = VerticalAlignment.Center,
            Source = FontIcons.CreateImageSourceFromName("info", FontIcons.BrushColor.Info, 100),
            Width = 12,
            Height = 12
        };

        // The icon shows cfg.Tooltip through the Telerik tooltip service with the shared template.
        // The label's own ToolTip is bound separately to HistoryToolTips, so the two tooltips are
        // independent.
        RadToolTipService.SetToolTipContentTemplate(fieldTooltipInfo, _toolTipContentTemplate);
        RadToolTipService.SetShowDuration(fieldTooltipInfo, 600000);
        RadToolTipService.SetToolTipContent(fieldTooltipInfo, cfg.Tooltip);

        // The icon sits in the auto column beside the label, so a wide label never pushes it out
        // of the cell.
        fieldTooltipInfo.SetValue(Grid.RowProperty, 0);
        fieldTooltipInfo.SetValue(Grid.ColumnProperty, 1);

        fieldLayoutGrid.Children.Add(fieldTooltipInfo);

        // The icon is always added, but it is collapsed when Tooltip is null or empty, so it takes
        // no width in the auto column.
        if(string.IsNullOrEmpty(cfg.Tooltip))
        {
            fieldTooltipInfo.Visibility = Visibility.Collapsed;
        }

        // Either flag makes the editor read-only. The combo-based cases below test only
        // cfg.IsReadOnly for IsEnabled, so MsIsReadOnly alone leaves those combos enabled.
        bool isReadOnly = (cfg.MsIsReadOnly || cfg.IsReadOnly);
        // Matching ignores case because the type is lower-cased here, so DateTime and DATETIME
        // both reach the datetime case. MsControlType must not be null, since ToLower is called on
        // it directly.
        string controlType = cfg.MsControlType.ToLower();

        // A read-only date-time field is shown as a plain text line.
        if (controlType == "datetime" && isReadOnly)
        {
            // No case is labelled textline, so the field falls to the default text box. There
            // FormatString is applied as a StringFormat, and the binding is one-way when
            // MsIsReadOnly is set.
            controlType = "textline";
        }

        // Each case adds at most one child to row 1 of fieldLayoutGrid. Any type matching no case
        // gets the watermark text box from the default branch.
        switch (controlType)
        {
            // Only the label style changes and no editor is added, so the cell shows the header
            // text and, if a tooltip exists, the info icon.
            case "header":
                fieldLabel.Style = _fieldHeaderStyle;
                break;

            case "spacer":
                // Blanking the text keeps an empty cell that still takes its grid position and
                // span.
                fieldLabel.Text = "";
                break;

            // The label is blanked and GetNewLine(1, 2) places a horizontal rule in row 1 across
            // both columns of this cell.
            case "line":
                fieldLabel.Text = "";
                Border fieldNewLine = GetNewLine(1, 2);
                fieldLayoutGrid.Children.Add(fieldNewLine);
                break;

            case "customfieldspanel":
                // The binding path is InstanceDetails itself, not one of its properties, so the
                // panel receives the whole item one-way.
                var panelContentBinding = new Binding()
                {
                    Path = new PropertyPath("InstanceDetails", []),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                var cfp = new DetailViewCustomFieldsPanel();
                // The item arrives through the panel's ModuleItemDetails dependency property. The
                // panel then fills row 1 across both columns under the header-styled label.
                BindingOperations.SetBinding(cfp, DetailViewCustomFieldsPanel.ModuleItemDetailsProperty, panelContentBinding);

                fieldLabel.Style = _fieldHeaderStyle;
                cfp.SetValue(Grid.RowProperty, 1);
                cfp.SetValue(Grid.ColumnSpanProperty, 2);

                fieldLayoutGrid.Children.Add(cfp);
                break;

            case "process":
                // Shows ProcessName and stores ProcessId. Tag keeps cfg so
                // ListCombo_SelectionChanged can find the paired text box. The fixed Name is what
                // subprocess combos bind to, so registering a second process field in the same
                // name scope makes RegisterName throw an ArgumentException.
                RadComboBox processListCombo = new RadComboBox
                {
                    Name = "ProcessCombo",
                    DisplayMemberPath = "ProcessName",
                    SelectedValuePath = "ProcessId",
                    Tag = cfg //store for event access
                };

                // The shared handler keeps the read-only text box beside the combo in step with
                // the chosen process.
                processListCombo.SelectionChanged += ListCombo_SelectionChanged;

                // Items come from the Locator application resource, not the data context, so the
                // list is per module. With _moduleId 3 the path is
                // Main.ProjectConfig.Core[3].VisibleProcessList.
                Binding processListIsEnabled = new Binding
                {
                    Source = Application.Current.Resources["Locator"],
                    Path = new PropertyPath($"Main.ProjectConfig.Core[{_moduleId}].VisibleProcessList"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(processListCombo, ItemsControl.ItemsSourceProperty, processListIsEnabled);

                // The selection is stored under the field name plus Id. For an MsInternalName of
                // Process the path is InstanceDetails.ProcessId, while the paired text box shows
                // InstanceDetails.Process.
                Binding bindProcessItem = new Binding
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}Id"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(processListCombo, Selector.SelectedValueProperty, bindProcessItem);
                BindingOperations.SetBinding(processListCombo, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                //RegisterName - only works because this method is called in the constructor for detailsview in section UserControl_ProjectConfigAppliedComplete 
                _layoutGrid.RegisterName(processListCombo.Name, processListCombo); //Can't use FindName() as it's not applied yet - layoutGrid is in the same scope as processListCombo in this constructor. 

                // Only cfg.IsReadOnly disables the combo. The text box next to it is read-only in
                // every case.
                processListCombo.SetValue(UIElement.IsEnabledProperty, !cfg.IsReadOnly);
                // The process and subprocess combos use fixed automation ids, so each has one id
                // whatever its field name. Other fields embed MsInternalName in theirs.
                processListCombo.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "Details_Process_ComboBox");
                processListCombo.SetValue(Grid.ColumnProperty, 1);
                processListCombo.Style = _fieldControlStyle;
                // Column 1 of the display grid is auto-sized, so a width of 30 leaves the combo as
                // a narrow drop-down beside the text box in the star column 0.
                processListCombo.Width = 30;

                // The display grid already holds the read-only text box named
                // List_{MsInternalName} in column 0. The combo goes into column 1, and the whole
                // grid fills row 1 of the cell.
                Grid processDisplayGrid = GetListDisplayGrid(cfg);

                processDisplayGrid.Children.Add(processListCombo);

                fieldLayoutGrid.Children.Add(processDisplayGrid);
                break;

            case "subprocess":
                // Uses the same layout, Tag and handler as the process combo. It is unnamed, and
                // its items come from the process combo rather than from the Locator.
                RadComboBox subProcessListCombo = new RadComboBox
                {
                    DisplayMemberPath = "SubProcessName",
                    SelectedValuePath = "SubProcessId",
                    Tag = cfg //store for event access
                };

                subProcessListCombo.SelectionChanged += ListCombo_SelectionChanged;

                // ElementName resolves ProcessCombo through the name scope it was registered in,
                // so this list follows the selected process's SubProcesses. With no process
                // selected the path cannot resolve and the combo shows no items.
                Binding subProcessListBinding = new Binding
                {
                    ElementName = "ProcessCombo",
                    Path = new PropertyPath("SelectedItem.SubProcesses"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(subProcessListCombo, ItemsControl.ItemsSourceProperty, subProcessListBinding);

                Binding subProcessIdBinding = new Binding
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}Id"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                // Stores SubProcessId under InstanceDetails.{MsInternalName}Id, mirroring the
                // process combo.
                BindingOperations.SetBinding(subProcessListCombo, Selector.SelectedValueProperty, subProcessIdBinding);
                BindingOperations.SetBinding(subProcessListCombo, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                subProcessListCombo.SetValue(UIElement.IsEnabledProperty, !cfg.IsReadOnly);
                subProcessListCombo.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, "Details_SubProcess_ComboBox");
                subProcessListCombo.SetValue(Grid.ColumnProperty, 1);
                subProcessListCombo.Style = _fieldControlStyle;
                subProcessListCombo.Width = 30;

                Grid subProcessDisplayGrid = GetListDisplayGrid(cfg);

                subProcessDisplayGrid.Children.Add(subProcessListCombo);

                fieldLayoutGrid.Children.Add(subProcessDisplayGrid);
                break;

            case "datetime":
                // Strips the composite-format wrapper from FormatString. "{0:dd/MM/yyyy HH:mm}"
                // becomes "dd/MM/yyyy HH:mm". A null FormatString becomes an empty string, which
                // leaves the culture's default patterns untouched below.
                string mappedDbFormat = ((cfg.FormatString ?? "").Replace("{0:", "")).Replace("}", "");

                // A CultureInfo built from a name is writable, and a new one is made for each
                // field. The pattern changes below therefore stay on this picker's culture object
                // and do not alter CultureInfo.CurrentCulture or other fields.
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name);

                // Date Time Picker use with hh and HH and h for 12 and 24 hours formats
                if (mappedDbFormat.ToLower().Contains("h"))
                {
                    // An h or H anywhere in the stripped pattern selects the picker that edits a
                    // time as well as a date.
                    RadDateTimePicker fieldDatePicker = new()
                    {
                        IsReadOnly = isReadOnly,
                        Culture = cultureInfo
                    };

                    Binding b1 = new()
                    {
                        Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

                    // The picker's selected value binds two-way to the field's property and writes
                    // back on every change.
                    BindingOperations.SetBinding(fieldDatePicker, RadDateTimePicker.SelectedValueProperty, b1);
                    BindingOperations.SetBinding(fieldDatePicker, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                    try
                    {
                        if (!string.IsNullOrWhiteSpace(mappedDbFormat) && mappedDbFormat.ToLower().Contains("h"))
                        {
                            // Splits the pattern at its first h or H, ignoring case. In
                            // "dd/MM/yyyy HH:mm" that index is 11, which gives the date part
                            // "dd/MM/yyyy " and the time part "HH:mm". Both parts pass through
                            // TrimSafe before becoming the short date and short time patterns.
                            int location = mappedDbFormat.IndexOf("h", StringComparison.OrdinalIgnoreCase);

                            string dateFormat = mappedDbFormat.Substring(0, location).TrimSafe();
                            string timeFormat = mappedDbFormat.Substring(location).TrimSafe();

                            fieldDatePicker.Culture.DateTimeFormat.ShortDatePattern = dateFormat;
                            fieldDatePicker.Culture.DateTimeFormat.ShortTimePattern = timeFormat;
                        }
                    }
                    catch
                    {
                        // If an exception is thrown while splitting or assigning, the patterns are
                        // reassigned from cultureInfo.
                        fieldDatePicker.Culture.DateTimeFormat.ShortDatePattern = cultureInfo.DateTimeFormat.ShortDatePattern;
                        fieldDatePicker.Culture.DateTimeFormat.ShortTimePattern = cultureInfo.DateTimeFormat.ShortTimePattern;
                    }

                    fieldDatePicker.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_DatePicker");
                    // Row 1 spanning both columns puts the picker under the label and the info
                    // icon.
                    fieldDatePicker.SetValue(Grid.RowProperty, 1);
                    fieldDatePicker.SetValue(Grid.ColumnSpanProperty, 2);
                    fieldDatePicker.Style = _fieldControlStyle;

                    fieldLayoutGrid.Children.Add(fieldDatePicker);
                    break;
                }

                // With no h the date-only picker is used, and the whole stripped pattern, such as
                // "dd.MM.yyyy", becomes its short date pattern. An empty pattern keeps the
                // culture's own.
                RadDatePicker dp = new()
                {
                    IsReadOnly = isReadOnly,
                    Culture = cultureInfo
                };


                Binding b2 = new()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(dp, RadDateTimePicker.SelectedValueProperty, b2);
                BindingOperations.SetBinding(dp, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                try
                {
                    if (!string.IsNullOrWhiteSpace(mappedDbFormat))
                    {
                        dp.Culture.DateTimeFormat.ShortDatePattern = mappedDbFormat;
                    }
                }
                catch
                {
                    dp.Culture.DateTimeFormat.ShortDatePattern = cultureInfo.DateTimeFormat.ShortDatePattern;
                    dp.Culture.DateTimeFormat.ShortDatePattern = cultureInfo.DateTimeFormat.ShortTimePattern;
                }
                
                dp.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_DatePicker");
                dp.SetValue(Grid.RowProperty, 1);
                dp.SetValue(Grid.ColumnSpanProperty, 2);
                dp.Style = _fieldControlStyle;

                fieldLayoutGrid.Children.Add(dp);
                break;

            // Outside a cross-project child the field gets an editable combo plus a read-only text
            // box. Inside one it gets only a read-only text box bound one-way to the display
            // value.
            case "list":
                if(!_isCrossProjChild)
                {
                    // Shows ItemValue and stores MenuItemId. The clear button's text falls back to
                    // an empty string when the Clear resource is null.
                    RadComboBox listCombo = new RadComboBox
                    {
                        DisplayMemberPath = "ItemValue",
                        SelectedValuePath = "MenuItemId",
                        ClearSelectionButtonVisibility = Visibility.Visible,
                        ClearSelectionButtonContent = RalreLia.Wpf.Properties.Resources.Clear ?? "",
                        Tag = cfg //store for event access
                    };

                    listCombo.SelectionChanged += ListCombo_SelectionChanged;

                    // The item list is looked up by field name inside the module's
                    // VisibleDropdownMenus. With _moduleId 3 and MsInternalName Priority the path
                    // is Main.ProjectConfig.Core[3].VisibleDropdownMenus[Priority].
                    Binding listIsEnabled = new Binding
                    {
                        Source = Application.Current.Resources["Locator"],
                        Path = new PropertyPath($"Main.ProjectConfig.Core[{_moduleId}].VisibleDropdownMenus[{cfg.MsInternalName}]"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

                    BindingOperations.SetBinding(listCombo, ItemsControl.ItemsSourceProperty, listIsEnabled);

                    Binding b4 = new()
                    {
                        Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}Id"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

                    // The selected MenuItemId goes to InstanceDetails.{MsInternalName}Id. When the
                    // clear button empties a single selection, the handler blanks the text box.
                    BindingOperations.SetBinding(listCombo, Selector.SelectedValueProperty, b4);
                    BindingOperations.SetBinding(listCombo, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                    listCombo.SetValue(UIElement.IsEnabledProperty, !cfg.IsReadOnly);
                    listCombo.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_ComboBox");
                    listCombo.SetValue(Grid.ColumnProperty, 1);
                    listCombo.Style = _fieldControlStyle;
                    listCombo.Width = 30;

                    Grid listDisplayGrid = GetListDisplayGrid(cfg);

                    listDisplayGrid.Children.Add(listCombo);

                    fieldLayoutGrid.Children.Add(listDisplayGrid);
                    break;
                }
                else
                {
                    //readonly
                    var fieldControl2 = new RadWatermarkTextBox
                    {
                        IsReadOnly = true,
                        WatermarkContent = cfg.Watermark
                    };

                    // This box only displays the stored value. It has a one-way binding,
                    // IsReadOnly set, and neither Tag nor SelectionChanged hook, so the shared
                    // handler never touches it.
                    Binding b40 = new Binding()
                    {
                        Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                        Mode = BindingMode.OneWay
                    };

                    BindingOperations.SetBinding(fieldControl2, TextBox.TextProperty, b40);
                    BindingOperations.SetBinding(fieldControl2, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                    fieldControl2.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_TextBox");
                    fieldControl2.SetValue(Grid.RowProperty, 1);
                    fieldControl2.SetValue(Grid.ColumnSpanProperty, 2);
                    fieldControl2.Style = _fieldControlStyle;

                    fieldLayoutGrid.Children.Add(fieldControl2);
                    break;
                }

            case "userlist":
                // In a cross-project child only the AssignedTo, DelegateTo1 and DelegateTo2 fields
                // keep a combo, and any other user list there falls to the read-only text box.
                // Outside such a child every user list gets the combo.
                if(!_isCrossProjChild || cfg.MsInternalName == "AssignedTo" || cfg.MsInternalName == "DelegateTo1" || cfg.MsInternalName == "DelegateTo2")
                {
                    // Items are read as key/value pairs: Value is the displayed text and Key the
                    // stored value, which matches the KeyValuePair<string, string> branch of the
                    // handler.
                    RadComboBox userListCombo = new RadComboBox
                    {
                        DisplayMemberPath = "Value",
                        SelectedValuePath = "Key",
                        ClearSelectionButtonVisibility = Visibility.Visible,
                        ClearSelectionButtonContent = RalreLia.Wpf.Properties.Resources.Clear ?? "",
                        Tag = cfg //store for event access
                    };

                    userListCombo.SelectionChanged += ListCombo_SelectionChanged;

                    // The per-field user list comes from SetTeamMemberDictionary in the module's
                    // config, reached through the Locator resource like the other lists.
                    Binding userListIsEnabled = new Binding
                    {
                        Source = Application.Current.Resources["Locator"],
                        Path = new PropertyPath($"Main.ProjectConfig.Core[{_moduleId}].SetTeamMemberDictionary[{cfg.MsInternalName}]"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

                    BindingOperations.SetBinding(userListCombo, ItemsControl.ItemsSourceProperty, userListIsEnabled);

                    // Unlike list fields there is no Id suffix. The selected Key is written to
                    // InstanceDetails.{MsInternalName}, the same property the paired text box
                    // displays, while the handler writes the pair's Value into that box.
                    Binding b4 = new()
                    {
                        Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };

                    BindingOperations.SetBinding(userListCombo, Selector.SelectedValueProperty, b4);
                    BindingOperations.SetBinding(userListCombo, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                    userListCombo.SetValue(UIElement.IsEnabledProperty, !cfg.IsReadOnly);
                    userListCombo.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_ComboBox");
                    userListCombo.SetValue(Grid.ColumnProperty, 1);
                    userListCombo.Style = _fieldControlStyle;
                    userListCombo.Width = 30;

                    Grid userDisplayGrid = GetListDisplayGrid(cfg);

                    userDisplayGrid.Children.Add(userListCombo);

                    fieldLayoutGrid.Children.Add(userDisplayGrid);
                    break;
                }
                else
                {
                    //readonly
                    var fieldControl2 = new RadWatermarkTextBox
                    {
                        IsReadOnly = true,
                        WatermarkContent = cfg.Watermark
                    };

                    // Same read-only fallback as for lists: one-way display of the stored value
                    // with no handler attached.
                    Binding b40 = new Binding()
                    {
                        Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                        Mode = BindingMode.OneWay
                    };

                    BindingOperations.SetBinding(fieldControl2, TextBox.TextProperty, b40);
                    BindingOperations.SetBinding(fieldControl2, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                    fieldControl2.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_TextBox");
                    fieldControl2.SetValue(Grid.RowProperty, 1);
                    fieldControl2.SetValue(Grid.ColumnSpanProperty, 2);
                    fieldControl2.Style = _fieldControlStyle;

                    fieldLayoutGrid.Children.Add(fieldControl2);
                    break;
                }

            case "decimal":
                // Two decimal places, with limits taken from the decimal type converted to double,
                // roughly plus or minus 7.9e28. DetailsViewNumberConverter sits between the
                // control's value and the bound property in both directions.
                var fieldControlDecimal = new RadNumericUpDown
                {
                    IsReadOnly = isReadOnly,
                    IsInteger = false,
                    NumberDecimalDigits = 2,
                    Maximum = (double)Decimal.MaxValue,
                    Minimum = (double)Decimal.MinValue,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };

                Binding bind1 = new()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new ValueConverters.DetailsViewNumberConverter()
                };

                BindingOperations.SetBinding(fieldControlDecimal, RadNumericUpDown.ValueProperty, bind1);

                BindingOperations.SetBinding(fieldControlDecimal, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                fieldControlDecimal.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_NumericUpDown");
                fieldControlDecimal.SetValue(Grid.RowProperty, 1);
                fieldControlDecimal.SetValue(Grid.ColumnSpanProperty, 2);
                // Hiding the spin buttons when read-only means the value cannot be stepped either.
                fieldControlDecimal.ShowButtons = !isReadOnly;
                fieldControlDecimal.Style = _fieldControlStyle;

                fieldLayoutGrid.Children.Add(fieldControlDecimal);
                break;

            case "long":
                // Integer-only. The Int64 limits are converted to double for the control, so the
                // bounds are the nearest double values rather than the exact Int64 ones.
                var fieldControlLong = new RadNumericUpDown
                {
                    IsReadOnly = isReadOnly,
                    IsInteger = true,
                    Maximum = Int64.MaxValue,
                    Minimum = Int64.MinValue,
                    NumberDecimalDigits = 0,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };

                Binding bind2 = new Binding()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new ValueConverters.DetailsViewNumberConverter()
                };

                BindingOperations.SetBinding(fieldControlLong, RadNumericUpDown.ValueProperty, bind2);
                BindingOperations.SetBinding(fieldControlLong, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                fieldControlLong.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_NumericUpDown");
                fieldControlLong.SetValue(Grid.RowProperty, 1);
                fieldControlLong.SetValue(Grid.ColumnSpanProperty, 2);
                fieldControlLong.ShowButtons = !isReadOnly;
                fieldControlLong.Style = _fieldControlStyle;

                fieldLayoutGrid.Children.Add(fieldControlLong);
                break;

            case "int":
                var fieldControlInt = new RadNumericUpDown
                {
                    IsReadOnly = isReadOnly,
                    IsInteger = true,
                    Maximum = Int32.MaxValue,
                    Minimum = Int32.MinValue,
                    NumberDecimalDigits = 0,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };

                // A new NumberFormatInfo is culture-independent, and its group separator is
                // blanked here. So 1234567 is shown as 1234567 rather than with thousands
                // separators.
                fieldControlInt.NumberFormatInfo = new System.Globalization.NumberFormatInfo()
                {
                    NumberGroupSeparator = ""
                };

                Binding bindInt = new Binding()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new ValueConverters.DetailsViewNumberConverter()
                };

                BindingOperations.SetBinding(fieldControlInt, RadNumericUpDown.ValueProperty, bindInt);
                BindingOperations.SetBinding(fieldControlInt, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                fieldControlInt.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_NumericUpDown");
                fieldControlInt.SetValue(Grid.RowProperty, 1);
                fieldControlInt.SetValue(Grid.ColumnSpanProperty, 2);
                fieldControlInt.ShowButtons = !isReadOnly;
                fieldControlInt.Style = _fieldControlStyle;

                fieldLayoutGrid.Children.Add(fieldControlInt);
                break;

            case "utcoffset":
                // An offset in hours from -12 to 14 with two decimals, so fractional offsets such
                // as 5.5 or 5.75 can be entered.
                var fieldControlUtcOffset = new RadNumericUpDown
                {
                    IsReadOnly = isReadOnly,
                    IsInteger = false,
                    NumberDecimalDigits = 2,
                    Maximum = 14,
                    Minimum = -12,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };

                Binding bind1Utc = new()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = new ValueConverters.DetailsViewNumberConverter()
                };

                BindingOperations.SetBinding(fieldControlUtcOffset, RadNumericUpDown.ValueProperty, bind1Utc);
                BindingOperations.SetBinding(fieldControlUtcOffset, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));
                // The enabled state follows InstanceDetails.UseUtcTimeOffset, so the offset cannot
                // be edited while that flag is false. IsReadOnly still applies on top of this.
                BindingOperations.SetBinding(fieldControlUtcOffset, UIElement.IsEnabledProperty, new Binding($"InstanceDetails.UseUtcTimeOffset"));

                fieldControlUtcOffset.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_NumericUpDown");
                fieldControlUtcOffset.SetValue(Grid.RowProperty, 1);
                fieldControlUtcOffset.SetValue(Grid.ColumnSpanProperty, 2);
                fieldControlUtcOffset.ShowButtons = !isReadOnly;
                fieldControlUtcOffset.Style = _fieldControlStyle;

                fieldLayoutGrid.Children.Add(fieldControlUtcOffset);
                break;

            case "bool":
                // A CheckBox has no IsReadOnly, so a read-only field is disabled instead.
                // IsChecked binds two-way to the property.
                var fieldControlBool = new CheckBox
                {
                    IsEnabled = !isReadOnly
                };

                Binding b5 = new()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(fieldControlBool, ToggleButton.IsCheckedProperty, b5);
                BindingOperations.SetBinding(fieldControlBool, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                fieldControlBool.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_CheckBox");
                fieldControlBool.SetValue(Grid.RowProperty, 1);
                fieldControlBool.SetValue(Grid.ColumnSpanProperty, 2);
                // The check box takes the FieldDetailCheckBoxStyle resource rather than the
                // control style every other editor uses.
                fieldControlBool.Style = _fieldCheckBoxStyle;

                fieldLayoutGrid.Children.Add(fieldControlBool);
                break;

            case "multiline":
                // The box grows from 60 to 120 units high with wrapping, then scrolls vertically.
                // AcceptsReturn lets Enter insert new lines.
                var fieldControlMultiLineText = new RadWatermarkTextBox
                {
                    IsReadOnly = isReadOnly,
                    AcceptsReturn = true,
                    WatermarkContent = cfg.Watermark,
                    MinHeight = 60,
                    MaxHeight = 120,
                    TextWrapping = TextWrapping.WrapWithOverflow,
                    VerticalContentAlignment = VerticalAlignment.Top,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                };

                // The PropertyChanged trigger pushes each keystroke to the source instead of
                // waiting for the box to lose focus.
                Binding bindMLTB = new()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(fieldControlMultiLineText, TextBox.TextProperty, bindMLTB);
                BindingOperations.SetBinding(fieldControlMultiLineText, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                fieldControlMultiLineText.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_TextBox");
                fieldControlMultiLineText.SetValue(Grid.RowProperty, 1);
                fieldControlMultiLineText.SetValue(Grid.ColumnSpanProperty, 2);
                fieldControlMultiLineText.Style = _fieldControlStyle;

                fieldLayoutGrid.Children.Add(fieldControlMultiLineText);
                break;

            case "fonticon":
                // Inner two-column grid: the text box in the star column 0 and the glyph in the
                // auto column 1, both bound to the same property.
                Grid fieldFontIconGrid = new Grid();
                fieldFontIconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                fieldFontIconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                TextBlock fieldFontIconLabel = new()
                {
                    Style = _fontIconStyle,
                    FontSize = 14
                };

                fieldFontIconLabel.SetValue(Grid.ColumnProperty, 1);

                //set some other properties
                Binding b6 = new()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Converter = _fontIconNameToIconConverter,
                    ConverterParameter = "NameToCode",
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                // The glyph binding is one-way through the converter with NameToCode. Because the
                // text box writes on every keystroke, the glyph refreshes while the name is typed.
                BindingOperations.SetBinding(fieldFontIconLabel, TextBlock.TextProperty, b6);

                //textbox
                var fieldTextControlFA = new RadWatermarkTextBox
                {
                    IsReadOnly = isReadOnly,
                    WatermarkContent = cfg.Watermark,
                    Style = _fieldControlStyle,
                };

                fieldTextControlFA.SetValue(Grid.ColumnProperty, 0);

                // The automation id set below goes on this inner grid, not on the text box as in
                // most other types.
                fieldFontIconGrid.Children.Add(fieldFontIconLabel);
                fieldFontIconGrid.Children.Add(fieldTextControlFA);

                //set some other properties
                Binding b7 = new()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(fieldTextControlFA, TextBox.TextProperty, b7);
                BindingOperations.SetBinding(fieldTextControlFA, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                //set the automation id
                fieldFontIconGrid.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_Icon");

                fieldFontIconGrid.SetValue(Grid.RowProperty, 1);
                fieldFontIconGrid.SetValue(Grid.ColumnSpanProperty, 2);

                fieldLayoutGrid.Children.Add(fieldFontIconGrid);
                break;


            // Nine display-only list types share one layout. An ItemsControl sits inside a
            // ScrollViewer capped at 150 units high, framed by a border. Items come from
            // InstanceDetails.ExtraInfo[MsInternalName], and the item template is picked by type.
            case "defectlist":
            case "tasklist":
            case "contactlist":
            case "attachmentlist":
            case "blueprintlist":
            case "dependencieslist":
            case "relateditemslist":
            case "appsupersededbychain":
            case "appsupersededfromchain":

                // BasicColorBrush, ItemsControlStyle and the templates below are looked up on each
                // call. A missing key makes FindResource throw, while a resource of the wrong type
                // becomes null through the as-cast.
                Border borderScrollViewer = new Border()
                {
                    BorderThickness = new System.Windows.Thickness(1),
                    BorderBrush = _userControl.FindResource("BasicColorBrush") as Brush,
                    Margin = new System.Windows.Thickness(2),
                    Padding = new System.Windows.Thickness(2)
                };
                ItemsControl fieldListControl = new ItemsControl();
                fieldListControl.Style = _userControl.FindResource("ItemsControlStyle") as Style;

                // Exactly one of the following checks matches each of the nine case labels and
                // chooses its template. For example, attachmentlist uses AttachmentsTemplate and
                // relateditemslist uses TaskRelatedItemTemplate.
                if (controlType == "contactlist")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("ContactsTemplate") as DataTemplate;
                }

                if (controlType == "attachmentlist")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("AttachmentsTemplate") as DataTemplate;
                }

                if (controlType == "defectlist")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("DefectsTemplate") as DataTemplate;
                }

                if (controlType == "tasklist")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("TasksTemplate") as DataTemplate;
                }

                if (controlType == "dependencieslist")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("DependenciesTemplate") as DataTemplate;
                }

                if (controlType == "blueprintlist")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("BlueprintsTemplate") as DataTemplate;
                }
                if (controlType == "appsupersededbychain")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("RationalisedToChainTemplate") as DataTemplate;
                }

                if (controlType == "appsupersededfromchain")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("RationalisedFromChainTemplate") as DataTemplate;
                }
                if (controlType == "relateditemslist")
                {
                    fieldListControl.ItemTemplate = _userControl.FindResource("TaskRelatedItemTemplate") as DataTemplate;
                }


                // One-way, since nothing in these lists edits the item. The entry is picked out of
                // ExtraInfo by MsInternalName.
                Binding fieldListBinding = new Binding()
                {
                    Path = new PropertyPath($"InstanceDetails.ExtraInfo[{cfg.MsInternalName}]"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(fieldListControl, ItemsControl.ItemsSourceProperty, fieldListBinding);

                fieldListControl.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_List");

                // Wrapping the items in a ScrollViewer lets lists taller than 150 units scroll
                // inside the cell instead of stretching it.
                var scrollViewer = new ScrollViewer();

                scrollViewer.Content = fieldListControl;
                scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                scrollViewer.MaxHeight = 150;

                borderScrollViewer.Child = scrollViewer;
                borderScrollViewer.SetValue(Grid.RowProperty, 1);
                borderScrollViewer.SetValue(Grid.ColumnSpanProperty, 2);

                fieldLayoutGrid.Children.Add(borderScrollViewer);
                break;

            case "parentitemslist":
                // Uses a ListBox, which scrolls and virtualizes by itself, so no ScrollViewer is
                // added. Its height is capped at 175, and recycling virtualization reuses item
                // containers while scrolling.
                Border borderScrollViewer2 = new Border()
                {
                    BorderThickness = new System.Windows.Thickness(1),
                    BorderBrush = _userControl.FindResource("BasicColorBrush") as Brush,
                    Margin = new System.Windows.Thickness(2),
                    Padding = new System.Windows.Thickness(2)
                };

                ListBox fieldListControl2 = new ListBox()
                {
                    BorderBrush = null,
                    Margin = new System.Windows.Thickness(0),
                    Padding = new System.Windows.Thickness(0),
                    MaxHeight = 175
                };
                fieldListControl2.SetValue(VirtualizingStackPanel.VirtualizationModeProperty, VirtualizationMode.Recycling);

                fieldListControl2.Style = _userControl.FindResource("ListBoxControlStyle") as Style;

                if (controlType == "parentitemslist")
                {
                    fieldListControl2.ItemTemplate = _userControl.FindResource("DefectsParentItemsTemplate") as DataTemplate;
                }

                Binding fieldListBinding2 = new Binding()
                {
                    Path = new PropertyPath($"InstanceDetails.ExtraInfo[{cfg.MsInternalName}]"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(fieldListControl2, ItemsControl.ItemsSourceProperty, fieldListBinding2);

                // Here the automation id goes on the border rather than on the list inside it.
                borderScrollViewer2.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_List");

                borderScrollViewer2.Child = fieldListControl2;
                borderScrollViewer2.SetValue(Grid.RowProperty, 1);
                borderScrollViewer2.SetValue(Grid.ColumnSpanProperty, 2);

                fieldLayoutGrid.Children.Add(borderScrollViewer2);
                break;

            case "taglist":
                // A multi-select combo without DisplayMemberPath: each item is drawn by the
                // CheckBoxItemComboboxTemplate. It has no Tag and no SelectionChanged hook, so the
                // shared handler never runs for it.
                RadComboBox fieldListControl5 = new RadComboBox
                {
                    SelectedValuePath = "MenuItemId",
                    AllowMultipleSelection = true,
                    ClearSelectionButtonVisibility = Visibility.Collapsed,
                    ItemTemplate = _userControl.FindResource("CheckBoxItemComboboxTemplate") as DataTemplate,
                };

                // Keyboard text search needs a path because there is no DisplayMemberPath to fall
                // back on, so it matches on ItemValue.
                Telerik.Windows.Controls.TextSearch.SetTextPath(fieldListControl5, "ItemValue"); //For Type selectors

                // Items come from the same VisibleDropdownMenus entry that single-select list
                // fields use.
                Binding valuesBinding = new Binding
                {
                    Source = Application.Current.Resources["Locator"],
                    Path = new PropertyPath($"Main.ProjectConfig.Core[{_moduleId}].VisibleDropdownMenus[{cfg.MsInternalName}]"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(fieldListControl5, ItemsControl.ItemsSourceProperty, valuesBinding);

                Binding fieldListBinding5 = new Binding()
                {
                    Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}Ids"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                // The multiple selection is mirrored into InstanceDetails.{MsInternalName}Ids
                // through the behavior's SelectedValues property, which carries the two-way
                // binding. The behavior is attached through the Interaction behaviors collection
                // of the combo.
                ComboBoxSelectionBehavior<MenuItemViewDto> behavior = new ComboBoxSelectionBehavior<MenuItemViewDto>();
                BindingOperations.SetBinding(behavior, ComboBoxSelectionBehavior<MenuItemViewDto>.SelectedValuesProperty, fieldListBinding5);

                Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(fieldListControl5).Add(behavior);

                // As with the other combos, only cfg.IsReadOnly disables it.
                fieldListControl5.SetValue(UIElement.IsEnabledProperty, !cfg.IsReadOnly);
                BindingOperations.SetBinding(fieldListControl5, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));
                fieldListControl5.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_ComboBox");
                fieldListControl5.SetValue(Grid.RowProperty, 1);
                fieldListControl5.SetValue(Grid.ColumnSpanProperty, 2);
                fieldListControl5.Style = _fieldControlStyle;

                fieldLayoutGrid.Children.Add(fieldListControl5);
                break;

            default:
                // Fallback for plain text and for any unmatched type, including read-only datetime
                // fields renamed to textline above.
                var fieldControl = new RadWatermarkTextBox
                {
                    IsReadOnly = isReadOnly,
                    WatermarkContent = cfg.Watermark,
                };

                Binding b;
                if (cfg.MsIsReadOnly) // Strings have MsIsReadOnly, so this is our device for assigning TwoWay binding
                {
                    b = new Binding()
                    {
                        Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                        Mode = BindingMode.OneWay
                    };
                }
                else
                {
                    // The binding mode depends only on MsIsReadOnly. A field with just IsReadOnly
                    // set still gets this two-way binding, and the text box's IsReadOnly stops
                    // user edits.
                    b = new Binding()
                    {
                        Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    };
                }

                // Applied as a binding StringFormat, so "{0:F2}" shows 3.14159 with two decimals.
                // An empty or null FormatString leaves the raw value text.
                if (!string.IsNullOrEmpty(cfg.FormatString))
                {
                    b.StringFormat = cfg.FormatString;
                }

                BindingOperations.SetBinding(fieldControl, TextBox.TextProperty, b);
                BindingOperations.SetBinding(fieldControl, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

                fieldControl.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_TextBox");
                fieldControl.SetValue(Grid.RowProperty, 1);
                fieldControl.SetValue(Grid.ColumnSpanProperty, 2);
                fieldControl.Style = _fieldControlStyle;

                fieldLayoutGrid.Children.Add(fieldControl);
                break;
        }

        // The inner grid becomes the border's single child. The border's grid position was already
        // set, so it is ready for the caller to add.
        fieldContainerBorder.Child = fieldLayoutGrid;

        return fieldContainerBorder;
    }

    /// <summary>
    /// Runs for the process, subprocess, list and user-list combos, each carrying its cfg in Tag.
    /// It copies the display text of the newly selected item into the read-only text box that
    /// GetListDisplayGrid named List_{MsInternalName}.
    /// </summary>
    private void ListCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        //As of 3.1 - user can type into combobox - so we need to update text as well as the id value in the binding above. This method does just that.
        if (sender is not RadComboBox combo || combo.Tag is not DetailsFieldSetting cfg)
        {
            // Returns quietly for any sender that is not a RadComboBox holding a
            // DetailsFieldSetting in Tag.
            return;
        }

        // Find the associated RadWatermarkTextBox by naming convention
        var watermarkTextBox = UIHelper.FindChild<RadWatermarkTextBox>(_layoutGrid, $"List_{cfg.MsInternalName}");
        // If no text box with that name is found under _layoutGrid, there is nothing to update.
        if (watermarkTextBox is null)
        {
            return;
        }

        // A cleared single selection, with nothing added and one item removed, blanks the text
        // box.
        if (e.AddedItems.Count == 0 && e.RemovedItems.Count == 1)
        {
            // Assigning Text sets a local value, which in WPF replaces the one-way binding made in
            // GetListDisplayGrid. From then on the box shows what this handler writes.
            watermarkTextBox.Text = "";
            return;
        }
        
        //due to valid / invalid process (for different user permissions - then we must repeat this for the combobox being changed)

        if (e.AddedItems.Count == 1 && e.AddedItems[0] is ProcessItem process)
        {
            // TextBox in the layout refers to the corresponding ProcessItem
            watermarkTextBox.Text = process.ProcessName;
        }

        // The checks are separate ifs, but one item has one runtime type, so at most one of them
        // writes. An event adding more than one item matches none and leaves the text unchanged.
        if (e.AddedItems.Count == 1 && e.AddedItems[0] is SubProcessItem subProcess)
        {
            // TextBox in the layout refers to the corresponding SubProcessItem
            watermarkTextBox.Text = subProcess.SubProcessName;
        }

        // List combos store MenuItemId, but the text box shows the item's ItemValue.
        if (e.AddedItems.Count == 1 && e.AddedItems[0] is MenuItemViewDto miviDto)
        {
            // TextBox in the layout refers to the corresponding MenuItemViewDto
            watermarkTextBox.Text = miviDto.ItemValue;
        }

        if (e.AddedItems.Count == 1 && e.AddedItems[0] is KeyValuePair<string, string> kv)
        {
            //This means we are using a setting for calculation of users. Let's grab the 'Value' (people name) and put that in the TextBox also
            watermarkTextBox.Text = kv.Value;
        }
    }

    /// <summary>
    /// Builds the row-1 grid shared by the single-select combo fields. Column 0 holds a read-only
    /// watermark text box showing InstanceDetails.{MsInternalName} one-way, and the caller fills
    /// the auto column 1 with the combo. The box's Name, List_{MsInternalName}, is what the
    /// selection handler searches for, so two fields with the same MsInternalName share that name.
    /// </summary>
    private Grid GetListDisplayGrid(DetailsFieldSetting cfg)
    {
        Grid listDisplayGrid = new Grid();

        listDisplayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        listDisplayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

        listDisplayGrid.SetValue(Grid.RowProperty, 1);
        listDisplayGrid.SetValue(Grid.ColumnSpanProperty, 2);

        // The name is built from MsInternalName, so it must form a valid element name for the Name
        // assignment to succeed.
        var listFieldControl = new RadWatermarkTextBox
        {
            IsReadOnly = true,
            WatermarkContent = cfg.Watermark,
            Style = _fieldControlStyle,
            Name = $"List_{cfg.MsInternalName}",
        };

        listFieldControl.SetValue(System.Windows.Automation.AutomationProperties.AutomationIdProperty, $"Details_{cfg.MsInternalName}_TextBox");

        Binding bindIndividual = new Binding()
        {
            Path = new PropertyPath($"InstanceDetails.{cfg.MsInternalName}"),
            Mode = BindingMode.OneWay
        };

        // One-way: this box only reflects the stored display value, and the combo beside it does
        // the editing.
        BindingOperations.SetBinding(listFieldControl, TextBox.TextProperty, bindIndividual);
        BindingOperations.SetBinding(listFieldControl, FrameworkElement.ToolTipProperty, new Binding($"InstanceDetails.HistoryToolTips[{cfg.MsInternalName}]"));

        listFieldControl.SetValue(Grid.ColumnProperty, 0);

        listDisplayGrid.Children.Add(listFieldControl);

        return listDisplayGrid;
    }

    /// <summary>
    /// Returns a rule border at rowPos spanning colWidth columns, styled by
    /// FieldHorizontalRuleStyle. The line case calls it with 1 and 2 to fill the control row of a
    /// field cell. Its column stays at the default of 0.
    /// </summary>
    public Border GetNewLine(int rowPos, int colWidth)
    {
        //Create Border / Container for each custom field
        Border fieldNewLine = new()
        {
            BorderBrush = Brushes.LightGray,
        };

        //set the attached properties  ( Col / Row / Width)
        fieldNewLine.SetValue(Grid.ColumnSpanProperty, colWidth);
        fieldNewLine.SetValue(Grid.RowProperty, rowPos);
        // The style is applied after the attached properties, and it is null if the resource was
        // not a Style.
        fieldNewLine.Style = _fieldHorizontalRuleStyle;

        return fieldNewLine;
    }
}
