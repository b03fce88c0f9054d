/*
 * Backs a grid's right-click menu for one module. InitialiseMenu reads the project settings and
 * API from the main view model, hides entries by the user's roles and the module settings, and
 * fills submenus for fields, forms, processes, teams, blueprints, deployment units and configured
 * buttons. Most click handlers then read the distinct ids of the selected grid rows and ask the
 * user to confirm or to fill in a dialog. They pass an async API call to
 * TaskUtilities.FireAndForgetAsync with IsBusy. When a call finishes, most of them raise
 * ReloadReportRequest with the server's message so the owning report can refresh. Most dialog
 * windows are kept in fields and reused across clicks.
 */
using System.Data;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Notes;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Shared.Assets;
using RalreLia.Wpf.Assets;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Assets.ValueConverters;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.CustomForms;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel;
using RalreLia.Shared.Project.Registry;
using Binding = System.Windows.Data.Binding;
using MessageBox = System.Windows.MessageBox;


namespace RalreLia.Wpf.View.Reporting.Support;

/// <summary>
/// Interaction logic for DataMiningModuleContextMenu.xaml
/// </summary>
public partial class DataMiningModuleContextMenu : RadMenuItem, IDisposable
{
    #region Dependency Properties

    /// <summary>
    /// Module whose rows the grid shows, stored as an int. It must be set before InitialiseMenu
    /// runs, because every settings lookup, id column name and API service below is chosen by this
    /// value.
    /// </summary>
    public static readonly DependencyProperty ModuleTypeIdProperty =
        DependencyProperty.Register("ModuleTypeId", typeof(int), typeof(DataMiningModuleContextMenu), new PropertyMetadata(0));

    public int ModuleTypeId
    {
        get => (int)GetValue(ModuleTypeIdProperty);
        set => SetValue(ModuleTypeIdProperty, value);
    }

    /// <summary>
    /// Enum view of ModuleTypeId, used for role lookups and typed API calls. It is cast on every
    /// read, so it follows later changes to the dependency property.
    /// </summary>
    private ModuleType ModuleType => (ModuleType)ModuleTypeId;

    /// <summary>
    /// Grid whose selected rows supply every id. Rows are read as DataRowView and indexed by id
    /// column name, so ids are found only when the selected items are DataRowView rows.
    /// </summary>
    public RadGridView GridView
    {
        get => (RadGridView)GetValue(GridViewProperty);
        set => SetValue(GridViewProperty, value);
    }

    public static readonly DependencyProperty GridViewProperty =
        DependencyProperty.Register("GridView", typeof(RadGridView), typeof(DataMiningModuleContextMenu), new PropertyMetadata(null));

    /// <summary>
    /// Busy indicator handed, with a status text, to each background task. AddLinksTask also sets
    /// and clears its IsBusy flag itself.
    /// </summary>
    public ObservableIsBusy IsBusy
    {
        get => (ObservableIsBusy)GetValue(IsBusyProperty);
        set => SetValue(IsBusyProperty, value);
    }

    public static readonly DependencyProperty IsBusyProperty =
        DependencyProperty.Register("IsBusy", typeof(ObservableIsBusy), typeof(DataMiningModuleContextMenu), new PropertyMetadata(null));

    #endregion

    #region Properties

    /// <summary>
    /// Filled by InitialiseMenu. The null! initialisers mean that a handler running before
    /// InitialiseMenu would dereference null.
    /// </summary>
    private ProjectSettings ProjectConfig { get; set; } = null!;
    private SettingsCollection ModuleConfig { get; set; } = null!;
    private Api.Api _api { get; set; } = null!;

    /// <summary>
    /// Apart from _addLinkTargetPicker, which AddLinksTask recreates on each call, these dialogs
    /// are created on first use with ??= and then reused. Each handler reloads or resets its dialog
    /// before showing it.
    /// </summary>
    private AddNoteWindow? _addNoteWindow;
    private GetUpdatePropertyWindow? _updatePropertyWindow;
    private CustomFormFilterOrUpdateWindow? _customFormFilterOrUpdateWindow;
    private ModuleItemPickerWindow? _addLinkTargetPicker;
    private RemoveLinksWindow? _removeLinksWindow;
    private DeployUnitSelectorWindow? _deployUnitSelectorWindow;
    private NewItemWindow? _newDefectWindow;
    private ItemSelectorWindow? _defectSelectorWindow;
    private NewItemWindow? _newTaskWindow;
    private ItemSelectorWindow? _taskSelectorWindow;
    private ScheduleSendEmailWindow? _scheduleSendEmailWindow;
    private ModuleItemPickerWindow? _userInputModuleItemsPicker;

    /// <summary>
    /// Builds only the XAML content. Settings, API access and the dynamic submenus come later from
    /// InitialiseMenu.
    /// </summary>
    public DataMiningModuleContextMenu()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Sets up the menu for the given grid; ModuleTypeId must already be set. Fields are filled
    /// first because the builders below and every click handler read them. MenuItemVisibility runs
    /// before the blueprint and deployment unit checks, because those Visibility tests depend on
    /// what it sets.
    /// </summary>
    public void InitialiseMenu(RadGridView gridView)
    {
        GridView = gridView;
        // Ioc.Default resolves the shared MainViewModel; the ! assumes it is registered.
        var vm = Ioc.Default.GetService<MainViewModel>()!;

        ProjectConfig = vm.ProjectConfig;
        ModuleConfig = vm.ProjectConfig.Core[ModuleTypeId];
        _api = vm.Api;

        // The menu's header and icon come from the module's own settings, such as its plural name.
        Header = vm.ProjectConfig.Core[ModuleTypeId].ModuleSettings.PluralName;
        Icon = vm.ProjectConfig.Core[ModuleTypeId].ModuleSettings.FontIcon;

        MenuItemVisibility(vm.Api.User, vm.ProjectConfig);

        // The process and team submenus bind to collections prepared in the module settings rather
        // than built here.
        MoveProcessMenuItem.ItemsSource = ModuleConfig.ProcessMenu;

        TeamsMenuItem.ItemsSource = ModuleConfig.SetTeamMemberMenu;

        BuildUpdateableFieldsMenuItems(vm.ProjectConfig.Core[ModuleTypeId]);
        BuildCustomFormsMenuItems(vm.ProjectConfig.Core[ModuleTypeId]);

        // Blueprint entries are built only when the submenu is still visible after the
        // write-access and module checks.
        if (BlueprintsMenuItem.Visibility == Visibility.Visible)
            BuildBlueprintMenuItems();

        if (DeploymentUnitsMenuItem.Visibility == Visibility.Visible)
            BuildDeploymentUnitMenuItems(vm.ProjectConfig);

        // Configured buttons come last. BuildCustomButtons removes earlier entries tagged
        // CustomButton before it inserts the new ones.
        BuildCustomButtons(vm.Api.User, vm);

    }

    /// <summary>
    /// Opens details for one to five selected items. The CommandParameter of the clicked item
    /// chooses tabs or windows, and the request goes out as a message to whichever view has
    /// registered for it. Any other parameter value does nothing.
    /// </summary>
    private void PopOpen_OnClick(object sender, RoutedEventArgs e)
    {
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            MessageBox.Show("No rows selected");
            return;
        }

        // The limit counts distinct ids, so several rows of one item count once; seven distinct
        // ids stop here.
        if (ids.Count > 5)
        {
            MessageBox.Show("Too many items selected. Max 5.");
            return;
        }

        // OriginalSource is read instead of sender, because the routed Click can arrive from a
        // nested item whose CommandParameter holds the open type.
        var openType = ((RadMenuItem)e.OriginalSource).CommandParameter;
        if (openType is "NewTab")
            WeakReferenceMessenger.Default.Send(new OpenDetailsTabsMsg(ModuleTypeId, ids));

        if (openType is "NewWindow")
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowsMsg(ModuleTypeId, ids));
    }


    #endregion

    #region Pop Menu Click Events

    /// <summary>
    /// A request to the parent form to reload it's grid business
    /// </summary>
    public event EventHandler<MsMessage>? ReloadReportRequest;

    /// <summary>
    /// Adds one note to every selected item. The ids go into NewNote.InstanceIds and the reused
    /// AddNoteWindow is loaded with that note. The API call starts only on OK, using the note the
    /// window returns.
    /// </summary>
    private void OnNewNote(object sender, RoutedEventArgs e)
    {
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        _addNoteWindow ??= new AddNoteWindow(ModuleConfig);

        var newNote = new NewNote { InstanceIds = ids };
        _addNoteWindow.LoadNew(newNote);
        var result = _addNoteWindow.ShowDialog();
        // A null or false dialog result, from closing or cancelling, adds nothing.
        if (!result.GetValueOrDefault()) 
            return;

        // The handler returns at once; AddNoteTask runs under FireAndForgetAsync with IsBusy and
        // the status text.
        TaskUtilities.FireAndForgetAsync(AddNoteTask(_addNoteWindow.NewNote), IsBusy, "Adding new Note");
    }

    /// <summary>
    /// Sends the note through the current module's Notes service and passes the server message to
    /// ReloadReportRequest, so the owner can refresh and show it.
    /// </summary>
    private async Task AddNoteTask(NewNote newNote)
    {
        var response = await _api.ServiceLocator.Base(ModuleTypeId).Notes.AddAsync(newNote);
        
        ReloadReportRequest?.Invoke(this, response);
    }


    /// <summary>
    /// Writes one field value to all selected items. The sender's Header must be a leaf MenuItem
    /// built by BuildUpdateableFieldsMenuItems; category and dropdown headers have children and are
    /// ignored here. MenuFilterType holds the field's control type and MenuFilterStr its internal
    /// name.
    /// </summary>
    private void OnUpdateFieldsMenuItem(object sender, RoutedEventArgs e)
    {
        // Check if item can be selected and extract detail info
        if (sender is not RadMenuItem { Header: MenuItem { Items.Count: 0 } menuItem })
            return;

        if (string.IsNullOrWhiteSpace(menuItem.MenuFilterType))
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        // Call api table update with field info and value
        UpdateSingleProperty? up = null;

        // The type is lower-cased before matching. A type not listed leaves up null, and the
        // method returns without asking anything.
        switch (menuItem.MenuFilterType.ToLower())
        {
            // Free-form types need a value from the user. The popup is loaded with the
            // DetailsFieldSetting copy stored in Tag, and GetValue supplies the new value only
            // after OK.
            case "textline":
            case "multiline":
            case "long":
            case "datetime":
            case "int":
            case "utcoffset":
            case "decimal":
                // Start popup
                _updatePropertyWindow ??= new GetUpdatePropertyWindow();
                _updatePropertyWindow.Load((DetailsFieldSetting)menuItem.Tag);
                var result = _updatePropertyWindow.ShowDialog();
                if (result.GetValueOrDefault())
                    up = new UpdateSingleProperty(ids, menuItem.MenuFilterStr!, _updatePropertyWindow.GetValue());
                break;

            // Dropdown values come from MenuFilterId. The Clear entry has id 0 and sends an empty
            // string; a value with id 42 sends "42".
            case "list":
                //User probably wants to clear any existing value
                var newListValue = menuItem.MenuFilterId == 0 ? "" : menuItem.MenuFilterId.ToString();
                up = new UpdateSingleProperty(ids, menuItem.MenuFilterStr!, newListValue);
                break;

            // Checkbox leaves carry "true" or "false" in Tag, set when the menu was built.
            case "bool":
                up = new UpdateSingleProperty(ids, menuItem.MenuFilterStr!, ((string)menuItem.Tag));
                break;
        }

        if (up is null)
            return;

        // The text uses the leaf's label and the distinct id count; with three ids it reads Update
        // <field> on 3 <plural name>?
        if (!ConfirmWindow.ShowConfirm("Confirm Update Field", $"Update {menuItem.Text} on {ids.Count} {ModuleConfig.ModuleSettings.PluralName}? ", "Update"))
            return;

        TaskUtilities.FireAndForgetAsync(UpdateField(up), IsBusy, "Updating Values");
    }

    /// <summary>
    /// Shared by field updates and team assignment. It calls the module's
    /// Update.UpdatePropertyAsync and forwards the response to ReloadReportRequest.
    /// </summary>
    private async Task UpdateField(UpdateSingleProperty update)
    {
        var response = await _api.ServiceLocator.Base(ModuleTypeId).Update.UpdatePropertyAsync(update);
        ReloadReportRequest?.Invoke(this, response);
    }


    /// <summary>
    /// Opens the custom form window in update mode for the selected ids. The leaf's MenuFilterId is
    /// the form type id set by BuildCustomFormsMenuItems, and its Text is the tab's display name.
    /// </summary>
    private void OnUpdateCustomFormMenuItem(object sender, RoutedEventArgs e)
    {
        // Check if item can be selected and extract detail info
        if (sender is not RadMenuItem { Header: MenuItem { Items.Count: 0 } menuItem })
            return;

        if (string.IsNullOrWhiteSpace(menuItem.MenuFilterType))
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }
        
        // start filter update window
        _customFormFilterOrUpdateWindow ??= new CustomFormFilterOrUpdateWindow((ModuleType)ModuleTypeId);
        _customFormFilterOrUpdateWindow.LoadInUpdateMode(ids, menuItem.MenuFilterId, menuItem.Text);
        var result = _customFormFilterOrUpdateWindow.ShowDialog();
        // The window applies the update itself, so after OK only a reload with no message is
        // requested.
        if (result.GetValueOrDefault())
            ReloadReportRequest?.Invoke(this, null);
    }
    

    /// <summary>
    /// Remembers the reload choice from the supersede dialog between openings. OnSupersedeToAppId
    /// passes it to Reset and stores the returned value after OK. It starts as true.
    /// </summary>
    private bool _supersedeToAppIdReloadGrid = true;

    /// <summary>
    /// Starts linking the selection to another module. CommandParameter holds that module's numeric
    /// id, and a value that does not parse as an int ends the click.
    /// </summary>
    private void OnAddLinks(object sender, RoutedEventArgs e)
    {
        if (sender is not RadMenuItem itemSender)
            return;

        if (!int.TryParse(itemSender.CommandParameter.ToString(), out var linkToModuleId))
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        // AddLinksTask shows its pickers itself, so the whole dialog flow runs inside the
        // fire-and-forget task.
        TaskUtilities.FireAndForgetAsync(AddLinksTask((ModuleType)linkToModuleId, ids), IsBusy, "Adding Links");
    }

    /// <summary>
    /// Links the selected items to chosen items of linkToModule, and also to chosen items of a
    /// follow-up module when the first picker reports one. A new picker is made for each step, and
    /// its grid load starts without being awaited so the dialog opens at once. A cancel at either
    /// step ends the method. The link call runs with IsBusy set, and finally clears it even if the
    /// API call throws.
    /// </summary>
    public async Task AddLinksTask(ModuleType linkToModule, List<int> ids)
    {
        var nextLinkMsg = "";
        _addLinkTargetPicker = new ModuleItemPickerWindow(
            linkToModule,
            $"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName} " +
            $"to {ProjectConfig.Core[(int)linkToModule].ModuleSettings.PluralName}",
            nextLinkMsg, "Create Links", "", false, true, null);
        TaskUtilities.FireAndForgetAsync(_addLinkTargetPicker.GetGridDataTask(), IsBusy, "Reloading Grid");
        // Only the first picker gets the split button; the choice made there sets
        // FollowUpLinkModule, which is read below.
        _addLinkTargetPicker.SetupLinkSplitButton(ProjectConfig, (ModuleType)ModuleTypeId, linkToModule);
        _addLinkTargetPicker.ShowDialog();

        // return if user bails out of form
        if (!_addLinkTargetPicker.DialogResult.GetValueOrDefault())
            return;

        var ids2 = _addLinkTargetPicker.SelectedItems.Select(x => x.Id).ToList();
        var ids3 = new List<int>();
        var multipleLinking = false;
        // ModuleType.Invalid means there is no follow-up module, so only two-way links are made.
        var lastMod = _addLinkTargetPicker.FollowUpLinkModule;

        // Only ask for next link choice is the linking module has a follow up module defined.
        if (lastMod != ModuleType.Invalid)
        {
            nextLinkMsg = "link msg here...";

            _addLinkTargetPicker = new ModuleItemPickerWindow(
                lastMod,
                $"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName} " +
                $"and {ids2.Count} {ProjectConfig.Core[(int)linkToModule].ModuleSettings.PluralName} " +
                $"to {ProjectConfig.Core[(int)lastMod].ModuleSettings.PluralName}",
                nextLinkMsg, "Create Links", "", false, true, null);
            TaskUtilities.FireAndForgetAsync(_addLinkTargetPicker.GetGridDataTask(), IsBusy, "Reloading Grid");
            _addLinkTargetPicker.ShowDialog();

            if (!_addLinkTargetPicker.DialogResult.GetValueOrDefault())
                return;

            ids3 = _addLinkTargetPicker.SelectedItems.Select(x => x.Id).ToList();
            multipleLinking = true;
        }

        // Linking 4 items to 2 targets and 1 follow-up item gives a three-part message. Without a
        // follow-up the message names only the first two sets.
        var confirmMessage = multipleLinking
            ? $"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName} "
              + $"to {ids2.Count} {ProjectConfig.Core[(int)linkToModule].ModuleSettings.PluralName} "
              + $"and {ids3.Count} {ProjectConfig.Core[(int)lastMod].ModuleSettings.PluralName}"
            : $"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName} "
              + $"to {ids2.Count} {ProjectConfig.Core[(int)linkToModule].ModuleSettings.PluralName}?";

        if (!ConfirmWindow.ShowConfirm($"Link {ids.Count} {ModuleConfig.ModuleSettings.PluralName}", confirmMessage, "Create Links"))
            return;

        IsBusy.IsBusy = true;
        try
        {
            MsMessage response;
            // The five-argument call also sends the follow-up module and its ids; the
            // three-argument call sends only the first target.
            if (multipleLinking)
                response = await _api.ServiceLocator.Links((ModuleType)ModuleTypeId).AddLinksAsync(ids, (int)linkToModule, ids2, (int)lastMod, ids3);
            else
                response = await _api.ServiceLocator.Links((ModuleType)ModuleTypeId).AddLinksAsync(ids, (int)linkToModule, ids2);

            ReloadReportRequest?.Invoke(this, response);
        }
        finally
        {
            IsBusy.IsBusy = false;
        }
    }


    /// <summary>
    /// Removes links between this module and another module whose id column is also in the grid.
    /// CommandParameter gives the other module's id. If either id column yields no values in the
    /// selected rows, the user is told to add that tier and its id column.
    /// </summary>
    private void OnRemoveLinks(object sender, RoutedEventArgs e)
    {
        if (sender is not RadMenuItem { CommandParameter: not null } itemSender)
            return;

        if (!int.TryParse(itemSender.CommandParameter.ToString(), out var ctxGridModuleId))
            return;

        // Confirm all items in grid contain the correct id column
        var keys1 = GetIdsFromGrid();
        if (keys1.Count == 0)
        {
            RadWindow.Alert(
                $"No {ProjectConfig.Core[ModuleTypeId].ModuleSettings.PluralName} found in selection. \r\nAdd {ProjectConfig.Core[ModuleTypeId].ModuleSettings.PluralName} Tier AND {ProjectConfig.Core[ModuleTypeId].ModuleSettings.SingularName} Id Column");
            return;
        }

        var keys2 = GetIdsFromGrid(ctxGridModuleId);
        if (keys2.Count == 0)
        {
            RadWindow.Alert(
                $"No {ProjectConfig.Core[ctxGridModuleId].ModuleSettings.PluralName} found in selection. \r\nAdd {ProjectConfig.Core[ctxGridModuleId].ModuleSettings.PluralName} Tier AND {ProjectConfig.Core[ctxGridModuleId].ModuleSettings.SingularName} Id Column");
            return;
        }

        // Create link removal relationships dictionary
        var keyModuleId = 0;
        var valueModuleId = 0;
        var removeList = new Dictionary<int, List<int>>();

        if (keys1.Count < keys2.Count)
        {
            keyModuleId = ModuleTypeId;
            valueModuleId = ctxGridModuleId;

            foreach (var key in keys1)
                removeList.Add(key, new List<int>());
        }
        else
        {
            keyModuleId = ctxGridModuleId;
            valueModuleId = ModuleTypeId;

            foreach (var key in keys2)
                removeList.Add(key, new List<int>());
        }

        // Both column names come from the same ProjectHelpers call that GetIdsFromGrid uses to
        // find its id column.
        var keyIdCellName = ProjectHelpers.GetPrefixedIdColumnName(keyModuleId);
        var valueCellIdName = ProjectHelpers.GetPrefixedIdColumnName(valueModuleId);

        foreach (var ro in GridView.SelectedItems!)
        {
            var keyId = ((DataRowView)ro)[keyIdCellName];
            var valueId = ((DataRowView)ro)[valueCellIdName];

            // Rows where either cell does not parse as an int are skipped. A repeated pair adds
            // the value id again.
            if (int.TryParse(keyId.ToString(), out var keyInt) && int.TryParse(valueId.ToString(), out var valueInt))
            {
                removeList[keyInt].Add(valueInt);
            }
        }

        // The confirmation dialog is shown inside RemoveLinksTask, so nothing is removed until it
        // is accepted.
        TaskUtilities.FireAndForgetAsync(RemoveLinksTask(keyModuleId, valueModuleId, removeList), IsBusy, "Removing Links");
    }

    /// <summary>
    /// Asks once, using the reused RemoveLinksWindow. Its confirmation text box is emptied first so
    /// an earlier entry does not carry over. RejectLink chooses rejecting over deleting, and
    /// WholeLink is passed to whichever call is made on the key module's links service.
    /// </summary>
    public async Task RemoveLinksTask(int keyModuleId, int valueModuleId, Dictionary<int, List<int>> removeList)
    {
        _removeLinksWindow ??= new RemoveLinksWindow();
        _removeLinksWindow.ConfirmRemoveTxtbx.Text = "";
        var result = _removeLinksWindow.ShowDialog();
        if (!result.GetValueOrDefault()) 
            return;

        MsMessage response;
        if (_removeLinksWindow.RejectLink)
        {
            response = await _api.ServiceLocator.Links((ModuleType)keyModuleId)
                .RejectFromIdsToSpecificModuleTypeAsync(removeList, valueModuleId, _removeLinksWindow.WholeLink);
        }
        else
        {
            response = await _api.ServiceLocator.Links((ModuleType)keyModuleId)
                .DeleteFromIdsToSpecificModuleTypeAsync(removeList, valueModuleId, _removeLinksWindow.WholeLink);
        }
        
        ReloadReportRequest?.Invoke(this, response);
    }


    /// <summary>
    /// Moves the selected items to a process or subprocess. The leaf's MenuFilterType must be
    /// exactly "process" or "subprocess", and MenuFilterId is that entry's id.
    /// </summary>
    private void OnMoveProcess(object sender, RoutedEventArgs e)
    {
        // Check if item can be selected and extract detail info
        if (sender is not RadMenuItem { Header: MenuItem { Items.Count: 0 } menuItem })
            return;

        if (string.IsNullOrWhiteSpace(menuItem.MenuFilterType))
            return;

        if (menuItem.Items.Count > 0)
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        // Where user selects a process/subprocess this will be a header menu item  VVVV
        if (menuItem.Items.Count > 0)
            menuItem = (MenuItem)menuItem.Items[0];

        // This is an exact, case-sensitive compare; other types in the process menu are ignored.
        if (menuItem.MenuFilterType != "process" && menuItem.MenuFilterType != "subprocess")
            return;

        // A subprocess is shown with its parent as Parent\Child; a process shows only its own
        // text.
        var confirmMessage = $"Move {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to " +
                             $"'{(menuItem.MenuFilterType == "process" ? menuItem.Text ?? "" : menuItem.Parent.Text + "\\" + menuItem.Text)}'?";

        if (!ConfirmWindow.ShowConfirm("Confirm Process Move", confirmMessage, "Move"))
            return;

        TaskUtilities.FireAndForgetAsync(MoveProcessTask(menuItem, ids), IsBusy, "Moving Process");
    }

    /// <summary>
    /// A process is sent with no subprocess id. A subprocess sends its parent's MenuFilterId as the
    /// process and its own id as the subprocess.
    /// </summary>
    private async Task MoveProcessTask(MenuItem mi, List<int> ids)
    {
        var model = mi.MenuFilterType == "process"
            ? new MoveToProcess(ids, mi.MenuFilterId, null)
            : new MoveToProcess(ids, mi.Parent.MenuFilterId, mi.MenuFilterId);

        var response = await _api.ServiceLocator.Base(ModuleTypeId).Update.MoveToProcessAsync(model);

        ReloadReportRequest?.Invoke(this, response);
    }


    /// <summary>
    /// Assigns a team member to the selected items using the same property update as field edits.
    /// Here MenuFilterType goes in the property-name position and MenuFilterStr in the value
    /// position, the reverse of the field-update items.
    /// </summary>
    private void OnAssignToTeam(object sender, RoutedEventArgs e)
    {
        // Check if item can be selected and extract detail info
        if (sender is not RadMenuItem { Header: MenuItem { Items.Count: 0 } menuItem })
            return;

        if (string.IsNullOrWhiteSpace(menuItem.MenuFilterType))
            return;

        // When user clears a team member's team
        if (menuItem.MenuFilterStr.Equals("<any>", StringComparison.OrdinalIgnoreCase))
            return;

        if (menuItem.Items.Count > 0)
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        if (!ConfirmWindow.ShowConfirm("Confirm Assign Team Member", $"Assign {menuItem.Text} to {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", "Assign"))
            return;

        TaskUtilities.FireAndForgetAsync(UpdateField(new UpdateSingleProperty(ids, menuItem.MenuFilterType, menuItem.MenuFilterStr)), IsBusy, "Assigning to Team");
    }


    /// <summary>
    /// Shows the deployment unit selector for the selection. The dialog makes the change itself,
    /// and its LastResult is forwarded with the reload request on OK.
    /// </summary>
    private void OnAddToDeploymentUnit(object sender, RoutedEventArgs e)
    {
        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        // SetupDialog runs only when the window is first made, so the module type it receives
        // stays fixed for this menu's lifetime. Reset loads the current ids every time.
        if (_deployUnitSelectorWindow == null)
        {
            _deployUnitSelectorWindow = new DeployUnitSelectorWindow();
            _deployUnitSelectorWindow.SetupDialog(ModuleType);
        }

        _deployUnitSelectorWindow.Reset(ids);
        _deployUnitSelectorWindow.ShowDialog();
        if (_deployUnitSelectorWindow.DialogResult == true)
            ReloadReportRequest?.Invoke(this, _deployUnitSelectorWindow.LastResult);
    }


    /// <summary>
    /// Removes the selected items from their deployment unit after a delete-style confirmation,
    /// which warns that the migration slot is cleared too.
    /// </summary>
    private void OnRemoveFromDeploymentUnit(object sender, RoutedEventArgs e)
    {
        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        if (!ConfirmWindow.ShowDelete("Confirm Remove", $"Remove {ids.Count} {ModuleConfig.ModuleSettings.PluralName} from their {ProjectConfig.DeploymentUnit.Settings.ModuleSettings.SingularName}?. Note, this will clear the Migration Slot if present.", "Remove"))
            return;

        TaskUtilities.FireAndForgetAsync(RemoveFromDeploymentUnitTask(ids, ModuleTypeId), IsBusy, "Removing to Deployment Unit");
    }

    /// <summary>
    /// Uses the deployment unit API rather than the module's service; targetModuleId tells it which
    /// module these ids belong to.
    /// </summary>
    private async Task RemoveFromDeploymentUnitTask(List<int> ids, int targetModuleId)
    {
        var response = await _api.DeploymentUnits.RemoveItemsAsync(ids, targetModuleId);
        ReloadReportRequest?.Invoke(this, response);
    }


    /// <summary>
    /// Creates one defect tied to every selected item. The reused window is reset first, and if it
    /// is disabled after Reset nothing is shown. On OK its values are copied into a NewDefect whose
    /// InstanceIds are the selected ids.
    /// </summary>
    private void OnAddNewDefect(object sender, RoutedEventArgs e)
    {
        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        _newDefectWindow ??= new NewItemWindow(ProjectConfig, ModuleType.Defects);
        _newDefectWindow.Reset();

        if (!_newDefectWindow.IsEnabled)
            return;

        var result = _newDefectWindow.ShowDialog();
        if (!result.GetValueOrDefault()) return;

        var newDefect = _newDefectWindow.GetItemItemDto<NewDefect>(new NewDefect {InstanceIds = ids});
        TaskUtilities.FireAndForgetAsync(NewDefectTask(newDefect, _newDefectWindow.OpenDetailsInNewWindow), IsBusy, "Creating Defect(s)");
    }

    /// <summary>
    /// Creates the defect through the current module's Defects service. The returned Id opens a
    /// details window when that was asked for, and the returned title builds the reload message.
    /// </summary>
    private async Task NewDefectTask(NewDefect newDefect, bool openDetailsInNewWindow)
    {
        var response = await _api.ServiceLocator.Base(ModuleTypeId).Defects.AddAsync(newDefect);
        
        if (openDetailsInNewWindow)
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(ModuleType.Defects, response.Id));
        
        ReloadReportRequest?.Invoke(this, new MsMessage("Created: " + response.GetTitle(ProjectConfig.Project)));
    }


    /// <summary>
    /// Attaches existing defects to the selected items. The selector dialog is shown inside the
    /// background task, after the defect list has loaded.
    /// </summary>
    private void OnAddExistingDefects(object sender, RoutedEventArgs e)
    {
        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        TaskUtilities.FireAndForgetAsync(AddExistingDefectTask(ids), IsBusy, "Adding Defects(s)");
    }

    /// <summary>
    /// The defect list is fetched again on every call, so the selector shows current records. The
    /// picked rows are reduced to distinct DefectId values before a single API call links them to
    /// all the instance ids.
    /// </summary>
    private async Task AddExistingDefectTask(List<int> instanceIds)
    {
        _defectSelectorWindow ??= new ItemSelectorWindow();
        {
            var records = await _api.Defects.Filters.AllAsync();
            _defectSelectorWindow.SetupDialog("Select Defect(s)", "Add existing Defect(s)", records, "Title", true, "Add Defect(s)", true);
        }

        var result = _defectSelectorWindow.ShowDialog();
        if (!result.GetValueOrDefault()) return;

        var defectIds = _defectSelectorWindow!.SelectedItems<DefectsList>().Select(x => x.DefectId).Distinct().ToList();

        await _api.ServiceLocator.Base(ModuleTypeId).Defects.AddExistingDefectAsync(new DefectsToInstancesDto(ModuleTypeId, defectIds, instanceIds));
        ReloadReportRequest?.Invoke(this, new MsMessage("Defect(s) Added"));
    }


    /// <summary>
    /// Same flow as OnAddNewDefect, except that the NewTask starts empty and the selected ids are
    /// attached later in NewTaskTask.
    /// </summary>
    private void OnAddNewTask(object sender, RoutedEventArgs e)
    {
        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        _newTaskWindow ??= new NewItemWindow(ProjectConfig, ModuleType.Tasks);
        _newTaskWindow.Reset();

        if (!_newTaskWindow.IsEnabled)
            return;

        var result = _newTaskWindow.ShowDialog();
        if (!result.GetValueOrDefault()) return;

        var newTask = _newTaskWindow.GetItemItemDto<NewTask>(new NewTask());
        TaskUtilities.FireAndForgetAsync(NewTaskTask(newTask, ids, _newTaskWindow.OpenDetailsInNewWindow), IsBusy, "Creating Task(s)");
    }

    /// <summary>
    /// The links travel on the task itself, and the create goes through the Tasks CRUD API rather
    /// than the current module's service.
    /// </summary>
    private async Task NewTaskTask(NewTask newTask, List<int> instanceIds, bool openDetailsInNewWindow)
    {
        newTask.LinkedModuleId = ModuleTypeId;//The task needs to know where the ids originated
        newTask.LinkedInstanceIds = instanceIds;
        var response = await _api.Tasks.Crud.CreateAsync(newTask);

        if (openDetailsInNewWindow)
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(ModuleType.Tasks, response.Id));
        
        ReloadReportRequest?.Invoke(this, new MsMessage("Created: " + response.GetTitle(ProjectConfig.Project)));
    }


    private void OnAddExistingTasks(object sender, RoutedEventArgs e)
    {
        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        TaskUtilities.FireAndForgetAsync(AddExistingTaskTask(ids), IsBusy, "Adding Task(s)");
    }

    /// <summary>
    /// Works like AddExistingDefectTask, for tasks: a fresh list, distinct TaskId values and one
    /// AddExistingTaskAsync call.
    /// </summary>
    private async Task AddExistingTaskTask(List<int> instanceIds)
    {
        _taskSelectorWindow ??= new ItemSelectorWindow();
        {
            var records = await _api.Tasks.Filters.AllAsync();
            _taskSelectorWindow.SetupDialog("Select Task", "Add existing Task", records, "Title", true, "Add Task", true);
        }

        var result = _taskSelectorWindow.ShowDialog();
        if (!result.GetValueOrDefault()) return;

        var ids = _taskSelectorWindow!.SelectedItems<TasksList>().Select(x => x.TaskId).Distinct().ToList();

        await _api.ServiceLocator.Base(ModuleTypeId).Tasks.AddExistingTaskAsync(new AddExistingTasks(ids, instanceIds));
        ReloadReportRequest?.Invoke(this, new MsMessage("Task(s) Added"));
    }

    /// <summary>
    /// The UserInputTypeId value for which OnCustomButton shows a module item picker instead of the
    /// text input box.
    /// </summary>
    private const int ModuleItemsUserInputTypeId = 11;

    /// <summary>
    /// Runs a configured button. CommandParameter must be an MsButton with no child buttons, so
    /// group buttons only open their submenu. The checks run in this order: selection, single
    /// action, item limit, an email path that returns, user input, then confirmation.
    /// </summary>
    private void OnCustomButton(object sender, RoutedEventArgs e)
    {
        // Check if item can be selected and extract detail info
        if (sender is not RadMenuItem { CommandParameter: MsButton { Items.Count: 0 } mContextButton })
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        if (mContextButton.HasMultipleActions())
        {
            RadWindow.Alert("Error: Multiple actions have been attached to this button.");
            return;
        }

        // A LimitNumItems of null or 0 means no limit; with a limit of 3 and 5 distinct ids, the
        // button is refused.
        if (mContextButton.LimitNumItems is > 0 && ids.Count > mContextButton.LimitNumItems)
        {
            RadWindow.Alert($"Error: Too many items selected, this button is limited to {mContextButton.LimitNumItems} items.");
            return;
        }

        // An email button takes the schedule, spread hours, parsing and duplicate look-back
        // options from the dialog, and never reaches the script path below.
        if (mContextButton.SendEmailId is not null)
        {
            _scheduleSendEmailWindow ??= new ScheduleSendEmailWindow();
            _scheduleSendEmailWindow.Reset(mContextButton.ButtonLabel, false);
            var emailWindowResult = _scheduleSendEmailWindow.ShowDialog();
            if (emailWindowResult != true)
                return;

            var emailSendAt = _scheduleSendEmailWindow.GetScheduleEmailDateTime();
            var emailSpreadHrs = _scheduleSendEmailWindow.GetSpreadEmailsHours();
            var emailJitParse = _scheduleSendEmailWindow.IsJitParsing();
            var emailDupLook = _scheduleSendEmailWindow.GetDuplicationLookBack();

            TaskUtilities.FireAndForgetAsync(SendEmailButton(mContextButton.ButtonId, emailSendAt, emailSpreadHrs, ids, emailJitParse, emailDupLook), IsBusy, "Queuing Emails");
            return;
        }


        var userInput = "";
        var cont = false;
        // User input is requested only for script buttons whose UserInputTypeId is above 0;
        // otherwise userInput stays empty.
        if (mContextButton.RunScriptId is not null)
        {
            if (mContextButton.UserInputTypeId > 0)
            {
                //User input is module type
                if (mContextButton.UserInputTypeId == ModuleItemsUserInputTypeId)
                {
                    _userInputModuleItemsPicker ??= new ModuleItemPickerWindow();
                    _userInputModuleItemsPicker.LoadFromUIButton(mContextButton);
                    _userInputModuleItemsPicker.ReloadGridData();
                    var res = _userInputModuleItemsPicker.ShowDialog();
                    if (res.GetValueOrDefault())
                    {
                        var appIds = _userInputModuleItemsPicker.SelectedItems.Select(x => x.Id).ToList();
                        // Picked item ids are joined with '|', so 4 and 9 give "4|9". An empty
                        // pick leaves cont false.
                        userInput = string.Join('|', appIds);
                        if (!string.IsNullOrWhiteSpace(userInput))
                            cont = true;
                    }
                }
                else
                {
                    //Popup querybox here
                    cont = GetInputWindow.TryGetUserButtonInput(mContextButton, out userInput);
                }

                if (!cont)
                {
                    RadWindow.Alert($"No '{mContextButton.UserInputLabel}' selected, '{mContextButton.ButtonLabel}' was not run.");
                    return;
                }
            }
        }

        // Only script or ESM plan buttons go on to run; any other button stops here.
        if (mContextButton.RunScriptId == null && mContextButton.RunEsmPlanId == null)
            return;

        // Confirmation is asked only when AreYouSure is set, and the button's tooltip is shown
        // under the question.
        if (mContextButton.AreYouSure &&
            !ConfirmWindow.ShowConfirm("Confirm: " + mContextButton.ButtonLabel, "Run: " + mContextButton.ButtonLabel + " ?" + "\r\n" + mContextButton.ButtonToolTip, "Continue"))
            return;

        var doingText = "Running: " + mContextButton.ButtonLabel;
        TaskUtilities.FireAndForgetAsync(ExecuteButton(mContextButton.ButtonId, userInput, mContextButton.WaitForComplete, ids), IsBusy, doingText);
    }

    /// <summary>
    /// Each response returned by the server is broadcast through the messenger to any listener. A
    /// reload, with no message, is requested only when the call waited for completion.
    /// </summary>
    private async Task ExecuteButton(int buttonId, string userInput, bool wait, List<int> ids)
    {
        var responses = await _api.ServiceLocator.Base(ModuleTypeId).Actions.ExecuteButtonAsync(buttonId, userInput, wait, ids);
        
        foreach (var response in responses)
            WeakReferenceMessenger.Default.Send(response);

        if (wait)
            ReloadReportRequest?.Invoke(this, null);
    }

    /// <summary>
    /// Queues the emails for this module's selected ids, using the options from the schedule
    /// dialog. The single response is both broadcast and forwarded with the reload request.
    /// </summary>
    private async Task SendEmailButton(int buttonId, DateTime? scheduleSendAt, int spreadOverHours, List<int> ids, bool jitParsing, int duplicationLookBack)
    {
        var response = await _api.Emails.SendByButtonIdAsync(ModuleType, ids, buttonId, new EmailOptions(scheduleSendAt, spreadOverHours, jitParsing, duplicationLookBack));

        WeakReferenceMessenger.Default.Send(response);
        
        ReloadReportRequest?.Invoke(this, response);
    }

    /// <summary>
    /// Adds the selection to a blueprint picked from the tree. Only leaf entries are handled, and a
    /// leaf that is a folder is refused.
    /// </summary>
    private void OnAddBlueprint(object sender, RoutedEventArgs e)
    {
        // Check if item can be selected and extract detail info
        if (sender is not RadMenuItem { Header: BlueprintTreeItem { SubItems.Count: 0 } item })
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        if (!item.IsBlueprint)
        {
            RadWindow.Alert("Can not add to a Folder of Blueprints");
            return;
        }

        var confirmMsg = $"Add {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to " +
                         $"'{item.ItemName}' {(item.IsBlueprint ? "Blueprint" : "Folder")}?";

        if (!ConfirmWindow.ShowConfirm("Confirm Add to " + (item.IsBlueprint ? "Blueprint" : "Folder"), confirmMsg, "Add"))
            return;
    

        TaskUtilities.FireAndForgetAsync(AddRemoveBlueprint(ids, item.ItemId, item.IsBlueprint, true), IsBusy, "Updating Blueprints");
    }

    /// <summary>
    /// Unlike adding, removal accepts a folder, with a warning that the items then leave every
    /// blueprint under it.
    /// </summary>
    private void OnRemoveBlueprint(object sender, RoutedEventArgs e)
    {
        // Check if item can be selected and extract detail info
        if (sender is not RadMenuItem { Header: BlueprintTreeItem { SubItems.Count: 0 } item })
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        
        var confirmMsg = $"Remove {ids.Count} {ModuleConfig.ModuleSettings.PluralName} from " +
                         $"'{item.ItemName}' {(item.IsBlueprint ? "Blueprint" : "Folder")}?";

        if (!item.IsBlueprint)
            confirmMsg += "\nWarning, targeting a Folder will remove these " + ModuleConfig.ModuleSettings.PluralName + "\nfrom ALL Blueprints under this Folder";

        if (!ConfirmWindow.ShowWarning("Confirm Remove from " + (item.IsBlueprint ? "Blueprint" : "Folder"), confirmMsg, "Remove"))
            return;
        
        TaskUtilities.FireAndForgetAsync(AddRemoveBlueprint(ids, item.ItemId, item.IsBlueprint, false), IsBusy, "Updating Blueprints");
    }


    /// <summary>
    /// Chooses the blueprint service call by target kind and direction. For a folder only removal
    /// calls the API, so an add aimed at a folder makes no call and requests a reload with a null
    /// message.
    /// </summary>
    private async Task AddRemoveBlueprint(List<int> ids, int id, bool isBlueprint, bool isAddOp)
    {
        MsMessage? response = null;

        if (isBlueprint)
        {
            if (isAddOp)
                response = await _api.ServiceLocator.Base(ModuleTypeId).Blueprints.AddToBlueprintIdAsync(ids.ToArray(), id);
            else
                response = await _api.ServiceLocator.Base(ModuleTypeId).Blueprints.RemoveFromBlueprintIdAsync(ids.ToArray(), id);
        }
        else
        {
            if (!isAddOp)
                response = await _api.ServiceLocator.Base(ModuleTypeId).Blueprints.RemoveFromFolderIdAsync(ids.ToArray(), id);
        }

        ReloadReportRequest?.Invoke(this, response);
    }

    /// <summary>
    /// One handler serves lock, unlock, archive, unarchive, delete and undelete. CommandParameter
    /// is parsed case-insensitively into LockArchiveDelete, and an unknown name ends the click.
    /// </summary>
    private void OnLockArchiveDeleteItems(object sender, RoutedEventArgs e)
    {
        if (sender is not RadMenuItem itemSender)
            return;

        var menuName = itemSender.CommandParameter.ToString();
        if (string.IsNullOrWhiteSpace(menuName))
            return;

        if (!Enum.TryParse<LockArchiveDelete>(menuName, true, out var cmd))
            return;

        // Extract selected ids from grid
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        // Delete gets the delete-style dialog and every other command gets the normal one. Titles
        // use the enum name, such as Confirm Archive.
        var confirmResult = cmd == LockArchiveDelete.Delete ?
            ConfirmWindow.ShowDelete($"Confirm {cmd}", $"{cmd} {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", cmd.ToString()) :
            ConfirmWindow.ShowConfirm($"Confirm {cmd}", $"{cmd} {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", cmd.ToString());

        if (!confirmResult)
            return;

        TaskUtilities.FireAndForgetAsync(LockArchiveDeleteItems(ids, cmd), IsBusy, "Updating Status");
    }

    /// <summary>
    /// Lock and archive send true or false as their flag. Delete passes true for both booleans and
    /// Undelete passes false for both. The response stays null only if cmd matches no case.
    /// </summary>
    private async Task LockArchiveDeleteItems(List<int> ids, LockArchiveDelete cmd)
    {
        MsMessage? response = null;
        switch (cmd)
        {
            case LockArchiveDelete.Lock:
                response = await _api.ServiceLocator.Base(ModuleTypeId).Update.LockAsync(ids, true);
                break;
            case LockArchiveDelete.Unlock:
                response = await _api.ServiceLocator.Base(ModuleTypeId).Update.LockAsync(ids, false);
                break;
            case LockArchiveDelete.Archive:
                response = await _api.ServiceLocator.Base(ModuleTypeId).Update.ArchiveAsync(ids, true);
                break;
            case LockArchiveDelete.Unarchive:
                response = await _api.ServiceLocator.Base(ModuleTypeId).Update.ArchiveAsync(ids, false);
                break;
            case LockArchiveDelete.Delete:
                response = await _api.ServiceLocator.Base(ModuleTypeId).Update.DeleteAsync(ids, true, true);
                break;
            case LockArchiveDelete.Undelete:
                response = await _api.ServiceLocator.Base(ModuleTypeId).Update.DeleteAsync(ids, false, false);
                break;
        }

        ReloadReportRequest?.Invoke(this, response);
    }

    #endregion

    /// <summary>
    /// Returns the distinct ids from this module's id column across the selected rows. A HashSet
    /// removes repeats, so rows with 7, 7 and 12 give two ids. Cells that do not parse are skipped.
    /// Any exception, such as a row that is not a DataRowView or a missing column, ends the scan
    /// and returns what was gathered so far; callers treat an empty list as nothing selected.
    /// </summary>
    private List<int> GetIdsFromGrid()
    {
        var ids = new HashSet<int>();
        var idCell = ProjectHelpers.GetPrefixedIdColumnName(ModuleTypeId);

        if (GridView.SelectedItems == null)
            return [..ids];

        try
        {
            foreach (var ro in GridView.SelectedItems)
                if (int.TryParse(((DataRowView)ro)[idCell].ToString(), out var id))
                    ids.Add(id);
        }
        catch
        {
            // Ignore
        }

        return [..ids];
    }

    /// <summary>
    /// Same as the parameterless version, but reads the id column of the given module, so
    /// OnRemoveLinks can collect the other side of a link from the same rows.
    /// </summary>
    private List<int> GetIdsFromGrid(int moduleId)
    {
        var ids = new HashSet<int>();
        var idCell = ProjectHelpers.GetPrefixedIdColumnName(moduleId);

        if (GridView.SelectedItems == null)
            return [..ids];

        try
        {
            foreach (var ro in GridView.SelectedItems)
                if (int.TryParse(((DataRowView)ro)[idCell].ToString(), out var id))
                    ids.Add(id);
        }
        catch
        {
            // Ignore
        }

        return [..ids];
    }

    /// <summary>
    /// Decides which entries show for this user and module. Later steps override earlier ones: role
    /// and write checks come first, then the defect, task and link rules. The module switch at the
    /// end hides further entries for Defects and Tasks, whatever the earlier results.
    /// </summary>
    private void MenuItemVisibility(UserAccount user, ProjectSettings projectConfig)
    {
        // ContextMenu is collapsed entirely for a user who holds the module's disable role.
        if (user.IsInRole(SecurityRoles.GetDisableContextMenuRole(ModuleType)))
            ContextMenu.Visibility = Visibility.Collapsed;

        LockMenuItem.Visibility = user.IsInRole(SecurityRoles.GetLockRole(ModuleType)) ? Visibility.Visible : Visibility.Collapsed;
        ArchiveMenuItem.Visibility = user.IsInRole(SecurityRoles.GetArchiveRole(ModuleType)) ? Visibility.Visible : Visibility.Collapsed;
        // The separator and the delete entry share the delete role, so the separator never shows
        // without the entry.
        DeleteSeparator.Visibility = user.IsInRole(SecurityRoles.GetDeleteRole(ModuleType)) ? Visibility.Visible : Visibility.Collapsed;
        DeleteMenuItem.Visibility = user.IsInRole(SecurityRoles.GetDeleteRole(ModuleType)) ? Visibility.Visible : Visibility.Collapsed;

        // Write access alone decides the editing entries below.
        var canWrite = user.CanWrite(ModuleType);
        AddNoteMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        MoveProcessMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        BlueprintsMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        TeamsMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        UpdateFieldsMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        UpdateCustomFormMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;

        // App rationalisation menu items
        if (ModuleType == ModuleType.Applications)
            AppRationalisationMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        else
            AppRationalisationMenuItem.Visibility = Visibility.Collapsed;

        // If either defects or tasks are hidden, the shared separator is collapsed. Visible ones
        // get headers built from their singular names.
        var defectVisibility = projectConfig.Defect.Settings.ModuleSettings.IsVisible;
        var taskVisibility = projectConfig.Tasks.Settings.ModuleSettings.IsVisible;

        if (!defectVisibility)
        {
            DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
            AddNewDefectMenuItem.Visibility = Visibility.Collapsed;
            AddExistingDefectMenuItem.Visibility = Visibility.Collapsed;
        }
        else
        {
            AddNewDefectMenuItem.Header = "Add New " + projectConfig.Defect.Settings.ModuleSettings.SingularName;
            AddExistingDefectMenuItem.Header = "Add Existing " + projectConfig.Defect.Settings.ModuleSettings.SingularName;
        }

        if (!taskVisibility)
        {
            DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
            AddNewTaskMenuItem.Visibility = Visibility.Collapsed;
            AddExistingTaskMenuItem.Visibility = Visibility.Collapsed;
        }
        else
        {
            AddNewTaskMenuItem.Header = "Add New " + projectConfig.Tasks.Settings.ModuleSettings.SingularName;
            AddExistingTaskMenuItem.Header = "Add Existing " + projectConfig.Tasks.Settings.ModuleSettings.SingularName;
        }

        // The header joins the plural names as "<defects> & <tasks>" when both are visible. With
        // one visible it takes that module's name, and with neither the submenu is hidden.
        if (defectVisibility && taskVisibility)
            DefectsAndTaskMenuItem.Header = projectConfig.Defect.Settings.ModuleSettings.PluralName + " & " + projectConfig.Tasks.Settings.ModuleSettings.PluralName;
        else if (defectVisibility || taskVisibility)
        {
            DefectsAndTaskMenuItem.Header = !defectVisibility ? projectConfig.Tasks.Settings.ModuleSettings.PluralName ?? "" : projectConfig.Defect.Settings.ModuleSettings.PluralName ?? "";
            DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
        }
        else
            DefectsAndTaskMenuItem.Visibility = Visibility.Collapsed;


        // Links need a core five module and the Link-Create role. Each add or remove target then
        // shows only if that module is visible in the project.
        if (!ModuleTypeHelper.IsCoreFiveModule(ModuleTypeId) || !user.IsInRole("Link-Create"))
        {
            LinksMenuItem.Visibility = Visibility.Collapsed;
        }
        else
        {
            LinksMenuItem.Visibility = Visibility.Visible;
            AddLinksToAppsBtn.Visibility = projectConfig.Core[(int)ModuleType.Applications].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToUsersBtn.Visibility = projectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToDevicesBtn.Visibility = projectConfig.Core[(int)ModuleType.Devices].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToMailBtn.Visibility = projectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToBespokeBtn.Visibility = projectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToAppsBtn.Visibility = projectConfig.Core[(int)ModuleType.Applications].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToUsersBtn.Visibility = projectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToDevicesBtn.Visibility = projectConfig.Core[(int)ModuleType.Devices].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToMailBtn.Visibility = projectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToBespokeBtn.Visibility = projectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            // Don't link to self
            switch (ModuleType)
            {
                case ModuleType.Applications:
                    AddLinksToAppsBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToAppsBtn.Visibility = Visibility.Collapsed;
                    break;

                case ModuleType.UserMigrations:
                    AddLinksToUsersBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToUsersBtn.Visibility = Visibility.Collapsed;
                    break;

                case ModuleType.Devices:
                    AddLinksToDevicesBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToDevicesBtn.Visibility = Visibility.Collapsed;
                    break;

                case ModuleType.Mailboxes:
                    AddLinksToMailBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToMailBtn.Visibility = Visibility.Collapsed;
                    break;

                case ModuleType.BespokeModule:
                    AddLinksToBespokeBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToBespokeBtn.Visibility = Visibility.Collapsed;
                    break;
            }

        }

        // These two start hidden and are turned on only for Applications and Tasks below.
        ModuleActionSeparator.Visibility = Visibility.Collapsed;
        TaskManagerTagsMenuItem.Visibility = Visibility.Collapsed;

        switch ((ModuleType)ModuleTypeId)
        {
            case ModuleType.Applications:
                ModuleActionSeparator.Visibility = Visibility.Visible;
                break;

            // Defects do not offer adding defects to themselves, and have no blueprint or
            // deployment unit entries.
            case ModuleType.Defects:
                BlueprintsMenuItem.Visibility = Visibility.Collapsed;
                DeploymentUnitsMenuItem.Visibility = Visibility.Collapsed;
                DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
                AddNewDefectMenuItem.Visibility = Visibility.Collapsed;
                AddExistingDefectMenuItem.Visibility = Visibility.Collapsed;
                break;

            // Tasks lose several entries, including Add Note and Blueprints, even when write
            // access showed them above.
            case ModuleType.Tasks:
                TaskManagerTagsMenuItem.Visibility = Visibility.Visible;
                DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
                AddNewTaskMenuItem.Visibility = Visibility.Collapsed;
                AddExistingTaskMenuItem.Visibility = Visibility.Collapsed;
                OpenDetailsMenuItem.Visibility = Visibility.Collapsed;
                ModuleActionSeparator.Visibility = Visibility.Collapsed;
                AddNoteMenuItem.Visibility = Visibility.Collapsed;
                BlueprintsMenuItem.Visibility = Visibility.Collapsed;
                UpdateCustomFormMenuItem.Visibility = Visibility.Collapsed;
                break;
        }
    }

    #region Menu item functions

    #region App Rationalisation

    /// <summary>
    /// Reused approval window for the App Rationalisation submenu. It does its own API work, and no
    /// reload is requested afterwards.
    /// </summary>
    private AppAceApproveWindow? _appRatApproveWindow;
    private void OnAppRatApprove(object sender, RoutedEventArgs e)
    {
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        _appRatApproveWindow ??= new AppAceApproveWindow(_api);
        _appRatApproveWindow.Load(ids);
        _appRatApproveWindow.ShowDialog();
    }
        
    private SupersedeToAppIdWindow? _supersedeToAppIdWindow;
    /// <summary>
    /// Supersedes the selected applications to an app id entered in the dialog. The remembered
    /// reload choice is passed in and read back after OK, and an id of 0 ends the action.
    /// </summary>
    private void OnSupersedeToAppId(object sender, RoutedEventArgs e)
    {
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        _supersedeToAppIdWindow ??= new SupersedeToAppIdWindow(_api);
        _supersedeToAppIdWindow.Reset(_supersedeToAppIdReloadGrid);

        if (!_supersedeToAppIdWindow.ShowDialog().GetValueOrDefault()) return;

        _supersedeToAppIdReloadGrid = _supersedeToAppIdWindow.ReloadGrid;

        var userAppId = _supersedeToAppIdWindow.AppId;
        if (userAppId == 0) return;

        TaskUtilities.FireAndForgetAsync(DoSupersedeApplicationTask(ids, userAppId), IsBusy, "Rationalise Apps");
    }

    /// <summary>
    /// Removes the target from the source list first, so the target is not superseded to itself:
    /// sources [3, 5, 8] with target 5 send [3, 8]. The list passed in is changed in place.
    /// </summary>
    private async Task DoSupersedeApplicationTask(List<int> fromAppIds, int toAppId)
    {
        fromAppIds.Remove(toAppId);
        var response = await _api.Applications.Crud.SupersedeAsync(fromAppIds, toAppId, true);

        ReloadReportRequest?.Invoke(this, response);
    }

    private ModuleItemPickerWindow? _supersedeTargetPicker;
    /// <summary>
    /// Supersedes the selection to an application picked from a grid of accepted and pending apps.
    /// The picker also allows making a new one when the user can create applications.
    /// </summary>
    private void OnSupersedeToExisting(object sender, RoutedEventArgs e)
    {
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        _supersedeTargetPicker ??= new ModuleItemPickerWindow(ModuleType.Applications, 
            "Supersede " + ModuleConfig.ModuleSettings.PluralName, 
            $"Select an existing {ModuleConfig.ModuleSettings.SingularName} or create a new one to rationalise these {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to. " +
            $"The selected {ModuleConfig.ModuleSettings.SingularName} will automatically be accepted into the main queue if it is not already present.", 
            "Rationalise", "New " + ModuleConfig.ModuleSettings.SingularName, _api.User.CanCreate(ModuleType.Applications), false,
            new GridViewExtensions { AppPendingQueue = { ShowAccepted = true, ShowPending = true, ShowRationalised = false }});
        {
            // Selected ids are joined with spaces, as in "3 5 8", and passed to the picker's grid
            // load, which runs without IsBusy.
            var supersedeIdFilter = string.Join(' ', ids);
            TaskUtilities.FireAndForgetSafeAsync(_supersedeTargetPicker.GetGridDataTask(supersedeIdFilter));
        }

        _supersedeTargetPicker.ShowDialog();

        if (!_supersedeTargetPicker.DialogResult.GetValueOrDefault())
            return;

        // The selected item's title and id are read from the picker after OK.
        if (!ConfirmWindow.ShowConfirm($"Rationalise {ids.Count} {ModuleConfig.ModuleSettings.PluralName}", $"Supersede {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to {_supersedeTargetPicker.SelectedItem.Title}? ", "Rationalise"))
            return;

        var userAppId = _supersedeTargetPicker.SelectedItem.Id;
        TaskUtilities.FireAndForgetAsync(DoSupersedeApplicationTask(ids, userAppId), IsBusy, "Rationalise Apps");
    }

    private void OnAccept(object sender, RoutedEventArgs e)
    {
        GridCxtRationalise("accept");
    }

    private void OnReject(object sender, RoutedEventArgs e)
    {
        GridCxtRationalise("reject");
    }

    private void OnPending(object sender, RoutedEventArgs e)
    {
        GridCxtRationalise("pending");
    }

    private void OnRationalise(object sender, RoutedEventArgs e)
    {
        GridCxtRationalise("rationalise");
    }

    /// <summary>
    /// Shared by the accept, reject, pending and rationalise entries. The action string picks the
    /// confirmation here and the API call in RationaliseAppsTask, so both switches must use the
    /// same four strings. Any other string leaves confirmRes false and does nothing.
    /// </summary>
    private void GridCxtRationalise(string action)
    {
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        var confirmRes = false;
        switch (action)
        {
            case "accept":
                confirmRes = ConfirmWindow.ShowConfirm($"Accept {ids.Count} {ModuleConfig.ModuleSettings.PluralName}", $"Move {ids.Count} {ModuleConfig.ModuleSettings.PluralName} into main queue? ", "Accept");
                break;
            case "reject":
                confirmRes = ConfirmWindow.ShowConfirm($"Reject {ids.Count} {ModuleConfig.ModuleSettings.PluralName}", $"Reject {ids.Count} {ModuleConfig.ModuleSettings.PluralName}? These {ModuleConfig.ModuleSettings.PluralName} will not be considered in User-App Readiness reports. ", "Reject");
                break;
            case "pending":
                confirmRes = ConfirmWindow.ShowWarning($"Return {ModuleConfig.ModuleSettings.PluralName} to Pending Queue", $"Return {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to the Pending queue? This will change the {ModuleConfig.ModuleSettings.PluralName} status but will not remove any existing supercedence links.", "Return to Pending");
                break;
            case "rationalise":
                confirmRes = ConfirmWindow.ShowWarning($"Manually move {ModuleConfig.ModuleSettings.PluralName} to Rationalised Queue", $"Manually move {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to the Rationalised queue? This will change the {ModuleConfig.ModuleSettings.PluralName} status but will not remove any existing supercedence links.", "Move to Rationalised");
                break;
        }

        if (!confirmRes) return;
        TaskUtilities.FireAndForgetAsync(RationaliseAppsTask(action, ids), IsBusy, "Rationalise Apps");
    }

    /// <summary>
    /// Calls the Applications CRUD method that matches action and forwards its response.
    /// </summary>
    private async Task RationaliseAppsTask(string action,  List<int> appIds)
    {
        MsMessage? response = null;
        switch (action)
        {
            case "accept":
                response = await _api.Applications.Crud.AcceptAsync(appIds);
                break;
            case "reject":
                response = await _api.Applications.Crud.RejectAsync(appIds);
                break;
            case "pending":
                response = await _api.Applications.Crud.PendingAsync(appIds);
                break;
            case "rationalise":
                response = await _api.Applications.Crud.RationaliseAsync(appIds);
                break;
        }

        ReloadReportRequest?.Invoke(this, response);
    }

    private void OnClear(object sender, RoutedEventArgs e)
    {
        var ids = GetIdsFromGrid();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            return;
        }

        if (!ConfirmWindow.ShowWarning($"Clear Rationalised {ModuleConfig.ModuleSettings.SingularName}", $"Confirm clear rationalisation from {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", "Clear Rationalisation"))
            return;

        TaskUtilities.FireAndForgetAsync(ClearRationaliseAppsTask(ids), IsBusy, "Rationalise Apps");
    }

    /// <summary>
    /// Clearing reuses SupersedeAsync with a null target and false as the last argument, where
    /// superseding to a target passes true.
    /// </summary>
    private async Task ClearRationaliseAppsTask(List<int> appIds)
    {
        var response = await _api.Applications.Crud.SupersedeAsync(appIds, null, false);
        ReloadReportRequest?.Invoke(this, response);
    }
    #endregion


    #region Generic Grid Controls

    private AdvCopyWindow? _advCopyWindow;

    /// <summary>
    /// Opens the advanced copy window for the grid's selected rows. If LoadGridView returns false,
    /// the window is not shown.
    /// </summary>
    private void Copy_OnClick(object sender, RoutedEventArgs e)
    {
        if (GridView?.SelectedItems == null || GridView.SelectedItems.Count == 0)
        {
            MessageBox.Show("No rows selected");
            return;
        }

        _advCopyWindow ??= new AdvCopyWindow();
        if (!_advCopyWindow.LoadGridView(GridView)) return;
        _advCopyWindow.ShowDialog();
    }
    #endregion

    #endregion

    #region Add & Remove Blueprint Menu

    /// <summary>
    /// Set once the shared styles and templates have been edited, so later calls only rebind the
    /// item sources.
    /// </summary>
    private bool _blueprintMenuBuilt;

    /// <summary>
    /// Dynamically build a treeview for the blueprint menu from the server tree returned
    /// and bind the menu item click event handlers
    /// </summary>
    private void BuildBlueprintMenuItems()
    {
        // Both submenus list the project's blueprint tree, as the module grid's do. Their items
        // are made only when a submenu opens, so after the templates below are built.
        AddToBlueprintItem.ItemsSource = ProjectConfig.BlueprintTree;
        RemoveFromBlueprintItem.ItemsSource = ProjectConfig.BlueprintTree;

        if (_blueprintMenuBuilt)
            return;

        // Each style gains a Visibility setter bound to IsVisible[ModuleTypeId] through a bool
        // converter, and each template's visual tree is replaced with one built for this module.
        // The guard keeps these resource edits to one pass per menu instance.
        _blueprintMenuBuilt = true;

        // Wire up visibility
        ((Style?)TryFindResource("CtxAddToBlueprintMenuStyle"))?.Setters.Add(new Setter(VisibilityProperty, new Binding($"IsVisible[{ModuleTypeId}]") { Converter = new BoolToVisibilityConverter() }));
        ((Style?)TryFindResource("CtxRemoveFromBlueprintMenuStyle"))?.Setters.Add(new Setter(VisibilityProperty, new Binding($"IsVisible[{ModuleTypeId}]") { Converter = new BoolToVisibilityConverter() }));

        // Generate tree
        ((HierarchicalDataTemplate)TryFindResource("CtxAddToBlueprintMenuTemplate")).VisualTree = UIHelper.GetBlueprintMenuTemplate(ModuleTypeId);
        ((HierarchicalDataTemplate)TryFindResource("CtxRemoveFromBlueprintMenuTemplate")).VisualTree = UIHelper.GetBlueprintMenuTemplate(ModuleTypeId);
    }

    #endregion

    #region Deploy Unit Menu

    /// <summary>
    /// Shows the deployment unit submenu only when the project's deployment unit config has an
    /// entry for this module and that entry is enabled. Header and icon come from the deployment
    /// unit module's settings, and both sub-entries need the populate role.
    /// </summary>
    private void BuildDeploymentUnitMenuItems(ProjectSettings projectConfig)
    {
        DeploymentUnitsMenuItem.Header = projectConfig.DeploymentUnit.Settings.ModuleSettings.PluralName;
        DeploymentUnitsMenuItem.Icon = FontIcons.CreateImageSourceFromCode(projectConfig.DeploymentUnit.Settings.ModuleSettings.FontIconCode, FontIcons.BrushColor.Normal, 100d);

        var moduleIsEnabled = Visibility.Collapsed;
        if (projectConfig.DeploymentUnit.ModuleConfig.ContainsKey(ModuleTypeId))
            if (projectConfig.DeploymentUnit.ModuleConfig[ModuleTypeId].IsEnabled)
                moduleIsEnabled = Visibility.Visible;

        DeploymentUnitsMenuItem.Visibility = moduleIsEnabled;
        DeploymentUnitsMenuItemAdd.Visibility = _api.User.IsInRole("DeploymentUnit-PopulateDeploymentUnits") ? Visibility.Visible : Visibility.Collapsed;
        DeploymentUnitsMenuItemRemove.Visibility = _api.User.IsInRole("DeploymentUnit-PopulateDeploymentUnits") ? Visibility.Visible : Visibility.Collapsed;
    }

    #endregion
        
    #region Updateable Fields
    /// <summary>
    /// Builds the Update Fields tree from the module's detail fields, sorting visible, writable
    /// fields into five categories by control type. Empty categories are left out, and the rest
    /// appear in the order text, dropdowns, numbers, dates, checkboxes. Leaves carry MenuFilterType
    /// (the control type) and MenuFilterStr (the internal name) for OnUpdateFieldsMenuItem.
    /// </summary>
    private void BuildUpdateableFieldsMenuItems(SettingsCollection moduleConfig)
    {
        var tree = new MenuItemsCollection();

        // Setup icons images
        var mText = new MenuItem
        {
            Text = "Text Fields",
            FontIcon = FontIcons.TextField,
        };

        var mDropdown = new MenuItem
        {
            Text = "Dropdowns",
            FontIcon = FontIcons.DropdownField,
        };

        var mNumber = new MenuItem
        {
            Text = "Numbers",
            FontIcon = FontIcons.NumberField,
        };

        var mDateTime = new MenuItem
        {
            Text = "Dates Times",
            FontIcon = FontIcons.DateField,
        };

        var mBool = new MenuItem
        {
            Text = "Checkboxes",
            FontIcon = FontDictionary.Icons["check-double"],
        };

        foreach (var field in moduleConfig.DetailFields)
        {
            // A field that is hidden, or read-only by either flag, gets no entry.
            if (!field.IsVisible || field.IsReadOnly || field.MsIsReadOnly) continue;
            var fieldNameNice = field.DisplayName;

            // Three candidate leaves are made for every field, but only the one matching its type
            // is added. Each keeps a shallow copy of the field in Tag for the edit popup.
            var mItem10 = new MenuItem
            {
                Text = fieldNameNice,
                FontIcon = FontIcons.TextField,
                MenuFilterType = field.MsControlType,
                MenuFilterStr = field.MsInternalName,
                Tag = field.ShallowCopy(),
                ToolTip = field.Tooltip
            };

            var mItem30 = new MenuItem
            {
                Text = fieldNameNice,
                FontIcon = FontDictionary.Icons["sort-numeric-down"],
                MenuFilterType = field.MsControlType,
                MenuFilterStr = field.MsInternalName,
                Tag = field.ShallowCopy(),
                ToolTip = field.Tooltip
            };

            var mItem40 = new MenuItem
            {
                Text = fieldNameNice,
                FontIcon = FontIcons.DateField,
                MenuFilterType = field.MsControlType,
                MenuFilterStr = field.MsInternalName,
                Tag = field.ShallowCopy(),
                ToolTip = field.Tooltip
            };

            // Control types not listed below add nothing.
            switch (field.MsControlType.ToLower())
            {
                case "textline":
                case "multiline":
                    mText.Items.Add(mItem10);
                    break;

                case "list":
                    var mSubMenu = new MenuItem
                    {
                        Text = fieldNameNice,
                        FontIcon = FontIcons.DropdownField
                    };

                    // Dropdown values come from the VisibleDropdownMenus entry whose key equals
                    // the field's internal name, ignoring case. Each value's MenuItemId becomes
                    // its MenuFilterId.
                    foreach (var keyval in moduleConfig.VisibleDropdownMenus)
                    {
                        if (!keyval.Key.Equals(field.MsInternalName, StringComparison.CurrentCultureIgnoreCase)) continue;

                        foreach (var item in keyval.Value)
                        {
                            var mItem = new MenuItem
                            {
                                Text = item.ItemValue,
                                MenuFilterType = field.MsControlType,
                                MenuFilterStr = field.MsInternalName,
                                MenuFilterId = item.MenuItemId,
                                ToolTip = field.Tooltip
                            };

                            mSubMenu.Items.Add(mItem);
                        }
                    }

                    // A dropdown with no values is left out entirely, including its Clear entry.
                    if (mSubMenu.Items.Count <= 0)
                        break;

                    var mItemClear = new MenuItem
                    {
                        Text = "Clear",
                        MenuFilterType = field.MsControlType,
                        MenuFilterStr = field.MsInternalName,
                        MenuFilterId = 0,
                        ToolTip = field.Tooltip
                    };
                    // Clear goes first, with id 0, which OnUpdateFieldsMenuItem sends as an empty
                    // value.
                    mSubMenu.Items.Insert(0, mItemClear);

                    mDropdown.Items.Add(mSubMenu);
                    break;

                case "utcoffset":
                case "long":
                case "int":
                case "decimal":
                    mNumber.Items.Add(mItem30);
                    break;

                case "datetime":
                    mDateTime.Items.Add(mItem40);
                    break;

                case "bool":
                    // A checkbox field gets a submenu of two leaves, whose Tag string is the value
                    // written.
                    var mBoolMenu = new MenuItem
                    {
                        Text = fieldNameNice,
                        FontIcon = FontDictionary.Icons["check-double"],
                        ToolTip = field.Tooltip
                    };

                    var mBCheckedItem10 = new MenuItem
                    {
                        Text = "Checked",
                        FontIcon = FontDictionary.Icons["check-circle"],
                        MenuFilterType = field.MsControlType,
                        MenuFilterStr = field.MsInternalName,
                        Tag = "true",
                    };

                    var mBUnCheckedItem20 = new MenuItem
                    {
                        Text = "Unchecked",
                        FontIcon = FontDictionary.Icons["circle"],
                        MenuFilterType = field.MsControlType,
                        MenuFilterStr = field.MsInternalName,
                        Tag = "false",
                    };

                    mBoolMenu.Items.Add(mBCheckedItem10);
                    mBoolMenu.Items.Add(mBUnCheckedItem20);
                    mBool.Items.Add(mBoolMenu);
                    break;
            }
        }

        if (mText.Items.Count > 0)
            tree.Add(mText);
        if (mDropdown.Items.Count > 0)
            tree.Add(mDropdown);
        if (mNumber.Items.Count > 0)
            tree.Add(mNumber);
        if (mDateTime.Items.Count > 0)
            tree.Add(mDateTime);
        if (mBool.Items.Count > 0)
            tree.Add(mBool);

        UpdateFieldsMenuItem.ItemsSource = tree;
    }
    #endregion

    #region Updatable Custom Forms
    /// <summary>
    /// Lists the visible tabs that map to a custom form type for this module. A tab whose name
    /// cannot be completed or looked up is skipped. Each entry carries the form type id in
    /// MenuFilterId.
    /// </summary>
    private void BuildCustomFormsMenuItems(SettingsCollection moduleConfig)
    {
        var tree = new MenuItemsCollection();

        foreach (var tabItem in moduleConfig.Tabs)
        {
            if (!tabItem.IsVisible) continue;
            if (!CustomFormTypes.TryCompleteFormName((ModuleType)ModuleTypeId, tabItem.MsInternalName, out var completeName) )
                continue;
            if (!CustomFormTypes.TryGetCustomFormType(completeName, out var cf))
                continue;

            tree.Add(new MenuItem { Text = tabItem.DisplayName, MenuFilterType = "customform", MenuFilterId = cf.Id });
        }

        UpdateCustomFormMenuItem.ItemsSource = tree;
    }
    #endregion

    #region Custom Buttons
    /// <summary>
    /// Replaces the configured buttons on the context menu. A tree of allowed buttons is built
    /// under a temporary RadMenuItem, old entries tagged CustomButton are removed, and the new
    /// top-level entries are moved in just after CustomButtonsInsertPoint.
    /// </summary>
    private void BuildCustomButtons(UserAccount user, MainViewModel vm)
    {
        //***  Get Custom Buttons ***
        var buttons = vm.ProjectConfig.Core[ModuleTypeId].RawUIButtonsList;

        var iconTemplate = (DataTemplate)ContextMenu.TryFindResource("ContextMenuIconTemplate");
        var customButtonStyle = (Style)ContextMenu.TryFindResource("CtxCustomButtonStyle");

        // The user's role group ids, as a set for the grant checks in BuildButtonTree.
        var userRoles = vm.Api.User.RoleGroupIds.Distinct().ToHashSet();

        // The index just after the insert point item, or 0 if it is not found.
        var insertIndex = GetButtonIndex(ContextMenu, "CustomButtonsInsertPoint");

        var newGridContextMenu = BuildButtonTree(user, new RadMenuItem(), buttons, userRoles, iconTemplate, customButtonStyle);
        // The insert point item is made visible only when some button is allowed; it is not hidden
        // again here.
        if (newGridContextMenu.Items.Count > 0)
            CustomButtonsInsertPoint.Visibility = Visibility.Visible;


        // ***  Rip off the old custom elements ***
        for (var cntr = ContextMenu.Items.Count - 1; cntr >= 0; cntr--)
        {
            // Walking backwards keeps the indexes valid while items are removed.
            if (ContextMenu.Items[cntr] is not RadMenuItem { Tag: not null } item)
                continue;

            if (item.Tag.ToString() == "CustomButton")
                ContextMenu.Items.RemoveAt(cntr);
        }

        // ***  Generate INSERT right menus TREE ***
        for (var cntr = newGridContextMenu.Items.Count - 1; cntr >= 0; cntr--)
        {
            // Going from last to first and inserting each at the same index keeps the original
            // order: C goes in first, then B before it, then A before B.
            if (newGridContextMenu.Items[cntr] is not RadMenuItem mi)
                continue;
            // Each item leaves the temporary parent first, because a WPF element can have only one
            // logical parent.
            newGridContextMenu.Items.Remove(mi);
            mi.Tag = "CustomButton";
            ContextMenu.Items.Insert(insertIndex, mi);
        }
    }

    /// <summary>
    /// Adds every button the user may use to root, recursing into child buttons so they nest under
    /// their parent. A button is allowed when any of its three grant role group ids is in
    /// userRoles. A missing grant becomes -1, which matches only if -1 is among the user's ids. A
    /// refused parent hides its whole subtree.
    /// </summary>
    private RadMenuItem BuildButtonTree(UserAccount user, RadMenuItem root, List<MsButton> buttons, HashSet<int> userRoles, DataTemplate iconTemplate, Style customButtonStyle)
    {
        foreach (var button in buttons)
        {
            //*** User NOT allowed? ***
            if (!userRoles.Contains(button.GrantRoleGroup1Id ?? -1) &&
                !userRoles.Contains(button.GrantRoleGroup2Id ?? -1) &&
                !userRoles.Contains(button.GrantRoleGroup3Id ?? -1))
                continue;

            var mi = ConvertMsButtonToRadMenuItem(user, button, iconTemplate, customButtonStyle);

            //*** Clone down list of buttons ***
            if (button.Items.Any())
            {
                mi = BuildButtonTree(user, mi, button.Items.ToList(), userRoles, iconTemplate, customButtonStyle);
            }

            root.Items.Add(mi);
        }

        return root;
    }

    private RadMenuItem ConvertMsButtonToRadMenuItem(UserAccount user, MsButton msButton, DataTemplate iconDataTemplate, Style customButtonStyle)
    {
        // A label of four dashes makes a separator, shown or collapsed according to IsEnabled.
        if (msButton.ButtonLabel == "----")
            return new RadMenuItem
            {
                IsSeparator = true,
                Visibility = msButton.IsEnabled ? Visibility.Visible : Visibility.Collapsed
            };

        // The MsButton itself is the CommandParameter, which OnCustomButton reads back. Disabled
        // buttons are collapsed, not removed.
        var mi = new RadMenuItem
        {
            Header = msButton.ButtonLabel,
            IconTemplate = iconDataTemplate,
            ItemContainerStyle = customButtonStyle,
            CommandParameter = msButton,
            Visibility = msButton.IsEnabled ? Visibility.Visible : Visibility.Collapsed,
        };
        
        if (!string.IsNullOrWhiteSpace(msButton.ButtonToolTip))
        {
            // show tooltip popup on selected item
            var tooltipTemplate = (DataTemplate)ContextMenu.TryFindResource("TooltipTemplate");
            RadToolTipService.SetToolTipContentTemplate(mi, tooltipTemplate);
            RadToolTipService.SetToolTipContent(mi, msButton.ButtonToolTip);
            // The tooltip stays up for 60000 ms, which is one minute.
            RadToolTipService.SetShowDuration(mi, 60000);
        }
        
        // Buttons with no email, script or action act as headers, so their clicks are marked
        // handled.
        if (msButton.SendEmailId is null && msButton.RunScriptId is null && msButton.RunActionId is null)
        {
            mi.Command = null;
            mi.Click += IgnoreClick_OnClick;
        }


        if (!string.IsNullOrWhiteSpace(msButton.FontIcon))
            mi.Icon = FontIcons.CreateImageSourceFromName(msButton.FontIcon, FontIcons.BrushColor.Normal, 16d);
        return mi;
    }

    /// <summary>
    /// Returns one past the position of the last item named buttonName, or 0 when none matches; a
    /// match at index 4 gives 5.
    /// </summary>
    private static int GetButtonIndex(RadMenuItem ctx, string buttonName)
    {
        var count = 0;
        foreach (var obj in ctx.Items)
        {
            if (obj is RadMenuItem item && item.Name == buttonName)
            {
                count = ctx.Items.IndexOf(obj);
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Marking the event handled stops the routed Click from bubbling to handlers higher in the
    /// menu.
    /// </summary>
    private void IgnoreClick_OnClick(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
    }
    #endregion

    #region Disposing
    /// <summary>
    /// Drops the references to two cached dialogs. The other cached windows and the event's
    /// subscribers are left as they are.
    /// </summary>
    public void Dispose()
    {
        _updatePropertyWindow = null;
        _customFormFilterOrUpdateWindow = null;
    }
    #endregion
}
