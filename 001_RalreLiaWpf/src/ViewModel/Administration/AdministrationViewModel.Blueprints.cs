/*
 * Blueprint administration for the view model: flag toggling with groups of options that exclude
 * each other, creating, renaming, removing and moving blueprints and folders, CSV export, copying
 * names and paths to the clipboard, and the cross-project settings collections. Most command
 * handlers hand an async task to FireAndForgetAsync or FireAndAwaitAsync together with IsBusy and
 * a status text. Each task that changes data calls _api.Project.Blueprints and then reloads the
 * tree with GetBlueprintTreeAsync. Cut and paste share state only through clipboard text: cut
 * writes a serialized BlueprintTreeItem, and paste reads it back and asks the server to move it.
 */
using System.Collections.ObjectModel;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows;
using RalreLia.Api;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Modules.CoreSettings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Shared.Enum;
using Microsoft.Win32;
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel : ObservableObject, IAlertUI
{
    /// <summary>
    /// Works out the blueprint's new flag set from its current flags and the one flag the command
    /// names. It sends the whole set as a long and then reloads the tree. NotSet clears every flag.
    /// Each link group (loose, bias one way, bias the other way) goes through
    /// SetBlueprintLinkFlags, and any other flag is simply toggled.
    /// </summary>
    private async Task SetBlueprintFlagTask(BlueprintAdminCmd cmd)
    {
        // The stored Flags value is cast back to the enum so the bitwise helpers below can work on
        // it.
        var flags = (BlueprintFlags) cmd.Blueprint.Flags;
        switch (cmd.Flag)
        {
            case BlueprintFlags.NotSet:
                flags = BlueprintFlags.NotSet;
                break;
            case BlueprintFlags.UserAppLinksLoose:
            case BlueprintFlags.UserAppLinksBiasApps:
            case BlueprintFlags.UserAppLinksBiasUsers:
                flags = SetBlueprintLinkFlags(flags, cmd.Flag, BlueprintFlags.UserAppLinksLoose, BlueprintFlags.UserAppLinksBiasApps, BlueprintFlags.UserAppLinksBiasUsers);
                break;
            case BlueprintFlags.AppDeviceLinksLoose:
            case BlueprintFlags.AppDeviceLinksBiasDevices:
            case BlueprintFlags.AppDeviceLinksBiasApps:
                flags = SetBlueprintLinkFlags(flags, cmd.Flag, BlueprintFlags.AppDeviceLinksLoose, BlueprintFlags.AppDeviceLinksBiasDevices, BlueprintFlags.AppDeviceLinksBiasApps);
                break;
            case BlueprintFlags.DeviceUserLinksLoose:
            case BlueprintFlags.DeviceUserLinksBiasUsers:
            case BlueprintFlags.DeviceUserLinksBiasDevices:
                flags = SetBlueprintLinkFlags(flags, cmd.Flag, BlueprintFlags.DeviceUserLinksLoose, BlueprintFlags.DeviceUserLinksBiasUsers, BlueprintFlags.DeviceUserLinksBiasDevices);
                break;
            case BlueprintFlags.MailUserLinksLoose:
            case BlueprintFlags.MailUserLinksBiasUsers:
            case BlueprintFlags.MailUserLinksBiasMail:
                flags = SetBlueprintLinkFlags(flags, cmd.Flag, BlueprintFlags.MailUserLinksLoose, BlueprintFlags.MailUserLinksBiasUsers, BlueprintFlags.MailUserLinksBiasMail);
                break;
            default:
                // XOR toggles only the named bit. For example, with A|B set, toggling B leaves A,
                // and toggling B again gives A|B.
                flags ^= cmd.Flag;
                break;
        }
        // The server receives the full recomputed set, not the single change, so the local
        // calculation above must start from the blueprint's current flags.
        await _api.Project.Blueprints.SetBlueprintFlagsAsync(cmd.Blueprint.ItemId, (long)flags);
        await GetBlueprintTreeAsync();
    }

    public RelayCommand<BlueprintFolderAdminCmd> SetBlueprintFolderFlagCommand { get; private set; }

    private void SetBlueprintFolderFlag(BlueprintFolderAdminCmd cmd)
    {
        // Starts the task without awaiting it, passing IsBusy and the status text shown while it
        // runs.
        SetBlueprintFolderFlagTask(cmd).FireAndForgetAsync(IsBusy, "Updating Blueprint");
    }

    private async Task SetBlueprintFolderFlagTask(BlueprintFolderAdminCmd cmd)
    {
        var flags = (BlueprintFolderFlags) (int) cmd.Blueprint.Flags;
        switch (cmd.Flag)
        {
            case BlueprintFolderFlags.NotSet:
                flags = BlueprintFolderFlags.NotSet;
                break;
            case BlueprintFolderFlags.UniqueAppsFolderBlock:
            case BlueprintFolderFlags.UniqueAppsFolderMove:
                // Each Block/Move pair allows at most one of its two options; SetOneFlagInGroup
                // clears the partner before toggling the chosen flag.
                flags = SetOneFlagInGroup(flags, cmd.Flag, BlueprintFolderFlags.UniqueAppsFolderBlock, BlueprintFolderFlags.UniqueAppsFolderMove);
                break;
            case BlueprintFolderFlags.UniqueUsersFolderBlock:
            case BlueprintFolderFlags.UniqueUsersFolderMove:
                flags = SetOneFlagInGroup(flags, cmd.Flag, BlueprintFolderFlags.UniqueUsersFolderBlock, BlueprintFolderFlags.UniqueUsersFolderMove);
                break;
            case BlueprintFolderFlags.UniqueDevicesFolderBlock:
            case BlueprintFolderFlags.UniqueDevicesFolderMove:
                flags = SetOneFlagInGroup(flags, cmd.Flag, BlueprintFolderFlags.UniqueDevicesFolderBlock, BlueprintFolderFlags.UniqueDevicesFolderMove);
                break;
            case BlueprintFolderFlags.UniqueMailFolderBlock:
            case BlueprintFolderFlags.UniqueMailFolderMove:
                flags = SetOneFlagInGroup(flags, cmd.Flag, BlueprintFolderFlags.UniqueMailFolderBlock, BlueprintFolderFlags.UniqueMailFolderMove);
                break;
            case BlueprintFolderFlags.UniqueBespokeFolderBlock:
            case BlueprintFolderFlags.UniqueBespokeFolderMove:
                flags = SetOneFlagInGroup(flags, cmd.Flag, BlueprintFolderFlags.UniqueBespokeFolderBlock, BlueprintFolderFlags.UniqueBespokeFolderMove);
                break;
            case BlueprintFolderFlags.UniqueDeployUnitFolderBlock:
            case BlueprintFolderFlags.UniqueDeployUnitFolderMove:
                flags = SetOneFlagInGroup(flags, cmd.Flag, BlueprintFolderFlags.UniqueDeployUnitFolderBlock, BlueprintFolderFlags.UniqueDeployUnitFolderMove);
                break;
            default:
                flags ^= cmd.Flag;
                break;
        }
        await _api.Project.Blueprints.SetFolderFlagsAsync(cmd.Blueprint.ItemId, (int) flags);
        await GetBlueprintTreeAsync();
    }

    /// <summary>
    /// Keeps one link group consistent. When setFlag is one of the flags returned by
    /// GetLooseLinkFlags, both bias flags of the group are cleared. Otherwise only the group's
    /// loose flag is cleared, and the other bias flag is left as it is. setFlag is then toggled, so
    /// choosing an option that is already on switches it off. Example: with UserAppLinksBiasApps
    /// set, choosing UserAppLinksLoose clears BiasApps and then sets Loose; choosing Loose again
    /// clears it.
    /// </summary>
    private BlueprintFlags SetBlueprintLinkFlags(BlueprintFlags flags, BlueprintFlags setFlag, BlueprintFlags flgLoose, BlueprintFlags flgBias1, BlueprintFlags flgBias2)
    {
        var fLooseLinks = BlueprintFlagsHelper.GetLooseLinkFlags();
        if ((setFlag & fLooseLinks) != BlueprintFlags.NotSet)
        {
            if ((flags & flgBias1) != 0) flags ^= flgBias1;
            if ((flags & flgBias2) != 0) flags ^= flgBias2;
        }
        else if ((flags & flgLoose) != 0) flags ^= flgLoose;
        // XOR rather than OR, so the same menu choice works as an on/off switch for setFlag.
        flags ^= setFlag;
        return flags;
    }
    
    /// <summary>
    /// Clears whichever group members other than setFlag are currently set, ignoring NotSet
    /// members, and then toggles setFlag. Example: with UniqueAppsFolderBlock set, choosing Move
    /// clears Block and sets Move; choosing Move again clears Move.
    /// </summary>
    private BlueprintFolderFlags SetOneFlagInGroup(BlueprintFolderFlags flags, BlueprintFolderFlags setFlag, BlueprintFolderFlags flg1, BlueprintFolderFlags flg2)
    {
        // The setFlag != flg1 test matters. Without it, a flag that is already set would be
        // cleared here and then set again by the XOR below, so it could never be switched off.
        if (setFlag != flg1 && flg1 != BlueprintFolderFlags.NotSet && (flags & flg1) != 0) flags ^= flg1;
        if (setFlag != flg2 && flg2 != BlueprintFolderFlags.NotSet && (flags & flg2) != 0) flags ^= flg2;
        flags ^= setFlag;
        return flags;
    }
    
    public List<BlueprintTreeItem> Blueprints
    {
        get { return _blueprints; }
        set { SetProperty(ref _blueprints, value); }
    }

    public List<BlueprintTreeItem> SelectedBlueprintsTreeItems
    {
        get { return _selectedBlueprintsTreeItems; }
        set { SetProperty(ref _selectedBlueprintsTreeItems, value); }
    }

    /// <summary>
    /// A null or empty selection returns early, so the last non-empty selection is kept. Items that
    /// are not BlueprintTreeItem are dropped.
    /// </summary>
    public void GridSelectionChanged(IList selectedItems)
    {
        if (selectedItems == null || selectedItems.Count == 0)
        {
            return;
        }
        var items = new List<BlueprintTreeItem>(selectedItems.OfType<BlueprintTreeItem>());
        SelectedBlueprintsTreeItems = items;
    }


    public RelayCommand ReloadBlueprintTreeCommand { get; private set; }

    private void ReloadBlueprintTree()
    {
        GetBlueprintTreeAsync().FireAndForgetAsync(IsBusy, "Getting Blueprints");
    }

    public RelayCommand ExportBlueprintTreeCommand { get; private set; }

    private void ExportBlueprintTree()
    {

        ExportBlueprintTreeTask().FireAndForgetAsync(IsBusy, "Exporting Blueprints");
    }

    /// <summary>
    /// Fetches the list from the server before showing the save dialog, then writes one quoted CSV
    /// row per entry. Cancelling the dialog discards the built text, and the tree is not reloaded
    /// because nothing changes.
    /// </summary>
    private async Task ExportBlueprintTreeTask()
    {
        var getBefore = await _api.Project.Blueprints.GetBlueprintListAsync(0, true);
        var blueprints = new StringBuilder();
        // The header column order must match the field order of the row template below.
        blueprints.AppendLine("\"FolderId\",\"Folder\",\"FolderPath\",\"BlueprintId\",\"BlueprintName\",\"BlueprintPath\",\"IsBlueprint\",\"FolderFlags\",\"BlueprintFlags\"");
        foreach (var bp in getBefore)
        {
            blueprints.AppendLine($"\"{bp.FolderId}\",\"{bp.Folder}\",\"{bp.FolderPath}\",\"{bp.BlueprintId}\",\"{bp.BlueprintName}\",\"{bp.BlueprintPath}\",\"{(bp.IsBlueprint()?"Yes": "No")}\",\"{bp.FolderFlags}\",\"{bp.BlueprintFlags}\"");
        }
        var saveFileDialog = new SaveFileDialog
        {
            FileName = "Blueprint Export.csv",
            Filter = ("Text Files(*.csv)|*.csv|All(*.*)|*"),
        };
        // ShowDialog returns bool?, so GetValueOrDefault treats a null result the same as Cancel.
        if(saveFileDialog.ShowDialog().GetValueOrDefault())
        {
            File.WriteAllText(saveFileDialog.FileName, blueprints.ToString());
            return;
        }
    }

    public RelayCommand<BlueprintTreeItem> CreateBlueprintCommand { get; private set; }

    private void CreateBlueprint(BlueprintTreeItem item)
    {
        CreateNewBlueprintsTask(item,false).FireAndForgetAsync(IsBusy, "Creating Blueprint");
    }
    
    public RelayCommand<BlueprintTreeItem> CreateBlueprintsCommand { get; private set; }

    private void CreateBlueprints(BlueprintTreeItem item)
    {
        CreateNewBlueprintsTask(item, true).FireAndForgetAsync(IsBusy, "Creating Blueprints");
    }

    /// <summary>
    /// Creates one or more blueprints under the selected folder in a single API call. Selecting a
    /// blueprint instead of a folder returns silently. When multiline is true, each entered line
    /// becomes its own request, and the hint text shows that a line may be a backslash path ending
    /// in the blueprint name.
    /// </summary>
    private async Task CreateNewBlueprintsTask (BlueprintTreeItem item, bool multiline)
    {
        if(item.IsBlueprint)
        {
            // Error we need to be selecting a Folder
            return;
        }
        string blueprintName;
        if (!GetInputWindow.TryGetInput("New Blueprint(s)", multiline ? "New Blueprints List. One per line:" : "New Blueprint Name:", multiline, "Blueprint name cannot be blank.", "Blueprint OR Folder\\SubFolder\\Blueprint", true, out blueprintName))
        {
            return;
        }
        var newBpList = new List<NewBlueprintPath>();
        // The text is split on CRLF, CR or LF, and RemoveEmptyEntries drops blank lines. For
        // example, "A\r\n\r\nB\C" gives two requests, "A" and "B\C", both with parent item.ItemId.
        // Lines that hold only spaces are not empty, so they are still sent.
        foreach (var bp in blueprintName.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList())
        {
            newBpList.Add(new NewBlueprintPath(item.ItemId, bp));
        }

        await _api.Project.Blueprints.CreateBlueprintsAsync(newBpList);
        await GetBlueprintTreeAsync();
    }

    public RelayCommand<BlueprintTreeItem> CreateBlueprintFolderCommand { get; private set; }

    private void CreateBlueprintFolder(BlueprintTreeItem item)
    {
        CreateBlueprintFolderTask(item).FireAndForgetAsync(IsBusy, "Creating Folder");
    }

    /// <summary>
    /// Like blueprint creation but for a single folder name, which may also be a backslash path
    /// according to the hint. A blueprint as the target returns silently.
    /// </summary>
    private async Task CreateBlueprintFolderTask(BlueprintTreeItem item)
    {
        if (item.IsBlueprint)
        {
            // Error we need to be selecting a Folder
            return;
        }
        string folderName;
        if (!GetInputWindow.TryGetInput("New Blueprint Folder", "New Blueprint Folder Name:", false, "Blueprint Folder name cannot be blank.", "Folder OR Folder\\SubFolder", false, out folderName))
        {
            return;
        }

        await _api.Project.Blueprints.CreateFolderAsync(new NewBlueprintPath(item.ItemId, folderName));
        await GetBlueprintTreeAsync();
    }
    
    public RelayCommand<BlueprintTreeItem> RenameBlueprintOrFolderCommand { get; private set; }

    private void RenameBlueprintOrFolder(BlueprintTreeItem item)
    {
        RenameBlueprintOrFolderTask(item).FireAndForgetAsync(IsBusy, "Renaming");
    }

    /// <summary>
    /// The same dialog serves both kinds, and its wording follows item.IsBlueprint. That flag also
    /// picks the rename call, since ItemId is looked up as a blueprint or as a folder depending on
    /// it.
    /// </summary>
    private async Task RenameBlueprintOrFolderTask(BlueprintTreeItem item)
    {
        string itemName;
        if (!GetInputWindow.TryGetInput("Rename " + (item.IsBlueprint ? "Blueprint" : "Blueprint Folder"), "Rename " + (item.IsBlueprint ? "Blueprint" : "Blueprint Folder"), item.ItemName, false, (item.IsBlueprint ? "Blueprint" : "Blueprint Folder") + " name cannot be blank.", null, out itemName))
        {
            return;
        }
        if (item.IsBlueprint)
        {
            await _api.Project.Blueprints.RenameBlueprintAsync(item.ItemId, itemName);
        }
        else
        {
            await _api.Project.Blueprints.RenameFolderAsync(item.ItemId, itemName);
        }

        await GetBlueprintTreeAsync();
    }
    
    public RelayCommand<BlueprintTreeItem> RemoveBlueprintOrFolderCommand { get; private set; }
    
    /// <summary>
    /// async void: FireAndAwaitAsync shows a failed API call or reload as an error and clears
    /// IsBusy either way.
    /// </summary>
    private async void RemoveBlueprintOrFolder(BlueprintTreeItem item)
    {

        // Confirmation happens before any busy state is set, so declining changes nothing.
        var title = "Confirm Deletion";
        if (!ConfirmWindow.ShowDelete(title, $"Delete the {(item.IsBlueprint ? "Blueprint" : "Folder")} '{item.ItemName}'?", "Delete"))
        {
            return;
        }
        // Calling Remove() creates the task that FireAndAwaitAsync awaits; the local function
        // captures item from the enclosing call.
        await TaskUtilities.FireAndAwaitAsync(Remove(), IsBusy);

        async Task Remove()
        {
            if (item.IsBlueprint)
            {
                await _api.Project.Blueprints.RemoveBlueprintAsync(item.ItemId);
            }
            else
            {
                await _api.Project.Blueprints.RemoveFolderAsync(item.ItemId);
            }

            await GetBlueprintTreeAsync();
        }
    }

    public RelayCommand<IEnumerable> RemoveBlueprintsCommand { get; private set; }

    /// <summary>
    /// Bulk delete for a grid selection. Folder entries are skipped in the loop, so only blueprints
    /// are removed. Removals run one after another, so an exception stops the remaining deletions
    /// and the reload, and the failure reaches FireAndAwaitAsync.
    /// </summary>
    private async void RemoveBlueprints(IEnumerable items)
    {
        var lstBp = items.OfType<BlueprintTreeItem>().ToList();
        if (!lstBp.Any())
        {
            return;
        }
        var msg = lstBp.Count == 1 ? "Delete the selected blueprint?" : $"Delete the selected {lstBp.Count} blueprints?";
        if (!ConfirmWindow.ShowDelete("Confirm Deletion", msg, "Delete"))
        {
            return;
        }
        await TaskUtilities.FireAndAwaitAsync(Remove(), IsBusy);

        async Task Remove()
        {
            foreach (var item in lstBp)
            {
                if (item.IsBlueprint)        
                {
                    await _api.Project.Blueprints.RemoveBlueprintAsync(item.ItemId);
                }
            }

            await GetBlueprintTreeAsync();
        }
    }
    
    public RelayCommand<BlueprintTreeItem> CutBlueprintOrFolderCommand { get; private set; }

    /// <summary>
    /// Cut only places the serialized item on the clipboard; nothing is moved until a paste onto a
    /// folder. The root is the folder with no ParentId and is refused. Clipboard access can throw,
    /// so a failure is reported as an alert instead of being passed up.
    /// </summary>
    private void CutBlueprintOrFolder(BlueprintTreeItem item)
    {
        if (!item.IsBlueprint && !item.ParentId.HasValue)
        {
            this.AlertUI("You cannot cut the Blueprint Root", MsMessageStatus.Warning);
            return;
        }

        try
        {
            var serialized = item.Serialize();
            Clipboard.SetText(serialized);
            this.AlertUI(item.ItemName + " has been copied to the clipboard.");
        }
        catch (Exception)
        {
            this.AlertUI("Failed to copy " + item.ItemName + " to the clipboard.", MsMessageStatus.Error);
        }
    }
    
    public RelayCommand<BlueprintTreeItem> PasteBlueprintOrFolderCommand { get; private set; }

    /// <summary>
    /// Reads the item back from clipboard text. A move the server refuses is reported as not
    /// moved; any deserialization or API failure lands in the catch below. IsBusy is cleared
    /// either way.
    /// </summary>
    private async void PasteBlueprintOrFolder(BlueprintTreeItem item)
    {
        // A paste target must be a folder, because MoveBlueprintAsync and MoveFolderAsync take the
        // target's ItemId as the new parent.
        if (item.IsBlueprint)
        {
            // Error message
            this.AlertUI("You cannot paste into a Blueprint; Select a Folder.", MsMessageStatus.Warning);
            return;
        }

        BlueprintTreeItem sourceItem = null;
        try
        {
            // Get the clipboard deserialize it
            sourceItem = JsonConvert.DeserializeObject<BlueprintTreeItem>(Clipboard.GetText());
            // Stops a folder from being moved into itself.
            if (!sourceItem.IsBlueprint && sourceItem.ItemId == item.ItemId)
            {
                this.AlertUI("Error, Can not paste from a " + (sourceItem.IsBlueprint ? "Blueprint" : "Folder") + "" +
                                    " to the same " + (sourceItem.IsBlueprint ? "Blueprint" : "Folder") + "", MsMessageStatus.Warning);
                return;
            }
            // A blueprint pasted into its current parent would not change anything, so it is
            // refused before the confirmation is shown.
            if (sourceItem.IsBlueprint && sourceItem.ParentId == item.ItemId)
            {
                this.AlertUI("Error, Pasting Blueprint into the Folder it is already in", MsMessageStatus.Warning);
                return;
            }

            var title = "Confirm Move";
            if (!ConfirmWindow.ShowWarning(title, $"Move the {(sourceItem.IsBlueprint ? "Blueprint" : "Folder")} '{sourceItem.ItemName}' to '{item.ItemName}'?", "Move", "", false))
            {
                return;
            }
            // This method does not use FireAndAwaitAsync, so it sets IsBusy itself, and only after
            // the user confirms. The finally block clears it on every path, including the early
            // returns.
            IsBusy.IsBusy = true;
            bool moved;
            if (sourceItem.IsBlueprint)
            {
                // A false result means the server refused the move. It is reported as an error,
                // but the tree is still reloaded.
                moved = await _api.Project.Blueprints.MoveBlueprintAsync(sourceItem.ItemId, item.ItemId);
            }
            else
            {
                moved = await _api.Project.Blueprints.MoveFolderAsync(sourceItem.ItemId, item.ItemId);
            }
            this.AlertUI($"{(sourceItem.IsBlueprint ? "Blueprint" : "Folder")} '{sourceItem.ItemName}' {(moved ? "moved" : "could not be moved")} to '{item.ItemName}'", moved ? MsMessageStatus.Info : MsMessageStatus.Error);
            await GetBlueprintTreeAsync();
        }
        catch (Exception ex)
        {
            // Once the clipboard item has been read, a failure is the move's or the reload's.
            this.AlertUI(sourceItem == null ? "Failed to retrieve item from clipboard" : ex.Message, MsMessageStatus.Error);
        }
        finally
        {
            IsBusy.IsBusy = false;
        }
    }
    
    public RelayCommand<BlueprintTreeItem> CopyNameCommand { get; private set; }

    private void CopyName(BlueprintTreeItem item)
    {
        try
        {
            Clipboard.SetText(item.ItemName);
            this.AlertUI(item.ItemName + " has been copied to the clipboard.");
        }
        catch (Exception)
        {
            this.AlertUI("Failed to copy " + item.ItemName + " to the clipboard.", MsMessageStatus.Error);
        }
    }
    
    public RelayCommand<BlueprintTreeItem> CopyFolderAndNameCommand { get; private set; }

    private void CopyFolderAndName(BlueprintTreeItem item)
    {
        try
        {
            // Uses only the immediate parent's name, not the whole chain; CopyFullPath builds the
            // full path.
            Clipboard.SetText(item.ParentItemName + "\\" + item.ItemName);
            this.AlertUI(item.ParentItemName + "\\" + item.ItemName + " has been copied to the clipboard.");
        }
        catch (Exception)
        {
            this.AlertUI($"Failed to copy {item.ParentItemName}\\{item.ItemName} to the clipboard.", MsMessageStatus.Error);
        }
    }
    
    public RelayCommand<BlueprintTreeItem> CopyFullPathCommand { get; private set; }

    private void CopyFullPath(BlueprintTreeItem item)
    {
        try
        {
            // Searches Blueprints as it is held now, so the path reflects the last reload.
            var fullPath = GetPathToItem(item.ItemId, item.IsBlueprint, Blueprints);
            Clipboard.SetText(fullPath ?? "");
            this.AlertUI(fullPath + " has been copied to the clipboard.");
        }
        catch (Exception)
        {
            this.AlertUI("Failed to copy path to the clipboard.", MsMessageStatus.Error);
        }
    }

    /// <summary>
    /// Depth-first search for the item with this id and kind, returning its path with backslashes
    /// between names. A node's children are searched before the node itself. When a descendant
    /// matches, the node's name is added in front unless its ParentId is null, so the root's name
    /// is left out. Example: Root &gt; Apps &gt; Office, with Office a blueprint: the search gives
    /// "Office", then "Apps\Office", and Root adds nothing. An empty string means no match.
    /// </summary>
    private string GetPathToItem(int id, bool isBlueprint, List<BlueprintTreeItem> items)
    {
        foreach (var bp in items)
        {
            // SubItems is enumerated directly, so every node in the tree needs a non-null SubItems
            // list.
            if (bp.SubItems.Any())
            {
                string x = GetPathToItem(id, isBlueprint, bp.SubItems);
                // The empty string returned on no match is what tells the parent level to keep
                // looking at the next sibling.
                if (!string.IsNullOrWhiteSpace(x))
                {
                    return bp.ParentId == null ? x : bp.ItemName + "\\" + x;
                }
            }
            // Matching on both id and IsBlueprint keeps a folder and a blueprint that share an
            // ItemId apart.
            if (bp.ItemId == id && bp.IsBlueprint == isBlueprint)
            {
                return bp.ItemName;
            }
        }
        return "";
    }

    /// <summary>
    /// The setter raises a change only when a different collection instance is assigned. Items
    /// added to the current ObservableCollection notify through the collection itself.
    /// </summary>
    public ObservableCollection<ProjectCrossProjectDto> CrossProjectSettings
    {
        get => _crossProjectSettings;
        set
        {
            if (Equals(value, _crossProjectSettings))
            {
                return;
            }

            _crossProjectSettings = value;
            this.OnPropertyChanged("CrossProjectSettings");
        }
    }

    public List<KeyValuePair<int, string>> CrossProjectList
    {
        get => _crossProjectList;
        set
        {
            if (Equals(value, _crossProjectList))
            {
                return;
            }

            _crossProjectList = value;
            this.OnPropertyChanged("CrossProjectList");
        }
    }

    public ObservableCollection<MainModuleSettings> CrossModuleList
    {
        get => _crossModuleList;
        set
        {
            if (Equals(value, _crossModuleList))
            {
                return;
            }

            _crossModuleList = value;
            this.OnPropertyChanged("CrossModuleList");
        }
    }

    /// <summary>
    /// Replaces all three collections with new empty ones, each raising its own property change. It
    /// then fills the module list and starts loading the cross-project settings in the background.
    /// </summary>
    private void OnNavToCrossProjectSettings()
    {
        CrossModuleList = new ObservableCollection<MainModuleSettings>();
        CrossProjectList = new List<KeyValuePair<int, string>>();
        CrossProjectSettings = new ObservableCollection<ProjectCrossProjectDto>();
        // Only core modules whose settings are marked visible are offered in the module list.
        foreach (var i in ModuleTypeHelper.CoreFiveModuleIds)
        {
            if (ProjectConfig.Core[i].ModuleSettings.IsVisible)
            {
                CrossModuleList.Add(ProjectConfig.Core[i].ModuleSettings);
            }
        }
        GetCrossProjectSettings().FireAndForgetAsync(IsBusy, "Getting Settings");
    }
    
    /// <summary>
    /// Both commands share one can-execute rule: the current user must hold the
    /// "CrossProject-Configuration" role. RelayCommand checks this whenever its CanExecute is
    /// queried.
    /// </summary>
    private void WireCrossProjectCommands()
    {
        NewCrossProjectItemCommand = new RelayCommand(NewCrossProjectItem, () => _api.User.IsInRole("CrossProject-Configuration"));
        SyncCrossProjectNowCommand = new RelayCommand(SyncCrossProjectNow, () => _api.User.IsInRole("CrossProject-Configuration"));
    }
}
