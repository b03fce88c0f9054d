/*
 * Manages a project's resource files and the blueprint flag commands for the administration
 * screen. Resources can be renamed, removed after a confirmation, or downloaded to a file the user
 * picks. Each resource is grouped into a category tree built from the bracketed paths in its
 * Comment, and each tree node lists attachment ids in FilterKeys. Choosing a node fetches the
 * attachments again and keeps only those ids in ProjectResourcesFiltered. The blueprint part wires
 * role-gated commands and sets or clears flags on the selected blueprints or folders, then reloads
 * the blueprint tree; most async work is handed to TaskUtilities.FireAndForgetAsync together with
 * IsBusy and a status text.
 */
using System;
using System.Linq;
using System.IO.Pipes;
using System.Text.RegularExpressions;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View;
using RalreLia.Shared.Extensions;
using RalreLia.Wpf.ViewModel.Common;
using Microsoft.Win32;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Telerik.Windows.Controls;
using RalreLia.Shared.Util;
using RalreLia.Wpf.View.Common;
using RalreLia.Wpf.View.Common.Reports;
using MenuItem = RalreLia.Shared.Settings.Menus.MenuItem;

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel : ObservableObject, IAlertUI
{
    private async Task SetProjectResourceInternalNameTask(int id, string internalName)
    {
        // The single id is wrapped in a one-element list to fit the UpdateSingleProperty shape,
        // and the new name goes in the third argument.
        await _api.Project.ResourceFiles.UpdateAttachmentInternalNameAsync(new UpdateSingleProperty(new List<int> { id }, "", internalName));
        // The resource list is fetched again after the update so the screen shows the name that
        // was stored.
        await GetProjectResourcesTask();
    } 
    
    public RelayCommand<AttachmentListItem> RemoveProjectResourceCommand { get; private set; }
    private void RemoveProjectResource(AttachmentListItem attachment)
    {
        // If the user declines, the method returns before any API call and nothing is deleted.
        if (!ConfirmWindow.ShowDelete("Remove Project Resource", "Delete the file: '" + attachment.FileNameOrig + "'?", "Delete"))
        {
            return;
        }
        // Calling RemoveProjectResourceTask starts the work right away; the running task is then
        // handed off with IsBusy and a status text.
        TaskUtilities.FireAndForgetAsync(RemoveProjectResourceTask(attachment.AttachmentId), IsBusy, "Removing Resource");
    }
    
    private async Task RemoveProjectResourceTask(int id)
    {
        // The attachment is removed within the current project (_api.ProjectId), and then the list
        // is fetched again so the removed entry disappears.
        await _api.Project.ResourceFiles.RemoveAsync(_api.ProjectId, id);
        await GetProjectResourcesTask();
    } 
    
    public RelayCommand<AttachmentListItem> DownloadProjectResourceCommand { get; private set; }
    public void DownloadProjectResource(AttachmentListItem attachment)
    {
        TaskUtilities.FireAndForgetAsync(DownloadProjectResourceTask(attachment.AttachmentId, attachment.FileNameOrig), IsBusy, "Downloading Resource");
    }

    /// <summary>
    /// The whole file is downloaded into memory before the save dialog opens, so a cancelled dialog
    /// throws away bytes that were already transferred.
    /// </summary>
    public async Task DownloadProjectResourceTask(int attachmentId, string attachmentName)
    {
        byte[] bytes = await _api.Project.ResourceFiles.DownloadAttachmentAsync(attachmentId);
        SaveFileDialog saveFileDialog = new SaveFileDialog { FileName = attachmentName };
        if (saveFileDialog.ShowDialog() == true)
        {
            try
            {
                // The StreamWriter's using block disposes this stream, because a StreamWriter
                // closes its underlying stream by default.
                Stream stream = saveFileDialog.OpenFile();

                using (StreamWriter sr = new StreamWriter(stream))
                {
                    // The bytes are written straight to BaseStream, which skips the writer's text
                    // encoding, so the saved file matches the downloaded bytes exactly.
                    await sr.BaseStream.WriteAsync(bytes, 0, bytes.Length);
                }
                this.AlertUI("Resource Downloaded", MsMessageStatus.Success);;
            }
            catch (NotSupportedException ns)
            {
                // Only NotSupportedException is caught and shown in a dialog centred on the main
                // window; any other exception from opening or writing the file reaches the caller.
                RadWindow.Alert(new DialogParameters() { Content = ns.Message, Owner = Application.Current.MainWindow, DialogStartupLocation = WindowStartupLocation.CenterOwner });
            }
        }
    }
    
    /// <summary>
    /// Holds the full resource list. SetProperty raises change notification only when a different
    /// list instance is assigned.
    /// </summary>
    public List<AttachmentListItem> ProjectResources
    {
        get => _projectResources;
        set => SetProperty(ref _projectResources, value);
    }
    
    /// <summary>
    /// Holds the list that LoadSelectedResourceCategory builds for the selected category node.
    /// </summary>
    public List<AttachmentListItem> ProjectResourcesFiltered
    {
        get => _projectResourcesFiltered;
        set => SetProperty(ref _projectResourcesFiltered, value);
    }
    
    public ObservableCollection<MenuItem> ResourceCategories
    {
        get => _resourceCategories;
        set => SetProperty(ref _resourceCategories, value);
    }

    /// <summary>
    /// The selected category node. Assigning a new one triggers a server reload of the filtered
    /// list.
    /// </summary>
    public MenuItem SelectedResourceCategory
    {
        get => _selectedResourceCategory;
        set
        {
            // Returning early on the same reference means re-selecting the current node does not
            // start another fetch.
            if (value == _selectedResourceCategory)
                return;
            SetProperty(ref _selectedResourceCategory, value);
            SelectedResourceCategoryChanged(SelectedResourceCategory);
        }
    }

    /// <summary>
    /// Builds the category tree from bracketed paths in each resource's Comment. For example, a
    /// Comment of "[Electrical\Panels] [Mechanical]" yields the paths "Electrical\Panels" and
    /// "Mechanical". The first path creates the nodes keyed "electrical\" and "electrical\panels\",
    /// and the attachment id is added to both nodes. Because of this, a parent node's count
    /// includes its children's resources.
    /// </summary>
    private void BuildResourceCategories(List<AttachmentListItem> resources)
    {
        ResourceCategories = new ObservableCollection<MenuItem>();

        string expandedPath = "";
        string selectedPath = "";

        MenuItem AllResourceMenu = new MenuItem("** All Resources **");
        MenuItem NoCategoryResourceMenu = new MenuItem("** No Category **");
        Dictionary<string, MenuItem> menuDictionary = new Dictionary<string, MenuItem>();

        // The lazy ".*?" makes each bracket pair its own match, instead of one match running from
        // the first "[" to the last "]".
        var regex = new Regex("\\[.*?\\]");

        foreach (var resource in resources)
        {
            string attachmentId = resource.AttachmentId.ToString(); 
            // Every resource is counted under All Resources, whether or not it has a category.
            AllResourceMenu.FilterKeys.Add(attachmentId);
            if (string.IsNullOrEmpty(resource.Comment))
            {
                NoCategoryResourceMenu.FilterKeys.Add(attachmentId);
            }
            else
            {
                List<string> blueprintPathList = new List<string>();
                foreach (Match match in regex.Matches(resource.Comment))
                {
                    blueprintPathList.Add(match.Value.Replace("[", "").Replace("]", ""));
                }

                // A non-empty Comment with no bracketed text is treated the same as an empty
                // Comment.
                if (!blueprintPathList.Any())
                {
                    NoCategoryResourceMenu.FilterKeys.Add(attachmentId);
                }
                else
                {
                    foreach (string raw in blueprintPathList)
                    {
                        string filterPath = raw.TrimSafe();

                        // A blank bracket such as "[ ]" is skipped here. The resource has already
                        // produced a non-empty path list, so it is not added to No Category
                        // either.
                        if (!string.IsNullOrWhiteSpace(filterPath))
                        {
                            string[] parts = filterPath.Split('\\');

                            string currentPath = "";
                            string previousPath = "";
                            foreach (string part in parts)
                            {
                                currentPath += part + "\\";
                                // Keys are lowercased, so "Electrical" and "electrical" share one
                                // node, and the node shows the spelling seen first.
                                currentPath = currentPath.ToLower();

                                if (!menuDictionary.ContainsKey(currentPath))
                                {
                                    MenuItem baseItem = new MenuItem(part);
                                    menuDictionary.Add(currentPath, baseItem);
                                    // On the first part previousPath is "", and no key is ever ""
                                    // because every key ends with "\". So a first segment always
                                    // becomes a top-level item, and deeper segments attach under
                                    // their parent.
                                    if (menuDictionary.ContainsKey(previousPath))
                                    {
                                        // Insert this item sorted in the tree
                                        int pos;
                                        // The loop finds the first sibling whose text sorts after
                                        // the new one, ignoring case. Inserting there keeps
                                        // children ordered, so inserting "B" among "A" and "C"
                                        // puts it at position 1.
                                        for (pos = 0;
                                            pos < menuDictionary[previousPath].Items.Count;
                                            pos++)
                                        {
                                            if (string.Compare(menuDictionary[previousPath].Items[pos].Text,
                                                    baseItem.Text, StringComparison.OrdinalIgnoreCase) > 0)
                                            {
                                                break;
                                            }
                                        }

                                        // The node is inserted before the counts are appended at
                                        // the end of the method, so sorting uses the bare names.
                                        menuDictionary[previousPath].Items.Insert(pos, baseItem);
                                    }
                                    else
                                    {
                                        ResourceCategories.Add(baseItem);
                                    }
                                }

                                //Always add the filter to the current path/resource
                                menuDictionary[currentPath].FilterKeys.Add(attachmentId);

                                //see if this is the path we want to "select"
                                if (expandedPath == attachmentId)
                                {
                                    menuDictionary[currentPath].IsExpanded = true;
                                    selectedPath = currentPath;
                                }

                                previousPath = currentPath;
                            }
                        }
                    }
                }
            }

        }

        // Top-level items were added in the order they were met, so they are sorted here. The two
        // special items are then inserted at index 0 in turn, leaving All Resources first and No
        // Category second.
        ResourceCategories = new ObservableCollection<MenuItem>(ResourceCategories.OrderBy(x => x.Text));
        ResourceCategories.Insert(0, NoCategoryResourceMenu);
        ResourceCategories.Insert(0, AllResourceMenu);
        foreach (var blueprint in menuDictionary.Values)
        {
            // Counts are appended only after every resource has been processed, so each label
            // shows its final total, for example "Panels (3)".
            blueprint.Text += $" ({blueprint.FilterKeys.Count})"; 
        }
        
        NoCategoryResourceMenu.Text += $" ({NoCategoryResourceMenu.FilterKeys.Count})"; 
        AllResourceMenu.Text += $" ({AllResourceMenu.FilterKeys.Count})";

        // The menu items are created fresh on each build, so this assignment always differs from
        // the previous selection and starts a reload through the setter. No Category is chosen
        // when selectedPath matches no node.
        SelectedResourceCategory = menuDictionary.ContainsKey(selectedPath) ? menuDictionary[selectedPath] : NoCategoryResourceMenu;
    }

    private void SelectedResourceCategoryChanged(MenuItem item)
    {
        TaskUtilities.FireAndForgetAsync(LoadSelectedResourceCategory(item), IsBusy, "Getting Project Resources");
    }
    
    private async Task LoadSelectedResourceCategory(MenuItem item)
    {
        // A null item leaves ProjectResourcesFiltered as it was.
        if (item == null)
        {
            return;
        }

        // The list is fetched again from the server rather than taken from ProjectResources, so
        // the filter applies to the current server contents.
        List<AttachmentListItem> resources = await _api.Project.ResourceFiles.GetAttachmentsAsync(_api.ProjectId);

        // The loop walks backwards so that RemoveAt does not shift the indices of elements not yet
        // checked.
        for (int i = resources.Count - 1; i >= 0; i--)
        {
            // FilterKeys holds ids as strings, so the id is turned into a string before the
            // lookup.
            if (!item.FilterKeys.Contains(resources[i].AttachmentId.ToString()))
            {
                resources.RemoveAt(i);
            }
        }

        ProjectResourcesFiltered = resources;
    }

    private void WireCommandsBlueprints()
    {
        // Reload, export and the three copy commands have no CanExecute check. Each remaining
        // blueprint command is enabled only for users in the "Manage-Project-Blueprints" role.
        ReloadBlueprintTreeCommand = new RelayCommand(ReloadBlueprintTree);
        ExportBlueprintTreeCommand = new RelayCommand(ExportBlueprintTree);

        CreateBlueprintCommand = new RelayCommand<BlueprintTreeItem>(CreateBlueprint,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        CreateBlueprintsCommand = new RelayCommand<BlueprintTreeItem>(CreateBlueprints,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        CreateBlueprintFolderCommand = new RelayCommand<BlueprintTreeItem>(CreateBlueprintFolder,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        RenameBlueprintOrFolderCommand = new RelayCommand<BlueprintTreeItem>(RenameBlueprintOrFolder,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        RemoveBlueprintOrFolderCommand = new RelayCommand<BlueprintTreeItem>(RemoveBlueprintOrFolder,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));
        
        RemoveBlueprintsCommand = new RelayCommand<IEnumerable>(RemoveBlueprints,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        CutBlueprintOrFolderCommand = new RelayCommand<BlueprintTreeItem>(CutBlueprintOrFolder,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        PasteBlueprintOrFolderCommand = new RelayCommand<BlueprintTreeItem>(PasteBlueprintOrFolder,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        SetBlueprintFlagCommand = new RelayCommand<BlueprintAdminCmd>(SetBlueprintFlag,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        SetBlueprintFolderFlagCommand = new RelayCommand<BlueprintFolderAdminCmd>(SetBlueprintFolderFlag,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        SetBlueprintBulkFlagCommand = new RelayCommand<BlueprintFlags>(SetBlueprintBulkFlag,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        SetBlueprintFolderBulkFlagCommand = new RelayCommand<BlueprintFolderFlags>(SetBlueprintFolderBulkFlag,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        UnSetBlueprintBulkFlagCommand = new RelayCommand<BlueprintFlags>(UnSetBlueprintBulkFlag,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        UnSetBlueprintFolderBulkFlagCommand = new RelayCommand<BlueprintFolderFlags>(UnSetBlueprintFolderBulkFlag,
            _ => _api.User.IsInRole("Manage-Project-Blueprints"));

        CopyNameCommand = new RelayCommand<BlueprintTreeItem>(CopyName);
            
        CopyFolderAndNameCommand = new RelayCommand<BlueprintTreeItem>(CopyFolderAndName);
            
        CopyFullPathCommand = new RelayCommand<BlueprintTreeItem>(CopyFullPath);
    }

    public RelayCommand<BlueprintFlags> SetBlueprintBulkFlagCommand { get; private set; }

    public void SetBlueprintBulkFlag(BlueprintFlags flag)
    {
        // Only blueprint items are kept, so folders in a mixed selection are ignored. If none
        // remain, a warning is shown and no API call is made.
        List<BlueprintTreeItem> list = SelectedBlueprintsTreeItems.Where(x => x.IsBlueprint).ToList();
        if (list.Count == 0)
        {
            this.AlertUI("No Blueprints Selected", MsMessageStatus.Warning); ;
            return;
        }

        TaskUtilities.FireAndForgetAsync(SetBlueprintBulkFlagTask(list, flag, true), IsBusy, "Updating Blueprints");
    }

    public RelayCommand<BlueprintFlags> UnSetBlueprintBulkFlagCommand { get; private set; }

    public void UnSetBlueprintBulkFlag(BlueprintFlags flag)
    {
        List<BlueprintTreeItem> list = SelectedBlueprintsTreeItems.Where(x => x.IsBlueprint).ToList();
        if (list.Count == 0)
        {
            this.AlertUI("No Blueprints Selected", MsMessageStatus.Warning); ;
            return;
        }

        TaskUtilities.FireAndForgetAsync(SetBlueprintBulkFlagTask(list, flag, false), IsBusy, "Updating Blueprints");
    }

    private async Task SetBlueprintBulkFlagTask(List<BlueprintTreeItem> bps, BlueprintFlags flag, bool isSet)
    {
        // All selected ids go to the server in one call, with the flag value cast to long. The
        // tree is reloaded afterwards so it shows the stored flags.
        List<int> blueprintIds = bps.Where(x => x.IsBlueprint).Select(x => x.ItemId).ToList();
        if (isSet)
        {
            await _api.Project.Blueprints.SetBlueprintsFlagAsync(blueprintIds, (long)flag);
        }
        else
        {
            await _api.Project.Blueprints.UnsetBlueprintsFlagAsync(blueprintIds, (long)flag);
        }

        await GetBlueprintTreeAsync();
    }

    public RelayCommand<BlueprintFolderFlags> SetBlueprintFolderBulkFlagCommand { get; private set; }

    public void SetBlueprintFolderBulkFlag(BlueprintFolderFlags flag)
    {
        // Folders are the items whose IsBlueprint is false, which is the opposite of the filter
        // used by the blueprint bulk commands.
        List<BlueprintTreeItem> list = SelectedBlueprintsTreeItems.Where(x => x.IsBlueprint == false).ToList();
        if (list.Count == 0)
        {
            this.AlertUI("No Folders Selected", MsMessageStatus.Warning); ;
            return;
        }

        TaskUtilities.FireAndForgetAsync(SetFolderBulkFlagTask(list, flag, true), IsBusy, "Updating Folders");
    }

    public RelayCommand<BlueprintFolderFlags> UnSetBlueprintFolderBulkFlagCommand { get; private set; }

    public void UnSetBlueprintFolderBulkFlag(BlueprintFolderFlags flag)
    {
        List<BlueprintTreeItem> list = SelectedBlueprintsTreeItems.Where(x => x.IsBlueprint == false).ToList();
        if (list.Count == 0)
        {
            this.AlertUI("No Folders Selected", MsMessageStatus.Warning); ;
            return;
        }

        TaskUtilities.FireAndForgetAsync(SetFolderBulkFlagTask(list, flag, false), IsBusy, "Updating Folders");
    }

    /// <summary>
    /// Folders are updated one at a time, each call awaited in turn, and only when the local flag
    /// value actually changed. The full Flags value, cast to int, is sent for each folder. If a
    /// call throws, the earlier folders are already stored and the final tree reload does not run.
    /// </summary>
    private async Task SetFolderBulkFlagTask(List<BlueprintTreeItem> fldrs,
        BlueprintFolderFlags flag, bool isSet)
    {
        Task t;
        bool update = false;
        foreach (BlueprintTreeItem fldr in fldrs)
        {
            if (isSet)
            {
                update = TrySetFolderFlag(fldr, flag);
            }
            else
            {
                update = TryUnsetFolderFlag(fldr, flag);
            }

            if (update)
            {
                t = _api.Project.Blueprints.SetFolderFlagsAsync(fldr.ItemId, (int)fldr.Flags);
                await t;
            }
        }

        await GetBlueprintTreeAsync();
    }

    private bool TrySetFolderFlag(BlueprintTreeItem item,
        BlueprintFolderFlags flag)
    {
        bool retVal = false;
        // The tree item keeps its flags as a long, so they are cast to the folder enum to combine
        // them with the requested flag.
        BlueprintFolderFlags currFlag = (BlueprintFolderFlags)item.Flags;

        // if the folder does not already have the flag
        if ((currFlag & flag) == 0)
        {
            // For example, current flags 0b0101 and flag 0b0010 give an AND of 0, so the flags
            // become 0b0111. The item is changed in memory before the server is called.
            currFlag = currFlag | flag;
            item.Flags = (long)currFlag;
            retVal = true;
        }

        return retVal;
    }

    private bool TryUnsetFolderFlag(BlueprintTreeItem item,
        BlueprintFolderFlags flag)
    {
        bool retVal = false;
        BlueprintFolderFlags currFlag = (BlueprintFolderFlags)item.Flags;

        // if the folder has the flag
        if ((currFlag & flag) != 0)
        {
            // XOR clears a bit that the check above found set. For example, 0b0111 ^ 0b0010 gives
            // 0b0101.
            currFlag = currFlag ^ flag;
            item.Flags = (long)currFlag;
            retVal = true;
        }

        return retVal;
    }

    public RelayCommand<BlueprintAdminCmd> SetBlueprintFlagCommand { get; private set; }

    private void SetBlueprintFlag(BlueprintAdminCmd cmd)
    {
        // The command object is passed to SetBlueprintFlagTask unchanged, and that task's progress
        // is shown under IsBusy.
        TaskUtilities.FireAndForgetAsync(SetBlueprintFlagTask(cmd), IsBusy, "Updating Blueprint");
    }
}
