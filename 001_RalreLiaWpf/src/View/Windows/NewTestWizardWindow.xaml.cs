/*
 * Runs a multi-page wizard that creates a new test sign-off, or updates an existing one, for one
 * module instance. ResetNew or ResetExisting sets the mode and starts Reset, which loads the test
 * types and a scaffold from the API and makes that scaffold the window's DataContext, so page
 * controls edit it through bindings. Each Next or Previous goes through NavPageChanged, which
 * copies the contact, blueprint and device choices from the controls into the scaffold's
 * TestSignOffObj, may redirect past pages, and rebuilds the summary text. Finish sends that object
 * to the create or update call, after an optional email schedule dialog. Most handlers read the
 * shared _newTestScaffold, _isNewTest, _moduleType and _instanceId, so Reset must run before the
 * wizard is used.
 */
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.MSApi.Project.Module.TestSignOff;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Enum;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Testing;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Windows;

public partial class NewTestWizardWindow : ProjectWindowBase
{
    /// <summary>
    /// Taken from MainViewModel in Reset and null until then; every API call in the wizard goes
    /// through it.
    /// </summary>
    private Api.Api _api;

    /// <summary>
    /// Passed to the scaffold and contact API calls and copied onto TestSignOffObj.InstanceId just
    /// before saving.
    /// </summary>
    private int _instanceId;

    /// <summary>
    /// Used both to pick the per-module service through ServiceLocator.Base and as an index into
    /// ProjectConfig.Core.
    /// </summary>
    private ModuleType _moduleType;

    /// <summary>
    /// Returned by the API and also set as DataContext, so bound controls write straight into it.
    /// Each new fetch replaces it, along with every choice stored in its TestSignOffObj.
    /// </summary>
    private NewTestScaffold _newTestScaffold;

    /// <summary>
    /// Created on the first Finish that has email alerts on, then reused and reset on each later
    /// one.
    /// </summary>
    private ScheduleSendEmailWindow _scheduleSendEmailWindow;

    /// <summary>
    /// Display paths of the checked blueprints, rebuilt on leaving the blueprint page and shown
    /// sorted in the summary.
    /// </summary>
    private List<string> _selectedBlueprintPaths;

    /// <summary>
    /// True allows several contacts and shows the test type page; false means a single contact, and
    /// navigation skips the test type page.
    /// </summary>
    private bool _isNewTest;

    /// <summary>
    /// Maps test type ID to display name; the keys are compared with the scaffold's SurveyId to
    /// build the header.
    /// </summary>
    private Dictionary<int, string> _testTypes;

    /// <summary>
    /// Debounce timer for contact search, created on the first keystroke.
    /// </summary>
    private DispatcherTimer _searchTimer;

    public NewTestWizardWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Page order of the wizard; NavPageChanged switches on these same values written as plain
    /// integers.
    /// </summary>
    private enum WizPages
    {
        Welcome = 0,
        TestType = 1,
        Contacts = 2,
        Blueprints = 3,
        TestWindow = 4,
        Finish = 5
    }

    /// <summary>
    /// Sets busy before the async Reset, which clears it at the end. Extended selection lets
    /// several contacts be chosen; the summary states that each gets its own sign-off.
    /// </summary>
    public void ResetNew(ModuleType moduleType, int instanceId)
    {
        IsBusy.IsBusy = true;
        base.Header = "New Sign-Off";
        _isNewTest = true;
        SelectedContacts.SelectionMode = SelectionMode.Extended;
        Reset(moduleType, instanceId).FireAndForgetSafeAsync();
    }

    /// <summary>
    /// Single selection because an update targets one contact.
    /// </summary>
    public void ResetExisting(ModuleType moduleType, int instanceId, int testResultId)
    {
        IsBusy.IsBusy = true;
        base.Header = "Update Sign-Off";
        _isNewTest = false;
        SelectedContacts.SelectionMode = SelectionMode.Single;
        Reset(moduleType, instanceId, testResultId).FireAndForgetSafeAsync();
    }

    /// <summary>
    /// Order matters: the type list load fetches a new scaffold for the first type, and for an
    /// existing sign-off the stored scaffold then replaces it, so the stored values win. The header
    /// is set last, from the scaffold's own SurveyId.
    /// </summary>
    private async Task Reset(ModuleType moduleType, int instanceId, int? testResultId = null)
    {
        base.IsEnabled = true;
        _instanceId = instanceId;
        _moduleType = moduleType;
        _selectedBlueprintPaths = new List<string>();
        _api = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<MainViewModel>().Api;
        ContactTypes.ItemsSource = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)_moduleType].VisibleDropdownMenus["ContactType"];
        WelcomeModuleName.Text = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)_moduleType].ModuleSettings.SingularName;
        ManualDeviceNameValidation.Text = "";
        TestingWindowValidation.Text = "";
        // Always starts at the Welcome page, even when reopening the same window instance.
        NewItemTestWizard.SelectedPageIndex = 0;
        base.Owner = Application.Current.MainWindow;
        base.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        BringToFront();
        // In both modes this loads a new scaffold for the first listed type before anything else
        // runs.
        await GetListOfTestTypesTask();
        if (testResultId.HasValue)
        {
            await GetExistingTestScaffoldTask(testResultId.Value);
        }
        // For an existing sign-off this names the stored type rather than the first list entry. A
        // null or empty list, or an unknown SurveyId, leaves the header as it is.
        if (_testTypes != null && _testTypes.Any() && _testTypes.ContainsKey(_newTestScaffold.TestTypeConfig.SurveyId))
        {
            base.Header = (_isNewTest ? ("New Sign-Off : " + _testTypes[_newTestScaffold.TestTypeConfig.SurveyId]) : ("Update Sign-Off : " + _testTypes[_newTestScaffold.TestTypeConfig.SurveyId]));
        }
        IsBusy.IsBusy = false;
    }

    private async Task GetListOfTestTypesTask()
    {
        // An empty result shows a message and closes the window, leaving _testTypes unchanged.
        // Otherwise the first type is selected and its scaffold is awaited, so Reset continues
        // with a loaded scaffold.
        Dictionary<int, string> testtypes = await _api.ServiceLocator.Base(_moduleType).TestSignOffs.GetListOfTestTypesAsync(true);
        if (!testtypes.Any())
        {
            MessageBox.Show("There are not Tests defined for this Module");
            Close();
            return;
        }
        _testTypes = testtypes;
        SelectedTestType.ItemsSource = _testTypes;
        SelectedTestType.SelectedIndex = 0;
        await RefreshSelectedTestType();
        // Always true at this point, because the empty case has already returned.
        TestTypePage.AllowNext = _testTypes.Any();
    }

    /// <summary>
    /// Each user change of type fetches a fresh scaffold, so choices made on later pages are
    /// discarded.
    /// </summary>
    private void SelectedTestType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshSelectedTestType().FireAndForgetSafeAsync();
    }

    private async Task RefreshSelectedTestType()
    {
        // Returns without changes when nothing is selected or the item is not a KeyValuePair<int,
        // string>; the Key is the test type ID sent to the API.
        if (SelectedTestType.SelectedItem is not KeyValuePair<int, string> keyValueTypePair)
        {
            return;
        }
        SummaryTestType.Text = keyValueTypePair.Value;
        base.Header = (_isNewTest ? ("New Sign-Off : " + keyValueTypePair.Value) : ("Update Sign-Off : " + keyValueTypePair.Value));
        await GetNewTestScaffoldTask(keyValueTypePair.Key);
    }

    private async Task GetNewTestScaffoldTask(int testTypeId)
    {
        // Replaces the scaffold and DataContext, then reapplies the visibility rules from the new
        // type's config.
        _newTestScaffold = await _api.ServiceLocator.Base(_moduleType).TestSignOffs.GetNewTestScaffoldAsync(testTypeId, _instanceId);
        base.DataContext = _newTestScaffold;
        ControlVisibility();
    }

    private async Task GetExistingTestScaffoldTask(int testResultId)
    {
        // After binding, pushes the stored contact, blueprint and device IDs into the controls.
        // Contacts and devices are applied again in the DataLoaded handlers, in case the grids
        // fill after this runs.
        _newTestScaffold = await _api.ServiceLocator.Base(_moduleType).TestSignOffs.GetExistingTestScaffoldAsync(testResultId, true);
        base.DataContext = _newTestScaffold;
        ControlVisibility();
        SetSelectedContacts();
        SetSelectedBlueprints();
        SetSelectedDevices();
    }

    /// <summary>
    /// Three config flags drive visibility. The device flag hides the device grid and its summary
    /// fields, and the blueprint flag hides only the blueprint summary (NavPageChanged skips that
    /// page). The RDP flag toggles its switch.
    /// </summary>
    private void ControlVisibility()
    {
        Visibility deviceWizPageVisibility = (_newTestScaffold.TestTypeConfig.ShowDeviceWizPageOption ? Visibility.Visible : Visibility.Collapsed);
        Visibility blueprintWizPageVisibility = (_newTestScaffold.TestTypeConfig.ShowBlueprintWizPage ? Visibility.Visible : Visibility.Collapsed);
        AttachRdpToggleSwitch.Visibility = (_newTestScaffold.TestTypeConfig.ShowRdpWizPageOption ? Visibility.Visible : Visibility.Collapsed);
        DeviceLayoutGrid.Visibility = deviceWizPageVisibility;
        SummaryTestDeviceLabel.Visibility = deviceWizPageVisibility;
        SummaryTestDevice.Visibility = deviceWizPageVisibility;
        SummaryTestDeviceTooltip.Visibility = deviceWizPageVisibility;
        BlueprintSummaryLabel.Visibility = blueprintWizPageVisibility;
        BlueprintSummaryList.Visibility = blueprintWizPageVisibility;
        BlueprintSummaryTooltip.Visibility = blueprintWizPageVisibility;
    }

    private void SelectedTestType_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Next is enabled only while a type is selected; null SelectedItems counts as zero.
        TestTypePage.AllowNext = (SelectedTestType.SelectedItems?.Count ?? 0) > 0;
    }

    /// <summary>
    /// Every keystroke restarts a 750 ms wait, and text under three characters cancels a pending
    /// search. For example, typing "smith" quickly gives one search 750 ms after the "h".
    /// </summary>
    private void SearchContactText_OnChanged(object sender, TextChangedEventArgs e)
    {
        if (_searchTimer == null)
        {
            _searchTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(750.0)
            };
            _searchTimer.Tick += OnSearchTimerTick;
        }
        _searchTimer.Stop();
        if (SearchContactText.Text.Length >= 3)
        {
            _searchTimer.Start();
        }
    }

    private void OnSearchTimerTick(object sender, EventArgs e)
    {
        // Stopped first so each pause gives one search; the length is checked again because the
        // text may have changed since the timer started.
        _searchTimer.Stop();
        if (SearchContactText.Text.Length >= 3)
        {
            SearchContactsTask(SearchContactText.Text).FireAndForgetSafeAsync();
        }
    }

    private async Task SearchContactsTask(string searchText)
    {
        List<ContactSearchViewDto> contacts = await _api.Contacts.Crud.SearchAsync(searchText, true);
        // Cleared before the result is checked, so an empty or null result hides the old matches
        // rather than leaving them shown.
        ContactSearchDropdown.ItemsSource = null;
        ContactSearchDropdown.IsDropDownOpen = false;
        if (contacts != null && contacts.Count > 0)
        {
            ContactSearchDropdown.ItemsSource = contacts;
            ContactSearchDropdown.IsDropDownOpen = true;
            ContactSearchDropdown.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Does nothing unless both a contact type and a contact are chosen and have the expected item
    /// types.
    /// </summary>
    private void AddContactButton_OnClick(object sender, EventArgs e)
    {
        if (ContactTypes.SelectionBoxItem == null)
        {
            return;
        }
        if (ContactSearchDropdown.SelectionBoxItem == null)
        {
            return;
        }
        ContactSearchViewDto contact = ContactSearchDropdown.SelectedItem as ContactSearchViewDto;
        if (contact == null)
        {
            return;
        }
        MenuItemViewDto item = ContactTypes.SelectedItem as MenuItemViewDto;
        if (item == null)
        {
            return;
        }
        AddContactTask(contact, item.MenuItemId).FireAndForgetSafeAsync();
    }

    private async Task AddContactTask(ContactSearchViewDto contact, int contactTypeId)
    {
        int selectContactId;
        // ModuleId 2 is added through AddFromUserMigrationAsync with its MigrationId, and the API
        // returns the contact ID. ModuleId 12 is added by its existing ContactId, and any other
        // value throws.
        switch (contact.ModuleId)
        {
            case 2:
                selectContactId = await _api.ServiceLocator.Base(_moduleType).Contacts.AddFromUserMigrationAsync(_instanceId, contact.MigrationId, contactTypeId);
                break;
            case 12:
                await _api.ServiceLocator.Base(_moduleType).Contacts.AddAsync(_instanceId, contact.ContactId, contactTypeId);
                selectContactId = contact.ContactId;
                break;
            default:
                throw new ArgumentException("TODO: Add Error");
        }
        // Reloads the instance's contacts so the new one is in the list that SetSelectedContacts
        // scans.
        ObservableCollection<ContactInstance> obContacts = await _api.ServiceLocator.Base(_moduleType).Contacts.GetContactsAsync(_instanceId);
        _newTestScaffold.Contacts = obContacts.ToList();
        // Appended to the IDs already stored, so SetSelectedContacts selects it along with them.
        _newTestScaffold.TestSignOffObj.ContactIds.Add(selectContactId);
        SetSelectedContacts();
    }

    private void GetSelectedContacts()
    {
        // A new test keeps every selected contact in ContactIds. An existing sign-off has a single
        // contact and also writes it to ContactId; with single selection, the last selected
        // item wins.
        _newTestScaffold.TestSignOffObj.ContactIds = new List<int>();
        foreach (var item in SelectedContacts.SelectedItems)
        {
            if (item is ContactInstance contact)
            {
                if (_isNewTest)
                {
                    _newTestScaffold.TestSignOffObj.ContactIds.Add(contact.ContactId);
                }
                else
                {
                    _newTestScaffold.TestSignOffObj.ContactIds.Add(contact.ContactId);
                    _newTestScaffold.TestSignOffObj.ContactId = contact.ContactId;
                }
            }
        }
    }

    /// <summary>
    /// Clears the selection, then matches each stored ID against the list items. New mode adds
    /// every match; existing mode assigns SelectedItem, so the last matching ID wins. Empty
    /// ContactIds leaves nothing selected.
    /// </summary>
    private void SetSelectedContacts()
    {
        SelectedContacts.SelectedItems.Clear();
        foreach (int contactId in _newTestScaffold.TestSignOffObj.ContactIds)
        {
            foreach (var item in SelectedContacts.Items)
            {
                if (item is ContactInstance obs && obs.ContactId == contactId)
                {
                    if (_isNewTest)
                    {
                        SelectedContacts.SelectedItems.Add(item);
                    }
                    else
                    {
                        SelectedContacts.SelectedItem = item;
                    }
                }
            }
        }
    }

    private void SelectedContacts_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        // Contacts page allows Next only while at least one contact is selected.
        SelectTesterPage.AllowNext = SelectedContacts.SelectedItems.Any();
    }

    private void SelectedContacts_OnDataLoaded(object sender, EventArgs e)
    {
        // Runs once the grid has its items, because selecting before then finds nothing to match.
        SetSelectedContacts();
        SelectTesterPage.AllowNext = SelectedContacts.SelectedItems.Any();
    }

    /// <summary>
    /// Clears the IDs and paths, then walks the tree from the root with an empty path, so every
    /// path starts with a backslash. For example, blueprint "B" inside folder "A" gives "\A\B".
    /// </summary>
    private void GetSelectedBlueprints()
    {
        _newTestScaffold.TestSignOffObj.BlueprintIds = new List<int>();
        _selectedBlueprintPaths = new List<string>();
        GetSelectedBlueprintsRecurse(_newTestScaffold.BlueprintTree, "");
    }

    /// <summary>
    /// Only checked blueprint nodes are collected. Only non-blueprint nodes with children are
    /// recursed into, and each such level adds its own name to the path.
    /// </summary>
    private void GetSelectedBlueprintsRecurse(List<BlueprintTreeItem> bpItems, string path)
    {
        foreach (BlueprintTreeItem bpItem in bpItems)
        {
            if (bpItem.IsBlueprint && bpItem.IsChecked)
            {
                _newTestScaffold.TestSignOffObj.BlueprintIds.Add(bpItem.ItemId);
                _selectedBlueprintPaths.Add(path + "\\" + bpItem.ItemName);
            }
            if (!bpItem.IsBlueprint && bpItem.SubItems.Any())
            {
                string newpath = path + "\\" + bpItem.ItemName;
                GetSelectedBlueprintsRecurse(bpItem.SubItems, newpath);
            }
        }
    }

    private void SetSelectedBlueprints()
    {
        SetSelectedBlueprintsRecurse(_newTestScaffold.BlueprintTree);
    }

    /// <summary>
    /// Checks each blueprint whose ID is stored and returns whether the subtree holds any.
    /// anySelected builds up across the loop, so once one item in a list has a selection, it and
    /// every later sibling end up expanded.
    /// </summary>
    private bool SetSelectedBlueprintsRecurse(List<BlueprintTreeItem> bpItems)
    {
        bool anySelected = false;
        foreach (BlueprintTreeItem bpItem in bpItems)
        {
            bpItem.IsExpanded = false;
            if (bpItem.IsBlueprint)
            {
                bpItem.IsChecked = _newTestScaffold.TestSignOffObj.BlueprintIds.Contains(bpItem.ItemId);

                if (bpItem.IsChecked) { anySelected = true; }
                
            }
            if (!bpItem.IsBlueprint && bpItem.SubItems.Any())
            {
                anySelected |= SetSelectedBlueprintsRecurse(bpItem.SubItems);
            }
            bpItem.IsExpanded = anySelected;
        }
        return anySelected;
    }

    /// <summary>
    /// Clears the device first, so no selection stores null; with several selected, the last one
    /// processed wins.
    /// </summary>
    private void GetSelectedDevices()
    {
        _newTestScaffold.TestSignOffObj.ModuleDeviceId = null;
        foreach (var item in DeviceList.SelectedItems)
        {
            if (item is DeviceMigrationsList device)
            {
                _newTestScaffold.TestSignOffObj.ModuleDeviceId = device.DeviceId;
            }
        }
    }

    /// <summary>
    /// Selects every listed device whose ID equals ModuleDeviceId; a null ID matches none.
    /// </summary>
    private void SetSelectedDevices()
    {
        DeviceList.SelectedItems.Clear();
        foreach (var item in DeviceList.Items)
        {
            if (item is DeviceMigrationsList device && device.DeviceId == _newTestScaffold.TestSignOffObj.ModuleDeviceId)
            {
                DeviceList.SelectedItems.Add(item);
            }
        }
    }

    private void DeviceList_OnDataLoaded(object sender, EventArgs e)
    {
        SetSelectedDevices();
    }

    private void NewItemTestWizard_Finish(object sender, NavigationButtonsEventArgs e)
    {
        // Disables the window so no further input is taken while the async save runs.
        IsEnabled = false;
        CreateSignOff().FireAndForgetSafeAsync();
    }

    private async Task CreateSignOff()
    {
        // Edits the scaffold's own object, so the instance ID is written into the bound data.
        var testSignoffObj = _newTestScaffold.TestSignOffObj;
        testSignoffObj.InstanceId = _instanceId;
        var sendAlert = _newTestScaffold.SendEmailAlert;
        DateTime? sendTime = null;
        var emailSpread = 0;
        if (sendAlert)
        {
            if (_scheduleSendEmailWindow == null)
            {
                _scheduleSendEmailWindow = new ScheduleSendEmailWindow();
            }
            _scheduleSendEmailWindow.Reset("New Test Sign-Off Email");
            // A cancelled or closed dialog (false or null) turns the alert off but still saves the
            // sign-off.
            if (!_scheduleSendEmailWindow.ShowDialog().GetValueOrDefault())
            {
                sendAlert = false;
            }
            else
            {
                sendTime = _scheduleSendEmailWindow.GetScheduleEmailDateTime();
                emailSpread = _scheduleSendEmailWindow.GetSpreadEmailsHours();
            }
        }
        if (_isNewTest)
        {
            await _api.ServiceLocator.Base(_moduleType).TestSignOffs.CreateTestSignOffAsync(testSignoffObj, sendAlert, sendTime, emailSpread);
        }
        else
        {
            await _api.ServiceLocator.Base(_moduleType).TestSignOffs.UpdateTestSignOffAsync(testSignoffObj, sendAlert, sendTime, emailSpread);
        }
        // DialogResult is set only after the API call returns.
        base.DialogResult = true;
        Close();
    }

    private void NewItemTestWizard_OnNext(object sender, NavigationButtonsEventArgs e)
    {
        NavPageChanged(e, true);
    }

    private void NewItemTestWizard_OnPrevious(object sender, NavigationButtonsEventArgs e)
    {
        NavPageChanged(e, false);
    }

    private void NavPageChanged(NavigationButtonsEventArgs e, bool forward)
    {
        // The cases treat this value as the page being left, and assigning it picks the
        // destination. For an existing sign-off without a blueprint page: Welcome goes to
        // Contacts, then to TestWindow, and Previous retraces TestWindow to Contacts to Welcome.
        int testTypeId = e.SelectedPageIndex;
        switch (testTypeId)
        {
            case 0:
                if (forward && !_isNewTest)
                {
                    e.SelectedPageIndex = 2;
                }
                break;
            case 2:
                // Stored on leaving the Contacts page in either direction, so the summary below
                // always sees the latest selection.
                GetSelectedContacts();
                if (!forward && !_isNewTest)
                {
                    e.SelectedPageIndex = 0;
                }
                if (forward && !_newTestScaffold.TestTypeConfig.ShowBlueprintWizPage)
                {
                    e.SelectedPageIndex = 4;
                }
                break;
            case 3:
                GetSelectedBlueprints();
                break;
            case 4:
                GetSelectedDevices();
                if (!forward && !_newTestScaffold.TestTypeConfig.ShowBlueprintWizPage)
                {
                    e.SelectedPageIndex = 2;
                }
                break;
            case 1:
            case 5:
                break;
        }
        // The summary is rebuilt on every move, so the Finish page shows whatever the last
        // navigation stored.
        SummaryTestWindow.Text = $"{_newTestScaffold.TestSignOffObj.TestWindowStart} - {_newTestScaffold.TestSignOffObj.TestWindowEnd}";
        if (_newTestScaffold.TestSignOffObj.ContactIds.Count == 0)
        {
            SummaryTester.Text = "Error - No Contact Selected";
        }
        else if (_newTestScaffold.TestSignOffObj.ContactIds.Count == 1)
        {
            // With one contact the text comes from the matching loaded contact; if none matches,
            // the previous text stays.
            foreach (ContactInstance contact in _newTestScaffold.Contacts.Where((ContactInstance c) => c.ContactId == _newTestScaffold.TestSignOffObj.ContactIds[0]))
            {
                SummaryTester.Text = $"{contact.FirstName} {contact.LastName} Email: {contact.Email}";
            }
        }
        else if (_newTestScaffold.TestSignOffObj.ContactIds.Count > 1)
        {
            SummaryTester.Text = "Multiple Contacts Selected, multiple sign-offs will be created";
        }
        // A listed device is shown by ModuleDeviceId; otherwise the manually typed name is shown,
        // or a notice when it is blank.
        if (_newTestScaffold.TestSignOffObj.IsModuleDevice)
        {
            foreach (DeviceMigrationsList device in _newTestScaffold.Devices.Where((DeviceMigrationsList device) => device.DeviceId == _newTestScaffold.TestSignOffObj.ModuleDeviceId))
            {
                SummaryTestDevice.Text = device.HostName + " " + device.OperatingSystem + " (From List)";
            }
        }
        else
        {
            SummaryTestDevice.Text = (string.IsNullOrWhiteSpace(_newTestScaffold.TestSignOffObj.ManualDeviceName) ? "No Device name entered!" : (_newTestScaffold.TestSignOffObj.ManualDeviceName + " (Manually Entered)"));
        }
        // Sorts the paths and puts one on each line, each followed by a newline.
        _selectedBlueprintPaths = _selectedBlueprintPaths.OrderBy((string x) => x).ToList();
        string blueprintListString = _selectedBlueprintPaths.Aggregate("", (string current, string blueprintPath) => current + blueprintPath + Environment.NewLine);
        BlueprintSummaryList.Text = blueprintListString;
    }

    private void NewItemTestWizard_OnHelp(object sender, NavigationButtonsEventArgs e)
    {
        OpenUrlHelper.OpenUrl("http://support.helpdesk.example/a/solutions/articles/14000114150");
    }

    private void NewItemTestWizard_Cancel(object sender, NavigationButtonsEventArgs e)
    {
        // Closes with DialogResult false, and nothing is sent to the API.
        base.DialogResult = false;
        Close();
    }

    /// <summary>
    /// Clears and recomputes on every edit. A leading period is reported first and stops the check;
    /// otherwise any of the nine listed characters gives the second warning. Blank text gives none,
    /// and warnings never block navigation.
    /// </summary>
    private void DeviceRpdValidation_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        ManualDeviceNameValidation.Text = "";
        string regOutPut = ManualDeviceName.Text;
        if (!string.IsNullOrWhiteSpace(ManualDeviceName.Text))
        {
            if (regOutPut.StartsWith("."))
            {
                ManualDeviceNameValidation.Text = "Warning: Device name can contain a period '.' . However, the name cannot start with a period.";
                return;
            }
            char[] invalidChars = new char[9] { '\\', '/', ';', '*', '?', '"', '<', '>', '|' };
            if (regOutPut.IndexOfAny(invalidChars) != -1)
            {
                ManualDeviceNameValidation.Text = "Warning: Device name should not contain  '\\', '/', ';', '*', '?', '\"', '<', '>', '|'";
            }
        }
    }

    /// <summary>
    /// Warns when either date is missing or the start is after the end; these are warnings only,
    /// and navigation is not blocked.
    /// </summary>
    private void TestingWindowValidation_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        TestingWindowValidation.Text = "";
        if (!WindowStartDatePicker.SelectedDate.HasValue || !WindowEndDatePicker.SelectedDate.HasValue)
        {
            TestingWindowValidation.Text = "Warning: A start and end date are needed for reminder emails to work correctly.";
        }
        else if (WindowStartDatePicker.SelectedDate > WindowEndDatePicker.SelectedDate)
        {
            TestingWindowValidation.Text = "Warning: The start date should not be greater than the end date. Reminder emails will not work correctly.";
        }
    }
}
