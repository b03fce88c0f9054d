/*
 * Lets the user pick a deployment unit from a grid and adds a caller-supplied set of item ids to
 * it through the API. SetupDialog must run first: it takes the API and project settings from the
 * MainViewModel in the Ioc container, sizes and labels the window, builds the grid columns once
 * and starts loading the units for the target module. Reset then supplies the ids and clears the
 * busy state. Confirming an existing unit and creating a new one both end in AddToDeployUnitTask,
 * which stores the API reply in LastResult and closes with DialogResult true.
 */
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Migrations;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Messages;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Telerik.Windows.Controls;
using MessageBox = Telerik.Windows.Controls.RadWindow;

namespace RalreLia.Wpf.Assets.Controls
{
    public partial class DeployUnitSelectorWindow : ProjectWindowBase
    {
        private RalreLia.Api.Api _api;
        private ProjectSettings _projectConfig;
        private ModuleType _targetModule;
        /// <summary>
        /// Ids to add, set by Reset; confirming with null or empty ids shows a message instead of
        /// calling the API.
        /// </summary>
        private List<int>? _ids;
        /// <summary>
        /// Reply from the last add call, for the code that showed the dialog to read after it
        /// closes.
        /// </summary>
        protected internal MsMessage LastResult;
        /// <summary>
        /// Kept between uses and rebuilt only when missing or disabled.
        /// </summary>
        private NewItemWindow? _newItemWindow;
        /// <summary>
        /// Set once the columns are built, so later SetupDialog calls do not append a second set of
        /// columns to the grid.
        /// </summary>
        private bool _gridConfigLoaded;

        public DeployUnitSelectorWindow()
        {
            InitializeComponent();
        }

        public void SetupDialog(ModuleType targetModule)
        {
            _targetModule = targetModule;
            DialogResult = false;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Half the main window's current size, e.g. a main window 1000 wide and 800 high gives
            // a dialog 500 wide and 400 high.
            Height = System.Windows.Application.Current.MainWindow.ActualHeight * 0.5;
            Width = System.Windows.Application.Current.MainWindow.ActualWidth * 0.5;
            var vm = Ioc.Default.GetService<MainViewModel>()!;
            _api = vm.Api;
            _projectConfig = vm.ProjectConfig;
            Header = vm.ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName + " Selector";
            QuestionTitle.Text = "Select " + vm.ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName;
            ConfirmButton.LabelPt1  = "Add To " + vm.ProjectConfig.DeploymentUnit.Settings.ModuleSettings.PluralName;
            // The create button shows only when the target module's config allows creating from
            // the selector and the current user may create deployment units.
            CreateDeployUnitButton.Visibility =
                vm.ProjectConfig.DeploymentUnit.ModuleConfig[(int)_targetModule].CreateNewDeployUnitsOnSelector && _api.User.CanCreate(ModuleType.DeploymentUnits)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            BuildGridColumns(vm.ProjectConfig);
            GetDeploymentUnitList();
        }
        public void Reset(List<int>? ids)
        {
            _ids = ids;
            IsBusy.IsBusy = false;
            DialogResult = false;
        }
        /// <summary>
        /// The load is started without awaiting, so the caller returns at once; the busy flag set
        /// here is cleared by the task once the list is in the grid.
        /// </summary>
        private void GetDeploymentUnitList()
        {
            IsBusy.IsBusy = true;
            GetDeploymentUnitListTask().FireAndForgetSafeAsync();
            
        }
        private async Task GetDeploymentUnitListTask()
        {
            var list = await _api.DeploymentUnits.Filters.ByTargetModuleAsync((int)_targetModule);
            DeployUnitSelectorGrid.ItemsSource = list;
            IsBusy.IsBusy = false;
        }

        
        private void NewDeployUnit_OnButtonClick(object sender, EventArgs e)
        {
            IsBusy.IsBusy = true;
            NewDeployUnitTask().FireAndForgetSafeAsync();
        }


        /// <summary>
        /// Needs both ids from Reset and a selected row; the API call starts only when the
        /// selection is a DeploymentUnitsList, whose Id names the target unit.
        /// </summary>
        private void AddToDeployUnit_Click(object? sender, EventArgs e)
        {
            if (_ids == null || _ids.Count == 0)
            {
                System.Windows.MessageBox.Show("No Ids provided to add to " + _projectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName);
                return;
            }
            if (DeployUnitSelectorGrid.SelectedItem is DeploymentUnitsList deployUnit)
            {
                IsBusy.IsBusy = true;
                AddToDeployUnitTask(deployUnit.Id).FireAndForgetSafeAsync();
            }
            else
            {
                System.Windows.MessageBox.Show("No " + _projectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName + " Selected");
            }
        }
        private async Task AddToDeployUnitTask(int duId)
        {
            LastResult = await _api.DeploymentUnits.AddItemsAsync(duId, _ids!, (int)_targetModule);
            IsBusy.IsBusy = false;
            DialogResult = true;
            Close();
        }
        private void Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Reload_OnButtonClick(object? sender, EventArgs e)
        {
            GetDeploymentUnitList();
        }

        #region New Deployment Unit

        /// <summary>
        /// Runs the create flow: the modal NewItemWindow collects the fields, the API creates the
        /// unit, the grid is reloaded, and the stored ids are added to the new unit, which closes
        /// this window with DialogResult true.
        /// </summary>
        protected async Task NewDeployUnitTask()
        {
            if (_newItemWindow == null || _newItemWindow.IsEnabled == false)
            {
                _newItemWindow = new NewItemWindow(_projectConfig, ModuleType.DeploymentUnits);
            }
            if (_newItemWindow.IsEnabled)
            {
                _newItemWindow.Reset(null);
                _newItemWindow.ShowDialog();
            }
            else
            {
                return;
            }

            // A null or false result means nothing was confirmed, so the busy flag is cleared and
            // no unit is created.
            if (_newItemWindow.DialogResult == null || _newItemWindow.DialogResult == false)
            {
                IsBusy.IsBusy = false;
                return;
            }

            var newDuDto = _newItemWindow.GetItemItemDto(new NewDeploymentUnit());
            var newDu = await _api.DeploymentUnits.Crud.CreateAsync(newDuDto);
            // The details window is requested through the weak reference messenger, so whichever
            // recipient handles OpenDetailsWindowMsg opens it.
            if (_newItemWindow.OpenDetailsInNewWindow)
            {
                WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(ModuleType.DeploymentUnits, newDu.Id));
            }

            await GetDeploymentUnitListTask();
            await AddToDeployUnitTask(newDu.Id);
            IsBusy.IsBusy = false;
        }

        #endregion


        #region Load

        public void BuildGridColumns(ProjectSettings? projectConfig)
        {
            if (_gridConfigLoaded)
            {
                return;
            }
            // Column names come from the target module's config as a comma-separated list,
            // defaulting to Title, Process, SubProcess and Status when blank.
            var selectedList = projectConfig!.DeploymentUnit.ModuleConfig[(int)_targetModule].DeployUnitSelectorGridColumns;
            if (string.IsNullOrWhiteSpace(selectedList))
            {
                selectedList = "Title, Process, SubProcess, Status";
            }
            // Names are trimmed, lower-cased and deduplicated, then each is matched
            // case-insensitively against the deployment unit grid columns, taking only the first
            // match; unmatched names use up no order number. For example "Title, status ,TITLE"
            // gives title and status with display orders 0 and 1.
            var selected = selectedList.Split(',').Select(i => i.Trim().ToLower()).Distinct().ToList();
            var displayOrder = 0;
            var columnSettings = new List<MainGridColumnSetting>();
            foreach (var i in selected)
            {
                foreach (var ms in projectConfig.DeploymentUnit.Settings.GridColumns)
                {
                    if (ms.MsInternalName.ToLower() != i) continue;

                    var newItem = ms.ShallowCopy();
                    newItem.IsVisibleGrid = true;
                    newItem.DisplayOrderGrid = displayOrder;
                    columnSettings.Add(newItem);
                    displayOrder++;
                    break;
                }
            }
            BuildGridColumnsInternal(columnSettings);
            _gridConfigLoaded = true;
        }
        /// <summary>
        /// Adds one grid column per visible setting, in list order, each bound by name to a
        /// property of the grid's rows.
        /// </summary>
        public void BuildGridColumnsInternal(List<MainGridColumnSetting> items)
        {
            foreach (var col in items)
            {
                if (!col.IsVisibleGrid) continue; //This should never happen as this is a builder for the visible columns
                var bindingPath = col.MsInternalName;
                // User list columns and the createdby column bind to the name with DisplayName
                // appended, e.g. CreatedBy binds to CreatedByDisplayName.
                if (col.MsControlType.ToLower() == "userlist")
                {
                    bindingPath += "DisplayName";
                }

                if (col.MsInternalName.ToLower() == "createdby")
                {
                    bindingPath += "DisplayName";
                }
                var newColumn = new GridViewDataColumn()
                {
                    Header = col.DisplayName,
                    DataMemberBinding = new Binding(bindingPath)
                };
                // These id columns are matched by exact case and are never added to the grid, even
                // when listed in the config.
                if (col.MsInternalName == "AppId" ||
                    col.MsInternalName == "MigrationId" ||
                    col.MsInternalName == "DeviceId" ||
                    col.MsInternalName == "DeployUnitId" ||
                    col.MsInternalName == "MailId" ||
                    col.MsInternalName == "BespokeId" ||
                    col.MsInternalName == "DefectId" ||
                    col.MsInternalName == "ContactId"
                   )
                {
                    continue;
                }

                // Known control types set the column's data type, and datetime also takes the
                // setting's format string; any other type leaves DataType unset.
                switch (col.MsControlType.ToLower())
                {
                    case "datetime":
                        newColumn.DataType = typeof(DateTime);
                        newColumn.DataFormatString = col.FormatString;
                        break;
                    case "bool":
                        newColumn.DataType = typeof(bool);
                        break;
                    case "decimal":
                        newColumn.DataType = typeof(decimal);
                        break;
                    case "int":
                        newColumn.DataType = typeof(int);
                        break;
                    case "long":
                        newColumn.DataType = typeof(long);
                        break;
                }
                DeployUnitSelectorGrid.Columns.Add(newColumn);
            }
        }
        #endregion
    }
}
