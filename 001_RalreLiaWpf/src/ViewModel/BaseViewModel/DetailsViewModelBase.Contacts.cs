/*
 * Handles the contacts side of an item's details view: linking existing contacts or user
 * migrations to the current instance, unlinking them, creating new contacts and opening their
 * detail windows. A debounced search feeds the picker. Setting ContactSearchTerm restarts
 * _searchTimer, and its tick runs SearchContactsTask. The results and dropdown state drive
 * SelectedContactSearchItem, which AddContact reads together with SelectedContactType. Each change
 * to links ends by reloading the contacts list and then the tab counts.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.Project;
using RalreLia.Wpf.Project.Messages;
using static RalreLia.Wpf.Extensions.AlertUIViewModelExtensions;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

public partial class DetailsViewModelBase<TDetails>
    where TDetails : CommonDetailsViewProperties, IModuleItemDetails
{
    #region AddContacts window

    /// <summary>
    /// Needs an item, a search hit and a contact type, checked in that order; the first one missing
    /// shows an error and returns with the window left open. The link is started without waiting
    /// for it, so the window closes while the request is still running.
    /// </summary>
    public void AddContact()
    {
        if (InstanceDetails is not IModuleBase instanceBase)
        {
            this.AlertUI("No valid Item selected", MsMessageStatus.Error);
            return;
        }

        if (SelectedContactSearchItem == null)
        {
            this.AlertUI("No valid Contact selected", MsMessageStatus.Error);
            return;
        }

        if (SelectedContactType == null)
        {
            this.AlertUI("No valid Contact Type selected", MsMessageStatus.Error);
            return;
        }

        // The hit's module id picks the call: a Contacts hit links by its ContactId, a
        // UserMigrations hit links by its MigrationId, and any other id throws before the window
        // is closed.
        switch (SelectedContactSearchItem.ModuleId)
        {
            case (int)ModuleType.Contacts:
            {
                TaskUtilities.FireAndForgetAsync(
                    LinkContactToInstance(instanceBase.Id, SelectedContactSearchItem.ContactId,
                        SelectedContactType.MenuItemId),
                    IsBusy["Contacts"], "Adding Contacts");
                break;
            }
            case (int)ModuleType.UserMigrations:
            {
                TaskUtilities.FireAndForgetAsync(
                    LinkContactToInstanceFromUserMigration(instanceBase.Id, SelectedContactSearchItem.MigrationId,
                        SelectedContactType.MenuItemId),
                    IsBusy["Contacts"], "Adding Contacts");
                break;
            }
            default:
                throw new ArgumentException(@"TODO: Add Error");
        }

        _addContactsWindow.Close();
    }

    /// <summary>
    /// Both reloads wait for the add to finish, so the new link shows in the contacts list and in
    /// the tab counts.
    /// </summary>
    private async Task LinkContactToInstance(int instanceId, int contactId, int contactTypeId)
    {
        await Api.ServiceLocator.Base(Module).Contacts.AddAsync(instanceId, contactId, contactTypeId);
        this.AlertUI("Contact Added");
        await GetContactsTask();
        await RefreshTabCountsTask();
    }

    private async Task LinkContactToInstanceFromUserMigration(int instanceId, int migrationId, int contactTypeId)
    {
        await Api.ServiceLocator.Base(Module).Contacts.AddFromUserMigrationAsync(instanceId, migrationId, contactTypeId);
        this.AlertUI("Contact Added");
        await GetContactsTask();
        await RefreshTabCountsTask();
    }

    #endregion

    #region Contact Linked Grid

    public RelayCommand<object> UnlinkContactCommand { get; private set; }

    /// <summary>
    /// Declining the warning returns before any call is made; otherwise removal runs under both the
    /// Contacts and Details busy indicators.
    /// </summary>
    public void UnlinkContact(object contact)
    {
        if (!ConfirmWindow.ShowWarning("Remove Contact", "Confirm Remove Contact?", "Remove Contact"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(UnlinkContactTask(contact), IsBusy["Contacts"],
            IsBusy["Details"], "Removing Contact");
    }

    /// <summary>
    /// Accepts either row type from the linked grid: a ContactInstance supplies ContactId and
    /// ContactTypeId, and a DetailExtraInfo supplies Id and IdAlt for the same two arguments. An
    /// object of neither type removes nothing, but the alert and reloads still run.
    /// </summary>
    public async Task UnlinkContactTask(object contact)
    {
        if (contact is ContactInstance contactInstance)
        {
            await Api.ServiceLocator.Base(Module).Contacts.RemoveAsync(InstanceId,
                contactInstance.ContactId, contactInstance.ContactTypeId);
        }

        if (contact is DetailExtraInfo detailExtraInfo)
        {
            await Api.ServiceLocator.Base(Module).Contacts.RemoveAsync(InstanceId,
                detailExtraInfo.Id, detailExtraInfo.IdAlt);
        }

        this.AlertUI("Contact removed...");
        await GetContactsTask();
        await RefreshTabCountsTask();
    }

    #endregion

    #region New Contact

    public RelayCommand NewContactCommand { get; private set; }

    /// <summary>
    /// The window is built once and reused, and Reset(null) clears it before each showing. A
    /// disabled window is never shown, and any dialog result other than true ends here with nothing
    /// created.
    /// </summary>
    private void NewContact()
    {
        _newContactWindow ??= new NewItemWindow(ProjectConfig, ModuleType.Contacts);

        _newContactWindow.Reset(null);

        if (_newContactWindow.IsEnabled)
        {
            _newContactWindow.ShowDialog();
        }
        else
        {
            return;
        }

        if (_newContactWindow.DialogResult is not true)
        {
            return;
        }

        // The DTO is passed in with this instance's id already set, and the returned object is
        // what gets created.
        NewContact newContact = _newContactWindow.GetItemItemDto(new NewContact
        {
            InstanceId = InstanceId
        });

        TaskUtilities.FireAndForgetAsync(
            CreateContactTask(newContact, _newContactWindow.OpenDetailsInNewWindow),
            IsBusy["Contacts"], "Creating New Contact", false);
    }

    private async Task CreateContactTask(NewContact contact, bool openDetailsInNewWindow)
    {
        var createdContact = await Api.Contacts.Crud.CreateAsync(contact);
        if (openDetailsInNewWindow)
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(ModuleType.Contacts, createdContact.Id));
        }
        // This goes through the property setter, so it restarts the search timer and, once the
        // timer ticks, searches for the new contact by name. For example, "Ann" and "Lee" give
        // "Ann Lee", seven characters, which passes the length check.
        ContactSearchTerm = contact.FirstName + " " + contact.LastName;
        this.AlertUI("Contact Created");

        await GetContactsTask();
        await RefreshTabCountsTask();
    }

    #endregion

    #region New/Existing/Linked Results

    public RelayCommand<object> ViewContactCommand { get; private set; }

    /// <summary>
    /// Each call makes a fresh callback id, stores it in _reloadContactCallbackId and sends it with
    /// the open request. For a ContactInstance the row's Id is sent, not its ContactId.
    /// </summary>
    public void ViewContact(object contact)
    {
        _reloadContactCallbackId = Guid.NewGuid();

        if (contact is ContactInstance contactInstance)
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg((int)ModuleType.Contacts,
                contactInstance.Id, _reloadContactCallbackId));
        }

        if (contact is DetailExtraInfo contactExtraInfo)
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg((int)ModuleType.Contacts,
                contactExtraInfo.Id, _reloadContactCallbackId));
        }
    }

    #endregion

    #region Search

    /// <summary>
    /// Replaces the results collection on every search. A non-empty result opens the dropdown,
    /// while an empty one also clears the selected hit so AddContact cannot use a stale one.
    /// </summary>
    private async Task SearchContactsTask()
    {
        var searchResults =
            await Api.Contacts.Crud.SearchAsync(ContactSearchTerm, true);

        ContactSearchResults = new ObservableCollection<ContactSearchViewDto>(searchResults);

        if (ContactSearchResults is { Count: > 0 })
        {
            IsSearchDropdownOpen = true;
        }
        else
        {
            SelectedContactSearchItem = null;
            IsSearchDropdownOpen = false;
        }
    }


    //When the search timer completes, this method is called to actually perform the search against the API.
    private void OnSearchTimerTick(object? sender, EventArgs e)
    {
        // Stopping the timer makes each restart fire at most one search. The term needs at least
        // three characters: "ab" is skipped, "abc" searches.
        _searchTimer.Stop();
        if (!string.IsNullOrEmpty(_contactSearchTerm) && _contactSearchTerm.Length > 2)
        {
            TaskUtilities.FireAndForgetSafeAsync(SearchContactsTask());
        }
    }

    #endregion

    #region Properties

    public string ContactSearchTerm
    {
        get => _contactSearchTerm;
        // Stop then Start restarts the countdown on every assignment, even with an unchanged
        // value, so fast typing produces one search after the pause.
        set
        {
            SetProperty(ref _contactSearchTerm, value);
            _searchTimer.Stop();
            _searchTimer.Start();
        }
    }

    public ContactSearchViewDto? SelectedContactSearchItem
    {
        get => _selectedContactSearchItem;
        set => SetProperty(ref _selectedContactSearchItem, value);
    }

    public MenuItemViewDto? SelectedContactType
    {
        get => _selectedContactType;
        set => SetProperty(ref _selectedContactType, value);
    }

    public bool IsSearchDropdownOpen
    {
        get => _isSearchDropdownOpen;
        set => SetProperty(ref _isSearchDropdownOpen, value);
    }

    public ObservableCollection<ContactSearchViewDto> ContactSearchResults
    {
        get => _contactSearchResults;
        set => SetProperty(ref _contactSearchResults, value);
    }

    public ObservableCollection<ContactInstance> Contacts
    {
        get => _contacts;
        set => SetProperty(ref _contacts, value);
    }

    #endregion
}
