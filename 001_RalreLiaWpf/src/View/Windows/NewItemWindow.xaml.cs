/*
 * Builds a form for creating a new item of one module type, generating its input controls at
 * runtime from the project settings. The constructor loads the field styles and calls BuildForm,
 * which adds one labelled mini-grid per field to NewPanel. As it adds each grid,
 * CreateControlDisplayMiniGrid stores the input control in FormControls under its lowercased
 * internal name. Reset clears the controls or fills them with defaults, and GetItemItemDto reads
 * them back onto a DTO by matching property names. The Process combo is registered in the panel's
 * name scope so that the SubProcess combo's ElementName binding can find it.
 */
using RalreLia.Wpf.Assets.Controls;
using Telerik.Windows.Controls;
using System.Windows;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Diagnostics;
using System.Reflection;
using RalreLia.Shared.Settings;

namespace RalreLia.Wpf.View.Windows
{
    public partial class NewItemWindow : ProjectWindowBase
    {
        #region Fields

        /// <summary>
        /// Module type.
        /// </summary>
        private readonly RalreLia.Shared.Enum.ModuleType _moduleType;

        /// <summary>
        /// Style for the container.
        /// </summary>
        private readonly System.Windows.Style _fieldContainerStyle;

        /// <summary>
        /// Style for the label.
        /// </summary>
        private readonly System.Windows.Style _fieldLabelStyle;

        /// <summary>
        /// Style for the control.
        /// </summary>
        private readonly System.Windows.Style _fieldControlStyle;
        #endregion

        #region Properties

        /// <summary>
        /// State object.
        /// </summary>
        public object StateObj { get; set; }

        /// <summary>
        /// Field values.
        /// </summary>
        public Dictionary<string, object> FormControls { get; set; }
        #endregion

        /// <summary>
        /// An unchecked checkbox reads as false, and so does an indeterminate one, whose IsChecked
        /// is null.
        /// </summary>
        public bool OpenDetailsInNewWindow => OpenDetailsCbx.IsChecked.GetValueOrDefault();

        public void HideOpenDetailsInNewWindowOption()
        {
            // Hidden keeps the checkbox's layout space, so the rest of the window does not shift
            // when the option is hidden.
            OpenDetailsCbx.Visibility = System.Windows.Visibility.Hidden;
        }

        public void ShowOpenDetailsInNewWindowOption()
        {
            OpenDetailsCbx.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Dialog window to add a new item.
        /// </summary>
        /// <param name="projectConfig">Project config.</param>
        /// <param name="moduleType">Module type.</param>
        public NewItemWindow(ProjectSettings projectConfig, RalreLia.Shared.Enum.ModuleType moduleType)
        {
            // Must run first, because NewPanel, OpenDetailsCbx and the style resources read below
            // come from the XAML.
            InitializeComponent();

            // Get styles from resources
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            _moduleType = moduleType;
            // FindResource throws if a key is missing, and the as cast yields a null style if the
            // resource is not a Style.
            _fieldContainerStyle = FindResource("FieldContainerStyle") as System.Windows.Style;
            _fieldLabelStyle = FindResource("FieldLabelStyle") as System.Windows.Style;
            _fieldControlStyle = FindResource("FieldControlStyle") as System.Windows.Style;

            // Set Title and define form property
            Header = "Create New " + projectConfig.Core[(int)_moduleType].ModuleSettings.SingularName;
            // Must exist before BuildForm, because CreateControlDisplayMiniGrid adds every control
            // it places to this dictionary.
            FormControls = [];

            // Add controls to the form
            BuildForm(projectConfig);
        }


        /// <summary>
        /// Works in two passes: it collects the text of each text box or combo into a string map,
        /// then sets each property of newItem whose lowercased name is a key. Example: key "title"
        /// holding "Fix" sets Title to "Fix", while key "priority" holding "abc" leaves an int
        /// Priority unchanged.
        /// </summary>
        public T GetItemItemDto<T>(T newItem)
        {
            var fields = new Dictionary<string, string>();

            // Get the field values
            foreach (string key in FormControls.Keys)
            {
                // The type check is exact, so a subclass of either control would be skipped.
                if (FormControls[key].GetType() == typeof(Telerik.Windows.Controls.RadWatermarkTextBox))
                {
                    fields.Add(key, ((Telerik.Windows.Controls.RadWatermarkTextBox)FormControls[key]).Text);
                }

                if (FormControls[key].GetType() == typeof(Telerik.Windows.Controls.RadComboBox))
                {
                    // With no selection, the key maps to null.
                    fields.Add(key, ((Telerik.Windows.Controls.RadComboBox)FormControls[key]).SelectedValue?.ToString());
                }
            }

            // Set the item properties
            foreach (PropertyInfo property in newItem.GetType().GetProperties())
            {
                // Keys were lowercased when stored, so a property named TargetModuleId matches the
                // "targetmoduleid" control.
                if (fields.ContainsKey(property.Name.ToLower()))
                {
                    if (property.PropertyType == typeof(int))
                    {
                        int value;
                        // If parsing fails, the property keeps whatever value newItem already had.
                        bool isParsable = int.TryParse(fields[property.Name.ToLower()], out value);
                        if (isParsable)
                        {
                            newItem.GetType().GetProperty(property.Name)?.SetValue(newItem, value);
                        }
                    }
                    else
                    {
                        // Every non-int property is given the raw string, or null for an
                        // unselected combo.
                        newItem.GetType().GetProperty(property.Name)?.SetValue(newItem, fields[property.Name.ToLower()]);
                    }
                }
            }

            return newItem;
        }

        #region Helper

        /// <summary>
        /// Build the form.
        /// </summary>
        private void BuildForm(Shared.Settings.ProjectSettings projectConfig)
        {
            // Get the collection
            Shared.Settings.ModuleParts.SettingsCollection settings = projectConfig.Core[(int)_moduleType];

            // A fresh name scope on NewPanel lets RegisterName below succeed and gives the
            // SubProcess ElementName binding a scope to search.
            System.Windows.NameScope.SetNameScope(NewPanel, new System.Windows.NameScope());
            IsEnabled = true;

            // For Deployment Units, the target-module combo is placed first, ahead of the
            // configured fields.
            if (_moduleType == RalreLia.Shared.Enum.ModuleType.DeploymentUnits)
            {
                RadComboBox cbx = GetDuTargetModuleCtrl(projectConfig.DeploymentUnit.ModuleConfig);
                // This field is looked up in the DeploymentUnit settings rather than the current
                // module's settings, and the match ignores case.
                Shared.Settings.ModuleParts.DetailsFieldSetting duField = projectConfig.DeploymentUnit.Settings.DetailFields.FirstOrDefault(x => x.MsInternalName.ToLower() == "TargetModule".ToLower());
                // Without a TargetModule field or any enabled target module, the window is
                // disabled and closed before any other field is built.
                if (duField == null || cbx.Items.Count == 0)
                {
                    MessageBox.Show("No module has been configured to use Deployment Units.");
                    IsEnabled = false;
                    Close();
                    return;
                }
                NewPanel.Children.Add(CreateControlDisplayMiniGrid(duField.DisplayName, "TargetModuleId", duField.Tooltip, cbx));
            }


            // Get the fields to display
            List<Shared.Settings.ModuleParts.DetailsFieldSetting> fields = new List<Shared.Settings.ModuleParts.DetailsFieldSetting>();
            // Fields appear in NewItemFields order; names with no matching visible detail field
            // are dropped silently.
            foreach (string item in settings.NewItemFields)
            {
                var field = settings.DetailFields.FirstOrDefault(x => x.MsInternalName.ToLower() == item.ToLower() && x.IsVisible);
                if (field != null)
                {
                    fields.Add(field);
                }
            }

            // Create Controls and add to the panel
            foreach (Shared.Settings.ModuleParts.DetailsFieldSetting field in fields)
            {
                // Every listed field becomes a watermark text box, whatever its type; only
                // MultiLine changes how it is set up.
                RadWatermarkTextBox ctrl = new RadWatermarkTextBox()
                {
                    WatermarkContent = field.Watermark,
                    Style = _fieldControlStyle,
                };

                // This is an exact, case-sensitive string comparison.
                if (field.MsControlType == "MultiLine")
                {
                    ctrl.AcceptsReturn = true;
                    ctrl.MinLines = 4;
                    ctrl.MaxLines = 8;
                    ctrl.TextWrapping = TextWrapping.Wrap;
                    ctrl.VerticalContentAlignment = VerticalAlignment.Top;
                    ctrl.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                    ctrl.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                }

                // A repeated internal name makes the FormControls.Add inside this call throw,
                // because the dictionary key already exists.
                NewPanel.Children.Add(CreateControlDisplayMiniGrid(field.DisplayName, field.MsInternalName, field.Tooltip, ctrl));
            }

            // Get the process field to display
            var processFeild = settings.DetailFields.FirstOrDefault(x => x.MsInternalName.ToLower() == "Process".ToLower() && x.IsVisible);
            // Process is placed after all text fields, and only when a visible detail field named
            // Process exists.
            if (processFeild != null)
            {
                // Create Process Controls and handle register/unregister of the name for the bindings to work.
                RadComboBox processCtrl = GetProcessCtrl(settings);
                // Without this registration, the SubProcess binding's ElementName "Process" finds
                // no source and the list stays empty.
                NewPanel.RegisterName(processCtrl.Name, processCtrl);
                NewPanel.Children.Add(CreateControlDisplayMiniGrid(processFeild.DisplayName, processFeild.MsInternalName, processFeild.Tooltip, processCtrl));

                // SubProcess is only considered inside this branch, because its item list is bound
                // to the Process combo.
                var subProcessField = settings.DetailFields.FirstOrDefault(x => x.MsInternalName.ToLower() == "SubProcess".ToLower() && x.IsVisible);
                if (subProcessField != null)
                {
                    RadComboBox subProcessCtrl = GetSubProcessCtrl();
                    NewPanel.Children.Add(CreateControlDisplayMiniGrid(subProcessField.DisplayName, subProcessField.MsInternalName, subProcessField.Tooltip, subProcessCtrl));
                }
            }
        }

        /// <summary>
        /// Create a minigrid with label and control.
        /// </summary>
        /// <param name="displayName">Display name.</param>
        /// <param name="internalName">Internal name.</param>
        /// <param name="tooltip">Tooltip.</param>
        /// <param name="ctrl">Control.</param>
        /// <returns>The grid with label and control.</returns>
        private System.Windows.Controls.Grid CreateControlDisplayMiniGrid(string displayName, string internalName, string tooltip, System.Windows.UIElement ctrl)
        {
            // Column 0 takes the remaining width for the label and column 1 fits the info icon;
            // row 0 is fixed at 24 pixels and row 1 sizes to the control.
            var grid = new System.Windows.Controls.Grid();
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto) });
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new System.Windows.GridLength(24) });
            grid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto) });

            System.Windows.Controls.TextBlock lblField = new System.Windows.Controls.TextBlock()
            {
                Text = displayName,
                Style = _fieldLabelStyle,
            };
            System.Windows.Controls.Grid.SetRow(lblField, 0);
            System.Windows.Controls.Grid.SetColumn(lblField, 0);
            grid.Children.Add(lblField);

            // The info icon, with the tooltip on hover, is added only when the tooltip has visible
            // text.
            if (!string.IsNullOrWhiteSpace(tooltip))
            {
                System.Windows.Controls.Image infoImg = new System.Windows.Controls.Image() { Margin = new Thickness(2) };
                infoImg.Source = Wpf.Assets.Helper.FontIcons.CreateImageSourceFromCode(Wpf.Assets.Helper.FontIcons.Info, Wpf.Assets.Helper.FontIcons.BrushColor.Info, 2);

                System.Windows.Controls.ToolTipService.SetToolTip(infoImg, tooltip);

                infoImg.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                System.Windows.Controls.Grid.SetRow(infoImg, 0);
                System.Windows.Controls.Grid.SetColumn(infoImg, 1);
                grid.Children.Add(infoImg);
            }

            System.Windows.Controls.Grid.SetRow(ctrl, 1);
            // Spanning both columns lets the input use the full width under the label and icon.
            System.Windows.Controls.Grid.SetColumnSpan(ctrl, 2);
            grid.Children.Add(ctrl);

            // The key is lowercased here, so GetItemItemDto and Reset must look controls up by
            // lowercased name; a duplicate key throws ArgumentException.
            FormControls.Add(internalName.ToLower(), ctrl);

            return grid;
        }

        /// <summary>
        /// To add Deployment Units as a target, get a combo with target module selection. 
        /// </summary>
        /// <returns>RadCombo with the target modules.</returns>
        private RadComboBox GetDuTargetModuleCtrl(Dictionary<int, RalreLia.Shared.Modules.DeploymentUnits.DeployUnitModuleConfig> items)
        {
            // Create the control
            RadComboBox ctrl = new RadComboBox()
            {
                Name = "TargetModuleId",
                Style = _fieldControlStyle,
                DisplayMemberPath = "ModuleDisplayName",
                SelectedValuePath = "ModuleId",
                ItemsSource = items.Values.Where(x => x.IsEnabled).ToList(),
            };

            // Only enabled module configs are listed, copied into a list when the combo is built.
            // SelectedValue is the ModuleId, which GetItemItemDto later stores as a string.
            return ctrl;
        }

        /// <summary>
        /// Get Process ComboBox.
        /// </summary>
        /// <returns>RadCombo with the processes.</returns>
        private RadComboBox GetProcessCtrl(Shared.Settings.ModuleParts.SettingsCollection config)
        {
            // Create the control
            RadComboBox ctrl = new RadComboBox()
            {
                Name = "Process",
                Style = _fieldControlStyle,
                DisplayMemberPath = "ProcessName",
                SelectedValuePath = "ProcessName",
                ItemsSource = config.VisibleProcessList,
            };

            // Display text and selected value are both ProcessName, so the DTO receives the
            // process name string.
            return ctrl;
        }

        /// <summary>
        /// Get Sub-Process ComboBox.
        /// </summary>
        /// <returns>RadCombo with the sub-processes.</returns>
        private RadComboBox GetSubProcessCtrl()
        {
            // Create the control
            RadComboBox ctrl = new RadComboBox()
            {
                Name = "SubProcess",
                Style = _fieldControlStyle,
                DisplayMemberPath = "SubProcessName",
                SelectedValuePath = "SubProcessName",
            };

            // The items follow the selected process's SubProcesses collection, so the list refills
            // whenever Process changes and is empty while nothing is selected.
            System.Windows.Data.BindingOperations.SetBinding(ctrl, RadComboBox.ItemsSourceProperty, new System.Windows.Data.Binding("SelectedItem.SubProcesses")
            {
                ElementName = "Process",
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });

            return ctrl;
        }
        /// <summary>
        /// Reset the form and clear fields.
        /// </summary>
        /// <param name="defaultFieldValues">Default field values.</param>
        public void Reset(System.Collections.Generic.Dictionary<string, string> defaultFieldValues = null)
        {
            // Re-centers the window over the application's main window and clears StateObj before
            // the fields are reset.
            DialogResult = false;
            Owner = System.Windows.Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.BringToFront();
            this.StateObj = null;

            // Reset all fields to blank
            foreach (string key in FormControls.Keys)
            {
                // dynamic lets the Text and SelectedIndex assignments compile without casting to
                // each control type.
                dynamic ctrl = FormControls[key];
                if (ctrl.GetType() == typeof(Telerik.Windows.Controls.RadWatermarkTextBox))
                {
                    // Every text box is blanked first, so a key without a default never keeps text
                    // from the previous use; defaults must use lowercased keys to match.
                    ctrl.Text = "";
                    if (defaultFieldValues != null && defaultFieldValues.ContainsKey(key))
                    {
                        ctrl.Text = defaultFieldValues[key];
                    }
                }

                if (ctrl.GetType() == typeof(Telerik.Windows.Controls.RadComboBox))
                {
                    // Index 0 selects the first item. For SubProcess this depends on which process
                    // is selected at that moment.
                    ctrl.SelectedIndex = 0;
                }
            }


            // Any exception while setting focus is swallowed so that Reset still completes.
            try
            {
                // Focus on the first field
                var firstText = FormControls.FirstOrDefault(x => x.Value.GetType() == typeof(Telerik.Windows.Controls.RadWatermarkTextBox));
                // With no text box on the form, FirstOrDefault returns a default pair whose Value
                // is null, so no focus is attempted.
                if (firstText.Value != null)
                {
                    ((Telerik.Windows.Controls.RadWatermarkTextBox)firstText.Value).Focus();
                }
            }
            catch { }
        }

        /// <summary>
        /// Confirm the form; the caller then reads the fields with GetItemItemDto.
        /// </summary>
        private void Create_Click(object sender, EventArgs e)
        {
            // A true DialogResult tells the caller to read the entered values through
            // GetItemItemDto.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Cancel the form.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            // A false DialogResult tells the caller to discard the form.
            DialogResult = false;
            Close();
        }

        #endregion
    }
}
