/*
 * Hosts a custom form as a tab control and collects edited values for saving. Each data context
 * change clears the tabs and FormControls, then rebuilds one tab per section through the inherited
 * BuildSectionsUI. At save time FormControls holds entries of type key, input control and field
 * config. Saving walks these entries and reads each editable control according to its type key. It
 * keeps only values that differ from what the form loaded and hands the resulting
 * CustomFormClientUpdater to the bound SaveCommand. A field button click takes the same save path
 * with that button attached, and a header text filter hides tabs and selects the first match.
 */
namespace RalreLia.Wpf.Project.CustomForms
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using RalreLia.Shared.Enum;
    using RalreLia.Shared.Project.CustomForms;
    using RalreLia.Wpf.Assets.Helper;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls;

    public partial class CustomFormTabView : BuildCustomFormUI
    {
        private CustomFormType _customForm;
        /// <summary>
        /// Tab index carried across a data context change, so the same tab can be reselected on the
        /// new form when it has enough tabs.
        /// </summary>
        private int _lastSelectedIndex;
        /// <summary>
        /// Resolved once in the constructor: FindResource throws when no resource has this key, and
        /// the as cast gives null if the resource is not a DataTemplate.
        /// </summary>
        private readonly DataTemplate _toolTipContentTemplate;

        #region DEPENDENCY PROPERTIES #####################################################################
        public static readonly DependencyProperty ShowToolBarPanelProperty =
            DependencyProperty.Register(nameof(ShowToolBarPanel), typeof(Visibility), typeof(CustomFormTabView), new PropertyMetadata(Visibility.Visible));

        public Visibility ShowToolBarPanel
        {
            get => (Visibility)GetValue(ShowToolBarPanelProperty);
            set => SetValue(ShowToolBarPanelProperty, value);
        }

        public static readonly DependencyProperty HelpTopicIdProperty = DependencyProperty.Register(nameof(HelpTopicId), typeof(string), typeof(CustomFormTabView), new PropertyMetadata("14000108616"));
        public string HelpTopicId
        {
            get => (string)GetValue(HelpTopicIdProperty);
            set => SetValue(HelpTopicIdProperty, value);
        }

        /// <summary>
        /// Passed to BuildSectionsUI on every rebuild; no change callback is registered, so a new
        /// value only applies the next time the tabs are built.
        /// </summary>
        public static readonly DependencyProperty TabDisplayOrderInternalFieldNameProperty =
            DependencyProperty.Register(nameof(TabDisplayOrderInternalFieldName), typeof(string), typeof(CustomFormTabView), new PropertyMetadata(null));

        public string TabDisplayOrderInternalFieldName
        {
            get => (string)GetValue(TabDisplayOrderInternalFieldNameProperty);
            set => SetValue(TabDisplayOrderInternalFieldNameProperty, value);
        }

        /// <summary>
        /// Receives the assembled updater on save; its CanExecute(null) is checked only when the
        /// data context changes, to enable or disable the save button.
        /// </summary>
        public static readonly DependencyProperty SaveCommandProperty = DependencyProperty.Register(nameof(SaveCommand), typeof(RelayCommand<CustomFormClientUpdater>), typeof(CustomFormTabView), new PropertyMetadata(null));

        public RelayCommand<CustomFormClientUpdater> SaveCommand
        {
            get => (RelayCommand<CustomFormClientUpdater>)GetValue(SaveCommandProperty);
            set => SetValue(SaveCommandProperty, value);
        }

        public static readonly DependencyProperty ReloadCommandProperty = DependencyProperty.Register(nameof(ReloadCommand), typeof(RelayCommand<string>), typeof(CustomFormTabView), new PropertyMetadata(null));

        public RelayCommand<string> ReloadCommand
        {
            get => (RelayCommand<string>)GetValue(ReloadCommandProperty);
            set => SetValue(ReloadCommandProperty, value);
        }

        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(CustomFormTabView), new PropertyMetadata(false));

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        /// <summary>
        /// Written by the tab control's selection handler with the newly selected item.
        /// </summary>
        public static readonly DependencyProperty SelectedTabProperty = DependencyProperty.Register(nameof(SelectedTab), typeof(object), typeof(CustomFormTabView), new PropertyMetadata(null));

        public object SelectedTab
        {
            get => GetValue(SelectedTabProperty);
            set => SetValue(SelectedTabProperty, value);

        }

        /// <summary>
        /// Like TabDisplayOrderInternalFieldName, only read when the tabs are built.
        /// </summary>
        public static readonly DependencyProperty EnableDetailedSectionHeaderTooltipProperty =
            DependencyProperty.Register(nameof(EnableDetailedSectionHeaderTooltip), typeof(bool), typeof(CustomFormTabView), new PropertyMetadata(false));

        public bool EnableDetailedSectionHeaderTooltip
        {
            get => (bool)GetValue(EnableDetailedSectionHeaderTooltipProperty);
            set => SetValue(EnableDetailedSectionHeaderTooltipProperty, value);
        }
        
        public static readonly DependencyProperty ShowAutoReloadOptionProperty = DependencyProperty.Register(nameof(ShowAutoReloadOption), typeof(Visibility), typeof(CustomFormTabView), new PropertyMetadata(Visibility.Collapsed));
        public Visibility ShowAutoReloadOption
        {
            get => (Visibility)GetValue(ShowAutoReloadOptionProperty);
            set => SetValue(ShowAutoReloadOptionProperty, value);
        }
        
        public static readonly DependencyProperty AutoReloadProperty = DependencyProperty.Register(nameof(AutoReload), typeof(bool), typeof(CustomFormTabView), new PropertyMetadata(false));
        public bool AutoReload
        {
            get => (bool)GetValue(AutoReloadProperty);
            set => SetValue(AutoReloadProperty, value);
        }
        #endregion ###########################################################################################

        public CustomFormTabView()
        {
            this.InitializeComponent();
            // Field buttons raised through the inherited OnButtonClickEvent trigger a save that
            // carries the clicked button's config.
            this.OnButtonClickEvent += this.CustomFormTabView_OnButtonClickEvent;

            _toolTipContentTemplate = FindResource("TooltipTemplate") as DataTemplate;

        }

        private void CustomFormView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Read before the tabs are cleared, so this is the index on the previous form.
            _lastSelectedIndex = CustomFormTabControl.SelectedIndex;
            // A fresh dictionary drops the control references of the old tabs, so a later save
            // only reads controls of the newly built tabs.
            FormControls = new Dictionary<string, System.Tuple<string, object, CustomFieldClientConfig>>();
            CustomFormTabControl.Items.Clear();

            // Both checks run independently; a context that is neither type builds no tabs and
            // leaves the control empty.
            if (DataContext is ICustomFormClientFull form)
            {
                this.LoadCustomForm(form);
            }

            if (DataContext is CustomClientSection section)
            {
                this.LoadCustomForm(section);
            }

            // Enable the save button only when a save command exists and can execute
            this.SaveButton.IsEnabled = SaveCommand != null && SaveCommand.CanExecute(null);
            // This runs after LoadCustomForm has selected index 0 and applied the filter, so it
            // overrides their choice: with the previous tab at index 2 and a new form of 3 tabs,
            // index 2 is selected again; with only 2 tabs, the selection made during loading
            // stays.
            if (_lastSelectedIndex >= 0 && _lastSelectedIndex < CustomFormTabControl.Items.Count)
            {
                CustomFormTabControl.SelectedIndex = _lastSelectedIndex;
            }
        }

        /// <summary>
        /// Builds the tabs and selects the first before applying the current filter text, so a
        /// filter still in the box hides non-matching tabs on the new form too.
        /// </summary>
        private void LoadCustomForm(ICustomFormClientFull form)
        {
            _customForm = form.CustomForm;
            this.IsBusy = true;

            foreach (var tab in this.BuildSectionsUI(form.Sections, TabDisplayOrderInternalFieldName, EnableDetailedSectionHeaderTooltip))
            {
                this.CustomFormTabControl.Items.Add(tab);
            }

            this.CustomFormTabControl.SelectedIndex = 0;
            ApplyTabFilter(this.TabFilterBox.Text);
            
            this.IsBusy = false;
        }

        /// <summary>
        /// The single section is wrapped in a one-item list so it goes through the same builder and
        /// filter path as a full form.
        /// </summary>
        private void LoadCustomForm(CustomClientSection section)
        {
            this.IsBusy = true;
            var sections = new List<CustomClientSection>();
            sections.Add(section);
            foreach (var tab in this.BuildSectionsUI(sections, TabDisplayOrderInternalFieldName, EnableDetailedSectionHeaderTooltip))
            {
                this.CustomFormTabControl.Items.Add(tab);
            }

            this.CustomFormTabControl.SelectedIndex = 0;
            ApplyTabFilter(this.TabFilterBox.Text);
            
            this.IsBusy = false;
        }

        /// <summary>
        /// Unlike a data context load, the toolbar is disabled, the filter is not applied, and the
        /// tab is picked by section name instead of restored by index.
        /// </summary>
        public void PreviewCustomForm(List<CustomClientSection> sections, string selectedHeaderName) // This is used for PREVIEW
        {
            this.IsBusy = true;
            ToolBar.IsEnabled = false;

            this.FormControls = new Dictionary<string, System.Tuple<string, object, CustomFieldClientConfig>>();
            this.CustomFormTabControl.Items.Clear();
            foreach (var tab in this.BuildSectionsUI(sections, TabDisplayOrderInternalFieldName, EnableDetailedSectionHeaderTooltip))
            {
                this.CustomFormTabControl.Items.Add(tab);
            }

            // Stays 0 when no section name matches; the loop does not stop at a match, so with
            // duplicate names the last matching tab is selected.
            int indexPos = 0;
            foreach (var item in this.CustomFormTabControl.Items)
            {
                // Each item is cast directly to RadTabItem, so every item added by BuildSectionsUI
                // must be one.
                if (((RadTabItem)item).Tag is CustomClientSection clientSections)
                {
                    if (clientSections.SectionName == selectedHeaderName)
                    {
                        indexPos = this.CustomFormTabControl.Items.IndexOf(item);
                    }
                }
            }
            this.CustomFormTabControl.SelectedIndex = indexPos;
            this.IsBusy = false;
        }

        private void Save_OnClick(object sender, EventArgs e)
        {
            Save();
        }
        
        public void Save()
        {
            this.DoSave(null);
        }

        private void SaveAndExecuteButton(CustomFieldClientConfig btnField)
        {
            this.DoSave(btnField);
        }

        /// <summary>
        /// btnField is null for an ordinary save and holds the clicked button's config for a
        /// button-triggered save.
        /// </summary>
        private void DoSave(CustomFieldClientConfig btnField)
        {
            CustomFormClientUpdater customFormUpdater = new CustomFormClientUpdater(CustomFormName);
            if (btnField != null)
            {
                customFormUpdater.ExecuteButtonField = btnField;
            }

            foreach (KeyValuePair<string, System.Tuple<string, object, CustomFieldClientConfig>> customFormControl in FormControls)
            {
                // Read-only fields are never sent.
                if (customFormControl.Value.Item3.IsReadOnly == false)
                {
                    CustomFieldUpdater customFieldUpdater = new CustomFieldUpdater
                    {
                        FieldId = customFormControl.Value.Item3.FieldId,
                        Id = customFormControl.Value.Item3.InstanceId
                    };
                    // Item1 is the control type key and Item2 the control; each case casts Item2
                    // to the control type it expects, so a key paired with another control type
                    // throws InvalidCastException.
                    switch (customFormControl.Value.Item1)
                    {
                        case "LISTBOX":
                        {
                            customFieldUpdater.DataValue =
                                CustomFormHelper.GetSelectedListBoxItems((RadListBox)customFormControl.Value.Item2);
                            break;
                        }
                        case "NUMBERPICKERINT":
                        case "NUMBERPICKERDEC":
                        {
                            // An empty numeric box has a null Value, so DataValue becomes null
                            // rather than empty text; the date and rating cases behave the same
                            // way.
                            customFieldUpdater.DataValue =
                                ((RadNumericUpDown)customFormControl.Value.Item2).Value?.ToString();
                            break;
                        }
                        case "DATEPICKER":
                        case "DATETIMEPICKER":
                        {
                            customFieldUpdater.DataValue =
                                ((RadDateTimePicker)customFormControl.Value.Item2).SelectedValue?.ToString(
                                    StaticStrings.UniversalDateFormat);
                            break;
                        }
                        case "TIMEPICKER":
                        {
                            // The standard "t" format gives the short time pattern of the current
                            // culture.
                            customFieldUpdater.DataValue =
                                ((RadDateTimePicker)customFormControl.Value.Item2).SelectedValue?.ToString("t");
                            break;
                        }
                        case "TOGGLEUIELEMENTS":
                        {
                            customFieldUpdater.DataValue =
                                CustomFormHelper.GetCheckedToggleSwitch((Grid)customFormControl.Value.Item2);
                            break;
                        }
                        case "CHECKBOX":
                        {
                            customFieldUpdater.DataValue =
                                CustomFormHelper.GetCheckedCheckboxes((WrapPanel)customFormControl.Value.Item2, false);
                            break;
                        }
                        case "CHECKBOXLIST":
                        {
                            customFieldUpdater.DataValue =
                                CustomFormHelper.GetCheckedCheckboxes((WrapPanel)customFormControl.Value.Item2, true);
                            break;
                        }
                        case "STARRATING":
                        {
                            customFieldUpdater.DataValue = ((RadRating)customFormControl.Value.Item2).Value?.ToString();
                            break;
                        }
                        case "PASSWORD":
                        {
                            customFieldUpdater.DataValue = ((RadPasswordBox)customFormControl.Value.Item2).Password;
                            break;
                        }
                        case "COMBOBOX":
                        {
                            customFieldUpdater.DataValue =
                                ((RadComboBox)customFormControl.Value.Item2).SelectedItem?.ToString();
                            break;
                        }
                        case "SCHEDULETASK":
                        {
                            customFieldUpdater.DataValue =
                                CustomFormHelper.GetSelectedScheduleTask((Grid)customFormControl.Value.Item2);
                            break;
                        }
                        case "RADIOBUTTON":
                        {
                            customFieldUpdater.DataValue =
                                CustomFormHelper.GetCheckedRadioButton((WrapPanel)customFormControl.Value.Item2);
                            break;
                        }
                        case "SETTINGSTABLE":
                        {
                            customFieldUpdater.DataValue = ((CustomFormSettingTable)customFormControl.Value.Item2).GetData();
                            break;
                        }
                        case "HYPERLINK":
                        {
                            // The value comes from the field config bound to the Border as its
                            // data context, not from user input.
                            var border = (Border)customFormControl.Value.Item2;
                            var field = (CustomFieldClientConfig)border.DataContext;
                            customFieldUpdater.DataValue = field.FieldValue;
                            break;
                        }
                        // Any type key not listed above is treated as a RadWatermarkTextBox.
                        default:
                        {
                            customFieldUpdater.DataValue = ((RadWatermarkTextBox)customFormControl.Value.Item2).Text;
                            break;
                        }
                    }

                    // Starts as changed; each rule below can only clear it.
                    var isValueChanged = true;
                    
                    // We add all new fields to the DTO
                    if (customFormControl.Value.Item3 == null)
                    {
                        customFormUpdater.Fields.Add(customFieldUpdater);
                    }
                    else
                    {
                        // If we have a null field value, and an empty string to save
                        if (customFormControl.Value.Item3.FieldValue == null && customFieldUpdater.DataValue == "")
                        {
                            // Example: a text box left blank on a field with no stored value gives
                            // "" against null, which would otherwise be sent as a change.
                            isValueChanged = false;
                        }
                        
                        // If we have a default field value, and it equals the default and it equals the field value - no need to save
                        if (!string.IsNullOrWhiteSpace(customFormControl.Value.Item3.DefaultValue) && customFormControl.Value.Item3.DefaultValue == customFieldUpdater.DataValue && customFormControl.Value.Item3.FieldValue == customFormControl.Value.Item3.DefaultValue)
                        {
                            isValueChanged = false;
                        }

                        // Hyperlinks may contain dynamic strings so lets always send regardless
                        if (customFieldUpdater.DataValue == customFormControl.Value.Item3.FieldValue && customFormControl.Value.Item1 != "HYPERLINK")
                        {
                            // Example: stored "5" and a picker returning "5" are skipped, as is a
                            // null picker value against a null stored value. HYPERLINK is exempt
                            // here, though the default-value rule above still skips it when stored
                            // value, new value and default are all equal.
                            isValueChanged = false;
                        }

                        if (isValueChanged)
                        {
                            customFormUpdater.Fields.Add(customFieldUpdater);
                        }
                    }
                }
            }

            // A save with no bound command does nothing.
            this.SaveCommand?.Execute(customFormUpdater);
        }

        internal void Reload()
        {
            // Passes the form name to the bound reload command.
            this.ReloadCommand.Execute(this.CustomFormName);
        }

        private void CustomFormTabView_OnButtonClickEvent(object sender, ButtonClickEventArgs e)
        {
            this.SaveAndExecuteButton(e.FieldButtonClicked);
        }

        private void CustomFormTabControl_OnSelectionChanged(object sender, RadSelectionChangedEventArgs e) 
        {
            // Only the first added item is published; a selection cleared without a new one adds
            // nothing and leaves SelectedTab unchanged.
            if (e.AddedItems.Count > 0)
            {
                this.SelectedTab = e.AddedItems[0];
            }
        }

        #region Filter
        private void TabFilterBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            ApplyTabFilter(this.TabFilterBox.Text);
        }

        private void ClearTabFilterBox_OnClick(object sender, EventArgs e)
        {
            // Empty text is below the three-character threshold, so the next filter run makes
            // every tab visible and keeps the current selection.
            this.TabFilterBox.Text = "";
        }

        /// <summary>
        /// Case-insensitive substring match on tab headers, active only for non-blank text of at
        /// least three characters. Example: with headers General, Network and Advanced, filter
        /// "net" collapses General and Advanced and selects Network at index 1, while filter "ne"
        /// shows all tabs and leaves the selection alone.
        /// </summary>
        private void ApplyTabFilter(string filterText)
        {
            var matchingTabIndex = -1;
            var found = false;
            var index = -1;

            foreach (var item in CustomFormTabControl.Items)
            {
                // Counts every item, including any that is not a RadTabItem, so it stays equal to
                // the tab control's own index.
                index++;
                if (item is RadTabItem tabItem)
                {
                    // Reset visibility
                    tabItem.Visibility = Visibility.Visible;

                    if (!string.IsNullOrWhiteSpace(filterText) && filterText.Length >= 3)
                    {
                        // Tabs whose header is not a TextBlock stay visible and are never chosen
                        // as the match.
                        if (tabItem.Header is TextBlock headerTextBlock)
                        {
                            if (!headerTextBlock.Text.ToLower().Contains(filterText.ToLower()))
                            {
                                tabItem.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                // Only the first matching tab is recorded for selection.
                                if (matchingTabIndex == -1)
                                {
                                    found = true; 
                                    matchingTabIndex = index;
                                }
                            }
                        }
                    }
                }
            }

            // If the search threshold is not met, exit the method
            if (string.IsNullOrWhiteSpace(filterText) || filterText.Length < 3)
            {
                return;
            }

            // If no matches were found, clear the selection - clearing the main content area
            if (!found)
            {
                CustomFormTabControl.SelectedIndex = -1;
            }
            else
            {
                CustomFormTabControl.SelectedIndex = matchingTabIndex;
            }
        }

        #endregion Filter
    }
}
