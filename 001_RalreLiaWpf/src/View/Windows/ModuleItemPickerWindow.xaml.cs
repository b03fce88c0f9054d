/*
 * A Telerik dialog lets the user pick one or more records of a single module from a grid, or
 * create a new record and return that instead. It is set up either by the parameterised
 * constructor or by the parameterless one followed by LoadFromUIButton; both build the grid
 * columns from the module's entry in ProjectConfig.Core. Rows are loaded only through
 * GetGridDataTask, which the reload, all-items, process, blueprint and ReloadGridData paths all
 * call. Closing through CloseOk or the new-item path leaves the result in SelectedItem,
 * SelectedItems, DialogResult and, in link mode, FollowUpLinkModule for the caller to read after
 * the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Bespoke;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.ViewModel;
using RalreLia.Wpf.ViewModel.Applications;
using RalreLia.Wpf.ViewModel.Bespoke;
using RalreLia.Wpf.ViewModel.Defects;
using RalreLia.Wpf.ViewModel.DeploymentUnits;
using RalreLia.Wpf.ViewModel.Devices;
using RalreLia.Wpf.ViewModel.Mailboxes;
using RalreLia.Wpf.ViewModel.UserMigrations;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.View.Windows
{
    public partial class ModuleItemPickerWindow
    {
        // define a postSearch parameter for the grid
        private readonly string _postSearchText = "";
        /// <summary>
        /// Created on first use and then reused, so the Closed handler is attached only once and
        /// each later click only resets the same window.
        /// </summary>
        private NewItemWindow? _newItemWindow;
        /// <summary>
        /// Set once AttachBlueprintStyleFromModule has run, so both setup paths can call it without
        /// repeating its resource changes.
        /// </summary>
        private bool blueprintMenuLoaded;
        /// <summary>
        /// Passed to every filter call in GetGridDataTask and read by BuildGridColumns to decide
        /// whether the Status column is added.
        /// </summary>
        public GridViewExtensions GridViewExtensions { get; set; }
        /// <summary>
        /// Read by callers after the dialog closes; CloseOk takes it from the grid's current item,
        /// and the new-item path sets it to the freshly created record.
        /// </summary>
        public IModuleBase? SelectedItem { get; set; }
        /// <summary>
        /// A new list is built on every CloseOk, holding every selected row, so with Extended
        /// selection it can hold more than SelectedItem.
        /// </summary>
        public List<IModuleBase>? SelectedItems { get; set; }
        /// <summary>
        /// Stays Invalid unless one of the link split button's menu items closed the dialog, in
        /// which case it holds the module parsed from that item.
        /// </summary>
        public ModuleType FollowUpLinkModule = ModuleType.Invalid;
        /// <summary>
        /// Its numeric value is used as the index into ProjectConfig.Core for columns, process menu
        /// and plural name, and it picks the API branch in GetGridDataTask and the view model in
        /// NewItemWindowOnClosed.
        /// </summary>
        public ModuleType Module;
        /// <summary>
        /// Size is taken from the main window's ActualHeight and ActualWidth at construction time,
        /// so a main window of 1000 by 800 gives a 700 by 560 picker. Module is assigned before the
        /// ProjectConfig.Core lookups that index by it.
        /// </summary>
        public ModuleItemPickerWindow(ModuleType moduleType, string header, string infoText, string selectLabel, string newItemLabel, bool showNewItemBtn, bool selectMany, GridViewExtensions? gridViewExtensions = null)
        {
            InitializeComponent();
            // we want a simple window based on 70% of main window size
            Height = Application.Current.MainWindow.ActualHeight * 0.7;
            Width = Application.Current.MainWindow.ActualWidth * 0.7;
            AttachBlueprintStyleFromModule();
            Module = moduleType;
            Header = header;
            InfoTextBlock.Text = infoText;
            // An empty or whitespace info text collapses the block, so it takes no space in the
            // layout.
            InfoTextBlock.Visibility = string.IsNullOrWhiteSpace(infoText) ? Visibility.Collapsed : Visibility.Visible;
            SelectItemButton.LabelPt1 = selectLabel;
            NewItemButton.LabelPt1 = newItemLabel;
            NewItemButton.Visibility = showNewItemBtn ? Visibility.Visible : Visibility.Collapsed;
            // Extended lets the user select several rows, which CloseOk copies into SelectedItems;
            // Single limits the selection to one row.
            PrimaryGrid.SelectionMode = selectMany ? SelectionMode.Extended : SelectionMode.Single;
            // grab grid columns, we need to create different columns on the fly for this item window
            var primaryGridColumnSettings = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)Module].GridColumns;
            BuildGridColumns(primaryGridColumnSettings);
            // A caller-supplied instance replaces whatever BuildGridColumns may have created on
            // the line above; later data loads use this one.
            GridViewExtensions = gridViewExtensions ?? new GridViewExtensions();
            ProcessDropDownMenu.ItemsSource = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)Module].ProcessMenu;
            // The second label part of the all-items button shows the module's plural name from
            // its settings.
            AllItemButton.LabelPt2 = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)Module].ModuleSettings.PluralName;
        }
        /// <summary>
        /// Only builds the XAML; the window is not usable as a picker until LoadFromUIButton sets
        /// Module, columns and menus.
        /// </summary>
        public ModuleItemPickerWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Reads the button's UserInputControlArgs as option pairs: "Module" chooses the module by
        /// name and "Multiple" chooses multi-selection. Only when the module passes the core check
        /// below does the rest mirror the parameterised constructor, with fixed labels and the info
        /// text and new-item button hidden.
        /// </summary>
        public void LoadFromUIButton(Shared.Project.Registry.MsButton msButton)
        {
            AttachBlueprintStyleFromModule();
            List<CustomFieldOptionProperty> options = CustomFormTools.ParseOptions(msButton.UserInputControlArgs);
            var modStr = CustomFormTools.GetStringOption("Module", options);
            var isMulti = CustomFormTools.GetBoolOption("Multiple", options);
            var parsedModuleType = ModuleTypeHelper.GetModuleType(modStr);
            // The close is requested when the module is not one of the core set, and the setup
            // below is skipped for that module value.
            if (!ModuleTypeHelper.IsCoreEightModule(parsedModuleType))
            {
                DialogResult = false;
                Close();
                return;
            }
            // we want a simple window based on 70% of main window size
            Height = Application.Current.MainWindow.ActualHeight * 0.7;
            Width = Application.Current.MainWindow.ActualWidth * 0.7;
            Module = parsedModuleType;
            // The user-input label wins when it has text; otherwise the button's own label becomes
            // the header.
            Header = string.IsNullOrWhiteSpace(msButton.UserInputLabel) ? msButton.ButtonLabel : msButton.UserInputLabel;
            SelectItemButton.LabelPt1 = "Select";
            InfoTextBlock.Visibility = Visibility.Collapsed;
            NewItemButton.Visibility = Visibility.Collapsed;
            // A fresh instance is assigned before BuildGridColumns, so the Status column decision
            // comes from a default GridViewExtensions rather than a caller's one.
            GridViewExtensions = new GridViewExtensions();
            PrimaryGrid.SelectionMode = isMulti ? SelectionMode.Extended : SelectionMode.Single;
            // grab grid columns, we need to create different columns on the fly for this item window
            var primaryGridColumnSettings = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)Module].GridColumns;
            BuildGridColumns(primaryGridColumnSettings);
            ProcessDropDownMenu.ItemsSource = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)Module].ProcessMenu;
            AllItemButton.LabelPt2 = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)Module].ModuleSettings.PluralName;
        }
        private void SelectItem_Click(object sender, EventArgs e)
        {
            CloseOk();
        }
        /// <summary>
        /// Takes the grid's current item as the primary result and copies every selected row into
        /// SelectedItems. DialogResult is true only when a current item exists, so closing with
        /// nothing selected reports false with an empty list.
        /// </summary>
        private void CloseOk()
        {
            // Cleared first, so a result from an earlier close does not survive when the grid has
            // no current item or it is not an IModuleBase.
            SelectedItem = null;
            if (PrimaryGrid.SelectedItem is IModuleBase item)
            {
                SelectedItem = item;
            }
            // attempt to fill SelectedItems with all relevant items selected
            SelectedItems = [];
            foreach (var itemSelected in PrimaryGrid.SelectedItems)
            {
                // A hard cast: a selected row that is not an IModuleBase throws
                // InvalidCastException here, before DialogResult is set.
                SelectedItems.Add((IModuleBase)itemSelected);
            }

            DialogResult = SelectedItem is not null;
            Close();
        }
        private void Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = false;
            Close();
        }
        /// <summary>
        /// Adds a Visibility setter to the window's BlueprintMenuStyle, bound to "IsVisible[0]"
        /// through BoolToVisibilityConverter, and replaces the VisualTree of BlueprintMenuTemplate
        /// with the one from UIHelper. The template resource must exist: if TryFindResource returns
        /// null, the assignment throws before the guard flag is set.
        /// </summary>
        private void AttachBlueprintStyleFromModule()
        {
            // The Visibility setter is added to this window's own Style, so this guard stops the
            // same setter being added again each time it is called on this window.
            if (blueprintMenuLoaded)
            {
                return;
            }
            if (TryFindResource("BlueprintMenuStyle") is Style assignedStyle && assignedStyle is not null)
            {
                assignedStyle.Setters.Add(new Setter(VisibilityProperty, new System.Windows.Data.Binding("IsVisible[0]") { Converter = new Assets.ValueConverters.BoolToVisibilityConverter() }));
            }
            ((HierarchicalDataTemplate)TryFindResource("BlueprintMenuTemplate")).VisualTree = UIHelper.GetBlueprintMenuTemplate();
            blueprintMenuLoaded = true;
        }
        /// <summary>
        /// Rebuilds the columns from scratch: an Id column first, an optional Status column second,
        /// then one column for each visible configured entry, in configuration order. Control-type
        /// checks are case-insensitive through ToLower, while the link-id checks below compare
        /// exact names.
        /// </summary>
        public void BuildGridColumns(List<Shared.Settings.ModuleParts.MainGridColumnSetting> items)
        {
            PrimaryGrid.Columns.Clear();
            var idColumn = new GridViewDataColumn
            {
                Header = "Id",
                DataMemberBinding = new System.Windows.Data.Binding("Id"),
                DataType = typeof(int),
                CellStyle = FindResource("IdColumnStyle") as Style
            };
            // The Id column carries a count aggregate, so the grid can show the number of rows,
            // formatted with a leading space.
            idColumn.AggregateFunctions.Add(new CountFunction { ResultFormatString = " {0}" });
            PrimaryGrid.Columns.Add(idColumn);

            // check for APP status
            GridViewExtensions ??= new GridViewExtensions();
            // The Status column binds AppStatus and takes its cell look from the
            // ConditionalStyleSelector resource; it only appears when pending display is switched
            // on.
            if (GridViewExtensions.AppPendingQueue.ShowPending)
            {
                var col7 = new GridViewDataColumn();
                col7.Header = "Status";
                col7.DataMemberBinding = new System.Windows.Data.Binding("AppStatus");
                col7.CellStyleSelector = (FindResource("AppProcessStatusCellStyleSelector") as ConditionalStyleSelector)!;
                PrimaryGrid.Columns.Add(col7);
            }

            foreach (var item in items)
            {
                // ex: we need certain things to be visible in grid
                if (!item.IsVisibleGrid)
                {
                    continue;
                }
                // ex: handle internalNames that are internal to this class but are called otherwise
                var internalName = item.MsInternalName;
                if (item.MsControlType.ToLower() == "userlist")
                {
                    internalName += "DisplayName";
                }
                if (item.MsInternalName.ToLower() == "createdby")
                {
                    internalName += "DisplayName";
                }
                // we don't want these columns
                if (item.MsControlType.ToLower() == "fonticon")
                {
                    continue;
                }
                var col = new GridViewDataColumn();
                col.Header = item.DisplayName;
                col.DataMemberBinding = new System.Windows.Data.Binding(internalName);
                // These don't need Ids or special types, just links
                if (item.MsInternalName == "AppId"
                    || item.MsInternalName == "MigrationId"
                    || item.MsInternalName == "DeviceId"
                    || item.MsInternalName == "DeployUnitId"
                    || item.MsInternalName == "MailId"
                    || item.MsInternalName == "BespokeId"
                    || item.MsInternalName == "DefectId"
                    || item.MsInternalName == "ContactId")
                {
                    continue;
                }
                // Only these five control types get a DataType, and only datetime uses
                // FormatString; any other control type leaves the column untyped, bound by path
                // only.
                switch (item.MsControlType.ToLower())
                {
                    case "datetime":
                        col.DataType = typeof(DateTime);
                        col.DataFormatString = item.FormatString;
                        break;
                    case "bool":
                        col.DataType = typeof(bool);
                        break;
                    case "decimal":
                        col.DataType = typeof(decimal);
                        break;
                    case "int":
                        col.DataType = typeof(int);
                        break;
                    case "long":
                        col.DataType = typeof(long);
                        break;
                }
                PrimaryGrid.Columns.Add(col);
            }
        }
        /// <summary>
        /// Writes _postSearchText into the search box and then detaches itself, so it acts on one
        /// data load only and later loads leave the search box alone.
        /// </summary>
        private void PrimaryGrid_OnDataLoaded(object sender, EventArgs e)
        {
            // apply filter after data reloaded
            (GridTools.GridSearchBox).Text = _postSearchText;
            // clear handler
            PrimaryGrid.DataLoaded -= PrimaryGrid_OnDataLoaded;
        }
        /// <summary>
        /// Reset clears the reused window before each show. The ShowDialog result is discarded
        /// because the outcome is handled in NewItemWindowOnClosed.
        /// </summary>
        private void CreateNewItem_Click(object? sender, EventArgs e)
        {
            if (_newItemWindow is null)
            {
                _newItemWindow = new NewItemWindow(Ioc.Default.GetService<MainViewModel>().ProjectConfig, Module);
                _newItemWindow.Closed += NewItemWindowOnClosed;
            }
            _newItemWindow.Reset();
            _ = _newItemWindow.ShowDialog();
        }
        /// <summary>
        /// Runs when the new-item window closes; cancelling or leaving its DialogResult unset
        /// returns and keeps the picker open. On success each module's grid view model creates the
        /// record from the window's input, and the record is then fetched by its new id as
        /// SelectedItem. That result closes the picker, optionally asking for a details window too.
        /// </summary>
        private async void NewItemWindowOnClosed(object? sender, WindowClosedEventArgs e)
        {
            if (_newItemWindow.DialogResult is null || _newItemWindow.DialogResult.Value is false)
            {
                return;
            }
            SelectedItem = null;
            // block the primary grid
            PrimaryGrid.IsBusy = true;
            int newId;
            // Each case calls CreateInstance and then GetInstanceBase on the same view model, with
            // the details type for that module, so newId is always assigned before it is used
            // after the switch.
            switch (Module)
            {
                case ModuleType.Applications:
                    newId = await Ioc.Default.GetService<ApplicationGridViewModel>().CreateInstance(_newItemWindow);
                    SelectedItem = await Ioc.Default.GetService<ApplicationGridViewModel>().GetInstanceBase<ApplicationDetails>(newId);
                    break;
                case ModuleType.UserMigrations:
                    newId = await Ioc.Default.GetService<UserMigrationGridViewModel>().CreateInstance(_newItemWindow);
                    SelectedItem = await Ioc.Default.GetService<UserMigrationGridViewModel>().GetInstanceBase<UserMigrationDetails>(newId);
                    break;
                case ModuleType.Devices:
                    newId = await Ioc.Default.GetService<DeviceGridViewModel>().CreateInstance(_newItemWindow);
                    SelectedItem = await Ioc.Default.GetService<DeviceGridViewModel>().GetInstanceBase<DeviceDetails>(newId);
                    break;
                case ModuleType.Mailboxes:
                    newId = await Ioc.Default.GetService<MailboxGridViewModel>().CreateInstance(_newItemWindow);
                    SelectedItem = await Ioc.Default.GetService<MailboxGridViewModel>().GetInstanceBase<MailboxDetails>(newId);
                    break;
                case ModuleType.BespokeModule:
                    newId = await Ioc.Default.GetService<BespokeGridViewModel>().CreateInstance(_newItemWindow);
                    SelectedItem = await Ioc.Default.GetService<BespokeGridViewModel>().GetInstanceBase<BespokeMigrationDetails>(newId);
                    break;
                case ModuleType.DeploymentUnits:
                    newId = await Ioc.Default.GetService<DeploymentUnitGridViewModel>().CreateInstance(_newItemWindow);
                    SelectedItem = await Ioc.Default.GetService<DeploymentUnitGridViewModel>().GetInstanceBase<DeploymentUnitDetails>(newId);
                    break;
                case ModuleType.Defects:
                    newId = await Ioc.Default.GetService<DefectsGridViewModel>().CreateInstance(_newItemWindow);
                    SelectedItem = await Ioc.Default.GetService<DefectsGridViewModel>().GetInstanceBase<Shared.Modules.Defects.DefectDetails>(newId);
                    break;
                // A module without a case here leaves the picker open and returns without creating
                // anything.
                default:
                    PrimaryGrid.IsBusy = false;
                    return;
            }
            PrimaryGrid.IsBusy = false;
            // The dialog reports success only if fetching the new id returned a record.
            DialogResult = SelectedItem is not null;
            if (_newItemWindow.OpenDetailsInNewWindow)
            {
                // Sends the module and new id over the weak-reference messenger so a recipient can
                // open the record's details, independent of this picker closing.
                _ = WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(Module, newId));
            }
            Close();
        }
        /// <summary>
        /// Switches the dialog to link mode by hiding the plain select button and showing the split
        /// button. Each of the five link targets starts visible only if that module is visible in
        /// the project settings. Up to two modules are then hidden, for example hideModule1 Devices
        /// and hideModule2 Invalid collapse only the devices entry.
        /// </summary>
        public void SetupLinkSplitButton(Shared.Settings.ProjectSettings projectConfig, ModuleType hideModule1, ModuleType hideModule2)
        {
            SelectItemButton.Visibility = Visibility.Collapsed;
            LinksSplitButton.Visibility = Visibility.Visible;
            // default visibility based upon IsVisible for each module
            AddLinksToAppsBtn.Visibility = projectConfig.Core[(int)ModuleType.Applications].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToUsersBtn.Visibility = projectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToDevicesBtn.Visibility = projectConfig.Core[(int)ModuleType.Devices].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToMailBtn.Visibility = projectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToBespokeBtn.Visibility = projectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            // not doing all modules at this time...
            switch (hideModule1)
            {
                case ModuleType.Applications:
                    AddLinksToAppsBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.UserMigrations:
                    AddLinksToUsersBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.Devices:
                    AddLinksToDevicesBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.Mailboxes:
                    AddLinksToMailBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.BespokeModule:
                    AddLinksToBespokeBtn.Visibility = Visibility.Collapsed;
                    break;
            }
            switch (hideModule2)
            {
                case ModuleType.Applications:
                    AddLinksToAppsBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.UserMigrations:
                    AddLinksToUsersBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.Devices:
                    AddLinksToDevicesBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.Mailboxes:
                    AddLinksToMailBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.BespokeModule:
                    AddLinksToBespokeBtn.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// The default part of the split button resets the follow-up to Invalid, so a value from an
        /// earlier close is not reported again.
        /// </summary>
        private void LinkDefault_OnClick(object sender, RoutedEventArgs e)
        {
            FollowUpLinkModule = ModuleType.Invalid;
            CloseOk();
        }
        private void LinkButton_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The event source must be a RadMenuItem with a non-null CommandParameter, otherwise
            // the cast or ToString throws before the dialog closes.
            var button = (RadMenuItem)e.Source;
            var commandParameter = button.CommandParameter.ToString();
            // CommandParameter holds a ModuleType name from the XAML ("Invalid" for no follow-up).
            // If parsing fails, TryParse writes the default value 0, not Invalid, so the XAML
            // names must match enum members.
            _ = Enum.TryParse(commandParameter, out FollowUpLinkModule);
            CloseOk();
        }
        #region Public API
        public void ClearSearchText()
        {
            GridTools.GridSearchBox.Text = "";
        }
        /// <summary>
        /// Only writes the search box text; it does not reload data.
        /// </summary>
        public void SetSearchText(string search)
        {
            GridTools.GridSearchBox.Text = search;
        }
        /// <summary>
        /// Starts an All-filter load and returns without waiting; the given text is written back
        /// into the search box once the new rows are in place.
        /// </summary>
        public void ReloadGridData(string postSearchText = "")
        {
            _ = GetGridDataTask(postSearchText).FireAndForgetSafeAsync();
        }
        #endregion

        #region Item Grid Reload

        /// <summary>
        /// Reloads with the All filter and no search text to restore, so any process or blueprint
        /// filter is dropped.
        /// </summary>
        private void ReloadGrid_Click(object sender, EventArgs e)
        {
            _ = GetGridDataTask().FireAndForgetSafeAsync();
        }
        private void AllItemsButtonClick(object sender, EventArgs e)
        {
            _ = GetGridDataTask().FireAndForgetSafeAsync();
        }
        /// <summary>
        /// The clicked menu item's CommandParameter must be a settings MenuItem; any other item is
        /// ignored. The search text typed now is passed along so the load can put it back after the
        /// filter is applied.
        /// </summary>
        private void ProcessFilterButtonClick(object sender, RadRoutedEventArgs e)
        {
            if ((e.OriginalSource as RadMenuItem)?.CommandParameter is not Shared.Settings.Menus.MenuItem obj)
            {
                return;
            }

            // get the search text, and pass into GetTask function to reset search textbox after filters applied
            var postSearchText = GridTools.GridSearchBox.Text;
            // Filter types are compared as exact lowercase strings; any value other than "process"
            // or "subprocess" starts no load.
            if (obj.MenuFilterType == "process")
            {
                _ = GetGridDataTask(FilterType.ByProcessId, obj.MenuFilterId, postSearchText).FireAndForgetSafeAsync();
            }
            if (obj.MenuFilterType == "subprocess")
            {
                _ = GetGridDataTask(FilterType.BySubProcessId, obj.MenuFilterId, postSearchText).FireAndForgetSafeAsync();
            }
        }
        /// <summary>
        /// A blueprint node loads by blueprint id, any other node by blueprint folder id. Unlike
        /// the process filter, no search text is carried over, so the load ends with no search text
        /// to restore.
        /// </summary>
        private void BlueprintFilterButtonClick(object sender, RadRoutedEventArgs e)
        {
            var model = (e.OriginalSource as RadMenuItem)?.CommandParameter as Shared.Project.Blueprints.BlueprintTreeItem;
            if (model is null)
            {
                return;
            }
            if (model.IsBlueprint)
            {
                // this is a blueprint
                _ = GetGridDataTask(FilterType.ByBlueprintId, model.ItemId).FireAndForgetSafeAsync();
            }
            if (!model.IsBlueprint)
            {
                // this is a folder
                _ = GetGridDataTask(FilterType.ByBlueprintFolderId, model.ItemId).FireAndForgetSafeAsync();
            }
        }
        /// <summary>
        /// All ignores the id argument; each other value selects the matching Filters method, which
        /// receives the id.
        /// </summary>
        internal enum FilterType
        {
            All = 0,
            ByBlueprintFolderId,
            ByBlueprintId,
            ByProcessId,
            BySubProcessId
        }
        /// <summary>
        /// Shorthand for loading every record of the module; the id is unused for All, so 0 is
        /// passed.
        /// </summary>
        internal async Task GetGridDataTask(string postSearchText = "")
        {
            await GetGridDataTask(FilterType.All, 0, postSearchText);
        }
        /// <summary>
        /// Marks the grid busy, fills the search box with a placeholder, then awaits the module's
        /// filter call chosen by filter and sets the result as ItemsSource. Finally it restores the
        /// search text and clears the busy flag. A module with no case keeps its old rows, and an
        /// undefined filter value throws ArgumentOutOfRangeException before ItemsSource changes.
        /// </summary>
        internal async Task GetGridDataTask(FilterType filter, int id, string postSearchText = "")
        {
            PrimaryGrid.IsBusy = true;
            // set grid search text to falsy value to ensure when we update our item source the entire grid's filter/sort list doesn't carry over into our new data source
            GridTools.GridSearchBox.Text = "%%%%%%%%";
            var mainViewModel = Ioc.Default.GetService<MainViewModel>();
            var api = mainViewModel.Api;
            // Every case below has the same shape: the switch expression selects the method on
            // that module's Filters object, always passing GridViewExtensions, and the id for
            // every filter except All.
            switch (Module)
            {
                case ModuleType.Applications:
                    var applicationsList = filter switch
                    {
                        FilterType.All => await api.Applications.Filters.AllAsync(GridViewExtensions),
                        FilterType.ByBlueprintFolderId => await api.Applications.Filters.ByBlueprintFolderIdAsync(id, GridViewExtensions),
                        FilterType.ByBlueprintId => await api.Applications.Filters.ByBlueprintIdAsync(id, GridViewExtensions),
                        FilterType.ByProcessId => await api.Applications.Filters.ByProcessIdAsync(id, GridViewExtensions),
                        FilterType.BySubProcessId => await api.Applications.Filters.BySubProcessIdAsync(id, GridViewExtensions),
                        _ => throw new ArgumentOutOfRangeException(nameof(filter), filter, null)
                    };
                    PrimaryGrid.ItemsSource = applicationsList;
                    break;
                case ModuleType.UserMigrations:
                    var usersList = filter switch
                    {
                        FilterType.All => await api.UserMigrations.Filters.AllAsync(GridViewExtensions),
                        FilterType.ByBlueprintFolderId => await api.UserMigrations.Filters.ByBlueprintFolderIdAsync(id, GridViewExtensions),
                        FilterType.ByBlueprintId => await api.UserMigrations.Filters.ByBlueprintIdAsync(id, GridViewExtensions),
                        FilterType.ByProcessId => await api.UserMigrations.Filters.ByProcessIdAsync(id, GridViewExtensions),
                        FilterType.BySubProcessId => await api.UserMigrations.Filters.BySubProcessIdAsync(id, GridViewExtensions),
                        _ => throw new ArgumentOutOfRangeException(nameof(filter), filter, null)
                    };
                    PrimaryGrid.ItemsSource = usersList;
                    break;
                case ModuleType.Devices:
                    var devicesList = filter switch
                    {
                        FilterType.All => await api.Devices.Filters.AllAsync(GridViewExtensions),
                        FilterType.ByBlueprintFolderId => await api.Devices.Filters.ByBlueprintFolderIdAsync(id, GridViewExtensions),
                        FilterType.ByBlueprintId => await api.Devices.Filters.ByBlueprintIdAsync(id, GridViewExtensions),
                        FilterType.ByProcessId => await api.Devices.Filters.ByProcessIdAsync(id, GridViewExtensions),
                        FilterType.BySubProcessId => await api.Devices.Filters.BySubProcessIdAsync(id, GridViewExtensions),
                        _ => throw new ArgumentOutOfRangeException(nameof(filter), filter, null)
                    };
                    PrimaryGrid.ItemsSource = devicesList;
                    break;
                case ModuleType.Mailboxes:
                    var mailList = filter switch
                    {
                        FilterType.All => await api.Mailboxes.Filters.AllAsync(GridViewExtensions),
                        FilterType.ByBlueprintFolderId => await api.Mailboxes.Filters.ByBlueprintFolderIdAsync(id, GridViewExtensions),
                        FilterType.ByBlueprintId => await api.Mailboxes.Filters.ByBlueprintIdAsync(id, GridViewExtensions),
                        FilterType.ByProcessId => await api.Mailboxes.Filters.ByProcessIdAsync(id, GridViewExtensions),
                        FilterType.BySubProcessId => await api.Mailboxes.Filters.BySubProcessIdAsync(id, GridViewExtensions),
                        _ => throw new ArgumentOutOfRangeException(nameof(filter), filter, null)
                    };
                    PrimaryGrid.ItemsSource = mailList;
                    break;
                case ModuleType.BespokeModule:
                    var bespokeList = filter switch
                    {
                        FilterType.All => await api.Bespoke.Filters.AllAsync(GridViewExtensions),
                        FilterType.ByBlueprintFolderId => await api.Bespoke.Filters.ByBlueprintFolderIdAsync(id, GridViewExtensions),
                        FilterType.ByBlueprintId => await api.Bespoke.Filters.ByBlueprintIdAsync(id, GridViewExtensions),
                        FilterType.ByProcessId => await api.Bespoke.Filters.ByProcessIdAsync(id, GridViewExtensions),
                        FilterType.BySubProcessId => await api.Bespoke.Filters.BySubProcessIdAsync(id, GridViewExtensions),
                        _ => throw new ArgumentOutOfRangeException(nameof(filter), filter, null)
                    };
                    PrimaryGrid.ItemsSource = bespokeList;
                    break;
                case ModuleType.DeploymentUnits:
                    var deployList = filter switch
                    {
                        FilterType.All => await api.DeploymentUnits.Filters.AllAsync(GridViewExtensions),
                        FilterType.ByBlueprintFolderId => await api.DeploymentUnits.Filters.ByBlueprintFolderIdAsync(id, GridViewExtensions),
                        FilterType.ByBlueprintId => await api.DeploymentUnits.Filters.ByBlueprintIdAsync(id, GridViewExtensions),
                        FilterType.ByProcessId => await api.DeploymentUnits.Filters.ByProcessIdAsync(id, GridViewExtensions),
                        FilterType.BySubProcessId => await api.DeploymentUnits.Filters.BySubProcessIdAsync(id, GridViewExtensions),
                        _ => throw new ArgumentOutOfRangeException(nameof(filter), filter, null)
                    };
                    PrimaryGrid.ItemsSource = deployList;
                    break;
                case ModuleType.Defects:
                    var defectList = filter switch
                    {
                        FilterType.All => await api.Defects.Filters.AllAsync(GridViewExtensions),
                        FilterType.ByBlueprintFolderId => await api.Defects.Filters.ByBlueprintFolderIdAsync(id, GridViewExtensions),
                        FilterType.ByBlueprintId => await api.Defects.Filters.ByBlueprintIdAsync(id, GridViewExtensions),
                        FilterType.ByProcessId => await api.Defects.Filters.ByProcessIdAsync(id, GridViewExtensions),
                        FilterType.BySubProcessId => await api.Defects.Filters.BySubProcessIdAsync(id, GridViewExtensions),
                        _ => throw new ArgumentOutOfRangeException(nameof(filter), filter, null)
                    };
                    PrimaryGrid.ItemsSource = defectList;
                    break;
            }

            // restore the search text from a pre data change
            if (string.IsNullOrWhiteSpace(postSearchText))
            {
                GridTools.ClearSearchText();
            }
            GridTools.GridSearchBox.Text = postSearchText;
            // IsBusy is cleared only on this path; if an awaited filter call throws, the method
            // exits before reaching it.
            PrimaryGrid.IsBusy = false;
        }
        #endregion
    }
}
