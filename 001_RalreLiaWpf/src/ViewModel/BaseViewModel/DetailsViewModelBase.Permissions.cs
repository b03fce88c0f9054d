using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api.Helpers;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Helpers;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Config;
using RalreLia.Shared.Project.Links;
using RalreLia.Shared.Project.LinkSettings;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Testing;
using RalreLia.Shared.Tags;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Commands;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Helpers;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.Properties;
using Telerik.Windows.Controls;
using System.Collections;
using System.Windows;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

public partial class DetailsViewModelBase<TDetails> : CommonViewModelBase, IDetailsObservableObject, IDetailsSettingsCollection, IInstanceId, ILoadInstance, IDetailsObservableObjectCommands, ITestingGrid where TDetails : CommonDetailsViewProperties, IModuleItemDetails
{
    #region Grid Properties

    /// <summary>
    ///     If a delete/link update occurs mid iteration then an exception is thrown. 
    ///     This solved that problem as the loop happens on a copy of the list.
    /// </summary>
    protected List<TestSignOffListItem> GetSelectedItems()
    {
        // Null and empty both give a new empty list, so callers can loop without a null check.
        return SelectedItems == null || SelectedItems.Count == 0 ? [] : SelectedItems;
    }

    private List<TestSignOffListItem>? SelectedItems { get; set; }

    public void TestingGridSelectionChanged(System.Collections.IList? selectedItems)
    {
        // A new list is assigned rather than clearing the old one, so any list handed out earlier
        // by GetSelectedItems keeps the rows it had when it was taken.
        SelectedItems = [];
        if (selectedItems == null || selectedItems.Count == 0)
        {
            SelectedTestSignOff = null;
            return;
        }

        // The first selected row becomes the single current sign-off. Every row must be a
        // TestSignOffListItem, or the cast throws.
        SelectedTestSignOff = (TestSignOffListItem)selectedItems[0];
        foreach (TestSignOffListItem item in selectedItems)
        {
            SelectedItems.Add(item);
        }
    }

    public TestSignOffListItem? SelectedTestSignOff
    {
        get => _selectedTestSignOff;
        set => SetProperty(ref _selectedTestSignOff, value);
    }

    #endregion

    #region Security

    /// <summary>
    ///     Controls if the record can be edited
    /// </summary>
    private bool CanChangeDetails()
    {
        // Editing needs write rights on the module and a loaded record that is neither locked nor
        // deleted.
        return Api.User.CanWrite(Module) && InstanceDetails != null && !InstanceDetails.IsLocked && !InstanceDetails.IsDeleted;
    }

    /// <summary>
    ///     Controls if the lock/unlock buttons can be displayed for the logged in user.
    ///     (Super Users can lock/unlock any record if they are not already deleted )
    /// </summary>
    private bool CanLockSetting(string x)
    {
        // IsLocked is not checked, so the lock role can still unlock a locked record. Deleted
        // records are excluded.
        return Api.User.IsInRole(SecurityRoles.GetLockRole(Module)) && InstanceDetails != null && !InstanceDetails.IsDeleted;
    }

    /// <summary>
    ///     Controls if the archive/delete buttons can be displayed for the logged in user
    /// </summary>
    private bool CanArchiveRecord(string x)
    {
        // Archiving needs a loaded record that is neither locked nor deleted.
        return Api.User.IsInRole(SecurityRoles.GetArchiveRole(Module)) && InstanceDetails != null && !InstanceDetails.IsLocked && !InstanceDetails.IsDeleted;
    }

    /// <summary>
    ///     Controls if the archive/delete buttons can be displayed for the logged in user
    /// </summary>
    private bool CanDeleteRecord(string x)
    {
        // Unlike archive, a deleted record still passes this check. Only a locked record blocks
        // it.
        return Api.User.IsInRole(SecurityRoles.GetDeleteRole(Module)) && InstanceDetails != null && !InstanceDetails.IsLocked;
    }

    #endregion

    #region Links

    /// <summary>
    ///     Loads links based on what the UI is wanting to display
    /// </summary>
    public async Task LoadLinks(int tabNumber)
    {
        // The tab index is stored before the await, so the result is written to the tab that asked
        // for it.
        _inFocusLinksTab = tabNumber;
        // Can hide the superseded warning if previously shown
        LinkTabs[_inFocusLinksTab].AppSupersededWarningVisibility = Visibility.Collapsed;
        if (Module == ModuleType.Applications)
        {
            // Superseded apps are irrelevant ancient history that are not worth seeing
            if (InstanceDetails is ApplicationDetails { SupersededBy: not null })
            {
                LinkTabs[_inFocusLinksTab].AppSupersededWarningVisibility = Visibility.Visible;
            }
        }
        // Make the API call based on what the user is requesting
        Tuple<List<FullModuleLink>, int> result = await Api.ServiceLocator.Links(Module).GetLinksAsync(
            InstanceId,
            LinkTabs[_inFocusLinksTab].IncludeAppLinks, LinkTabs[_inFocusLinksTab].IncludeUserLinks, LinkTabs[_inFocusLinksTab].IncludeDeviceLinks, LinkTabs[_inFocusLinksTab].IncludeMailboxLinks, LinkTabs[_inFocusLinksTab].IncludeBespokeLinks,
            LinkTabs[_inFocusLinksTab].IncludeLinkInfo, LinkTabs[_inFocusLinksTab].IncludeLinkTags, LinkTabs[_inFocusLinksTab].IncludeRejectedLinks, LinkTabs[_inFocusLinksTab].IncludeArchiveDeleted, 
            LinkTabs[_inFocusLinksTab].IncludePendingQueue, LinkTabs[_inFocusLinksTab].IncludeAffinity, LinkTabs[_inFocusLinksTab].AppPreRationalisation
        );
        // Protection to prevent the acceptance of the incorrect data model (If UI has since been refreshed with a new record)
        if (result.Item2 != InstanceId)
        {
            // A result for an older record is dropped without touching the tab or the busy flag.
            return;
        }
        LinkTabs[tabNumber].Links = result.Item1;
        // Busy is cleared only once the links for the current record have been applied.
        IsBusy["Links"].IsBusy = false;
    }

    /// <summary>
    ///     Perform a link update action on the currently open instance
    /// </summary>
    private async Task RejectByModuleItemIdsTask(int moduleId, LinkUpdateAction action)
    {

        // Unreject filters on rejected links, reject on non-rejected links and delete uses no filter
        bool? rejectionFilter = action == LinkUpdateAction.Unreject;
        // Reject gives false (only non-rejected links), Unreject gives true (only rejected links),
        // and Delete gives null (all links).
        if (action == LinkUpdateAction.Delete)
        {
            rejectionFilter = null;
        }
        // moduleId is the module of the linked items on the grid. It is not the Module of the open
        // record, and it chooses which selection is read.
        List<int> selectedItemIds = moduleId switch
        {
            (int)ModuleType.Applications => GetSelectedAppIdLinkIds(rejectionFilter),
            (int)ModuleType.UserMigrations => GetSelectedMigrationIdLinkIds(rejectionFilter),
            (int)ModuleType.Devices => GetSelectedDeviceIdLinkIds(rejectionFilter),
            (int)ModuleType.Mailboxes => GetSelectedMailIdLinkIds(rejectionFilter),
            (int)ModuleType.BespokeModule => GetSelectedBespokeIdLinkIds(rejectionFilter),
            _ => throw new ArgumentException($"Invalid Module Id: {moduleId}. #29070")
        };
        // Each early exit clears the Links busy flag itself, because nothing later in this method
        // will.
        if (selectedItemIds.Count == 0)
        {
            this.AlertUI("No valid items selected on the grid", MsMessageStatus.Warning);
            IsBusy["Links"].IsBusy = false;
            return;
        }
        // Starts false, so any action without a dialog below counts as a cancel.
        bool isWarned = false;
        string selectedType = ProjectConfig.Core[moduleId].ModuleSettings.PluralName;
        switch (action)
        {
            case LinkUpdateAction.Reject:
                // Reject uses the warning dialog. The count and plural module name show how many
                // items are affected.
                isWarned = ConfirmWindow.ShowWarning("Reject Links", $"Reject all links from {selectedItemIds.Count} selected {selectedType} to '{InstanceDetails.GetTitle(ProjectConfig.Project)}' ?", "Reject Links");
                break;
            case LinkUpdateAction.Unreject:
                isWarned = ConfirmWindow.ShowConfirm("Unreject Links", $"Unreject all links from {selectedItemIds.Count} selected {selectedType} to '{InstanceDetails.GetTitle(ProjectConfig.Project)}' ?", "Unreject Links");
                break;
            case LinkUpdateAction.Delete:
                isWarned = ConfirmWindow.ShowDelete("Remove Links", $"Remove all links from {selectedItemIds.Count} selected {selectedType} to '{InstanceDetails.GetTitle(ProjectConfig.Project)}' ?", "Remove Links");
                break;
        }
        // Window closed or No pressed
        if (!isWarned)
        {
            IsBusy["Links"].IsBusy = false;
            return;
        }
        // The service comes from the open record's Module, while moduleId names the other side of
        // the links.
        RalreLia.Api.Modules.Shared.Links links = Api.ServiceLocator.Links(Module);
        MsMessage linkMsg = action switch
        {
            LinkUpdateAction.Reject => await links.RejectByModuleItemIdsAsync(InstanceId, moduleId, selectedItemIds),
            LinkUpdateAction.Unreject => await links.UnRejectByModuleItemIdsAsync(InstanceId, moduleId, selectedItemIds),
            LinkUpdateAction.Delete => await links.DeleteByModuleItemIdsAsync(InstanceId, moduleId, selectedItemIds),
            _ => throw new ArgumentException("Invalid Link Action. #075e2")
        };
        // The server's message is shown whether the update succeeded or failed.
        this.AlertUI(linkMsg);
        // Links are reloaded before the tab counts are refreshed, so both reflect the update.
        ReloadLinks(true);
        await RefreshTabCountsTask();
    }

    #endregion
}
