/*
 * Loads the general, project email and global settings from the project configuration into bound
 * dictionaries and sends edited values back through the admin API. It also keeps a copy of the
 * data grid selections so context-menu commands can change many rows at once, and picks which
 * toolbars show for the focused admin tab. The rest handles license sync, project creation and
 * applying update zips. Setting InFocusTab drives the whole flow: its setter calls
 * InFocusTabChanged, which resets the toolbars and runs the loader for that tab's Page string. The
 * command properties stay null until the WireCommands methods have run.
 */
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Administration.Controls;
using RalreLia.Wpf.View.Administration.Resources;

// ReSharper disable RedundantOverriddenMember, RedundantBaseQualifier, RedundantUsingDirective, NotAccessedField.Local, UseObjectOrCollectionInitializer
// ReSharper disable UseNullPropagation

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel : ObservableObject, IAlertUI
{
	/// <summary>
	/// Merges the project's general settings and emails into the bound dictionaries. A new key gets
	/// a new ObservableString. An existing key has its String overwritten in place, so the same
	/// wrapper is reused when "a" becomes "b" on a later visit. Keys that have left the config stay
	/// in the dictionary.
	/// </summary>
	private void OnNavToGeneralSettings()
	{
		// Each dictionary is created only on the first visit, so SetProperty raises a change
		// notification only then. Later visits mutate the entries.
		if (ProjectSettingsDictionary == null)
			ProjectSettingsDictionary = new Dictionary<string, ObservableString>();
		foreach (var p in ProjectConfig.Project.GeneralSettings)
		{
			if (!ProjectSettingsDictionary.ContainsKey(p.Key))
				ProjectSettingsDictionary.Add(p.Key, new ObservableString(p.Value));
			else
				ProjectSettingsDictionary[p.Key].String = p.Value;
		}
		if (ProjectCoreEmailsDictionary == null)
			ProjectCoreEmailsDictionary = new Dictionary<string, ObservableString>();
		foreach (var p in ProjectConfig.ProjectEmails)
		{
			if (!ProjectCoreEmailsDictionary.ContainsKey(p.Key))
				ProjectCoreEmailsDictionary.Add(p.Key, new ObservableString(p.Value));
			else
				ProjectCoreEmailsDictionary[p.Key].String = p.Value;
		}
	}

	/// <summary>
	/// Turns each wrapper back into a plain string value and sends the general settings and then
	/// the emails as two awaited calls. If the first call throws, the emails are not sent. Both
	/// dictionaries must have been filled by OnNavToGeneralSettings first, or ToDictionary is
	/// called on null.
	/// </summary>
	public async Task UpdateGeneralSettings()
	{
		await _api.Project.Admin.UpdateGeneralAsync(
			ProjectSettingsDictionary.ToDictionary(x => x.Key, x => x.Value.String));
		
		await _api.Project.Admin.UpdateProjectEmailsAsync(
			ProjectCoreEmailsDictionary.ToDictionary(x => x.Key, x => x.Value.String));
	}

	public Dictionary<string, ObservableString> ProjectSettingsDictionary
	{
		get => _projectSettingsDictionary;
		set => SetProperty(ref _projectSettingsDictionary, value);
	}


	public Dictionary<string, ObservableString> ProjectCoreEmailsDictionary
	{
		get => _projectCoreEmailsDictionary;
		set => SetProperty(ref _projectCoreEmailsDictionary, value);
	}

	/// <summary>
	/// Same merge as the general settings: new keys are added and existing wrappers are updated in
	/// place.
	/// </summary>
	private void OnNavToGlobalSettings()
	{
		if (GlobalSettingsDictionary == null)
			GlobalSettingsDictionary = new Dictionary<string, ObservableString>();
		foreach (var p in ProjectConfig.Project.GlobalSettings)
		{
			if (!GlobalSettingsDictionary.ContainsKey(p.Key))
				GlobalSettingsDictionary.Add(p.Key, new ObservableString(p.Value));
			else
				GlobalSettingsDictionary[p.Key].String = p.Value;
		}
	}

	/// <summary>
	/// Requires OnNavToGlobalSettings to have created GlobalSettingsDictionary before it is called.
	/// </summary>
	public async Task UpdateGlobalSettings()
	{
		await _api.Project.Admin.UpdateGlobalAsync(
			GlobalSettingsDictionary.ToDictionary(x => x.Key, x => x.Value.String));
	}
	public Dictionary<string, ObservableString> GlobalSettingsDictionary
	{
		get => _globalSettingsDictionary;
		set => SetProperty(ref _globalSettingsDictionary, value);
	}

	private void WireCommandsGridAndDetails()
	{
		// The string parameter passed by each menu item picks the action, such as
		// "IsVisible-True".
		MainGridFieldsCtxMenuCommand = new RelayCommand<string>(MainGridFieldsCtxMenu);
		MainDetailsFieldsCtxMenuCommand = new RelayCommand<string>(MainDetailsFieldsCtxMenu);
	}

	public RelayCommand<string> MainGridFieldsCtxMenuCommand { get; set; }

	/// <summary>
	/// Applies the command to every row in the selection copy. With three rows selected,
	/// "IsVisible-False" sets IsVisibleGrid false on all three. An unrecognized command string
	/// changes nothing.
	/// </summary>
	private void MainGridFieldsCtxMenu(string cmd)
	{
		var selected = GetSelectedMainGridFieldRows();
		if (selected == null || selected.Count == 0)
			return;
		foreach (var item in selected)
		{
			switch (cmd)
			{
				case "IsVisible-True":
					item.IsVisibleGrid = true;
					break;
				case "IsVisible-False":
					item.IsVisibleGrid = false;
					break;
			}
		}
	}

	public RelayCommand<string> MainDetailsFieldsCtxMenuCommand { get; set; }

	/// <summary>
	/// Same pattern as the grid menu, with true/false pairs for the visible, read-only and new-line
	/// flags. Commands outside these six strings are ignored.
	/// </summary>
	private void MainDetailsFieldsCtxMenu(string cmd)
	{
		var selected = GetSelectedMainDetailsFieldRows();
		if (selected == null || selected.Count == 0)
			return;
		foreach (var item in selected)
			switch (cmd)
			{
				case "IsVisible-True":
					item.IsVisible = true;
					break;
				case "IsVisible-False":
					item.IsVisible = false;
					break;
				case "ReadOnly-True":
					item.IsReadOnly = true;
					break;
				case "ReadOnly-False":
					item.IsReadOnly = false;
					break;
				case "OnNewLine-True":
					item.OnNewLine = true;
					break;
				case "OnNewLine-False":
					item.OnNewLine = false;
					break;
			}
	}

	private List<MainGridColumnSetting> SelectedMainGridFieldRows { get; set; }

	/// <summary>
	/// Expects the grid's SelectedItems. The stored list is replaced on every call, so clearing the
	/// selection leaves an empty list. The foreach casts each item to MainGridColumnSetting, so any
	/// other item type throws InvalidCastException.
	/// </summary>
	public void SelectedMainGridFieldRowsChanged(IList selectedItems)
	{
		SelectedMainGridFieldRows = new List<MainGridColumnSetting>();
		if (selectedItems == null || selectedItems.Count == 0)
			return;
		foreach (MainGridColumnSetting selected in selectedItems)
		{
			SelectedMainGridFieldRows.Add(selected);
		}
	}

	/// <summary>
	/// Returns a new list holding the selected rows, so iteration is not affected by later
	/// selection changes. The row objects themselves are shared, so flag changes reach the grid
	/// rows.
	/// </summary>
	protected List<MainGridColumnSetting> GetSelectedMainGridFieldRows()
	{
		if (SelectedMainGridFieldRows == null || SelectedMainGridFieldRows.Count == 0)
			return new List<MainGridColumnSetting>();
		List<MainGridColumnSetting> to = new();
		foreach (var selected in SelectedMainGridFieldRows)
			to.Add(selected);
		return to;
	}

	private List<DetailsFieldSetting> SelectedMainDetailsFieldRows { get; set; }

	/// <summary>
	/// Mirrors SelectedMainGridFieldRowsChanged for the details field grid. Items must be
	/// DetailsFieldSetting, or the cast throws.
	/// </summary>
	public void SelectedMainDetailsFieldRowsChanged(IList selectedItems)
	{
		SelectedMainDetailsFieldRows = new List<DetailsFieldSetting>();
		if (selectedItems == null || selectedItems.Count == 0)
			return;
		foreach (DetailsFieldSetting selected in selectedItems)
		{
			SelectedMainDetailsFieldRows.Add(selected);
		}
	}

	/// <summary>
	/// Like the grid version, this returns an empty list rather than null when nothing is selected.
	/// </summary>
	protected List<DetailsFieldSetting> GetSelectedMainDetailsFieldRows()
	{
		if (SelectedMainDetailsFieldRows == null || SelectedMainDetailsFieldRows.Count == 0)
			return new List<DetailsFieldSetting>();
		List<DetailsFieldSetting> to = new();
		foreach (var selected in SelectedMainDetailsFieldRows)
			to.Add(selected);
		return to;
	}

	/// <summary>
	/// Every toolbar is collapsed first so none carries over from the previous tab. With no tab
	/// focused, nothing else happens. Otherwise the save/cancel bar defaults to visible, and each
	/// case may collapse it again, show its own toolbar, or start that page's load. Pages with no
	/// case keep only the save/cancel bar.
	/// </summary>
	private void InFocusTabChanged()
	{
		SaveCancelToolBarVisibility = Visibility.Collapsed;
		PreviewDetailsToolBarVisibility = Visibility.Collapsed;
		CustomFormToolBarVisibility = Visibility.Collapsed;
		MenuGroupToolBarVisibility = Visibility.Collapsed;
		SurveyToolBarVisibility = Visibility.Collapsed;
		BlueprintToolBarVisibility = Visibility.Collapsed;
		TestTypeToolBarVisibility = Visibility.Collapsed;
		ExtensionsToolBarVisibility = Visibility.Collapsed;
		if(InFocusTab == null)
			return;
		SaveCancelToolBarVisibility = Visibility.Visible;
		switch (InFocusTab.Page)
		{
			case "Administration":
				// Loads go through FireAndForgetAsync with IsBusy and a label, so switching tabs
				// returns at once while the busy state tracks the load.
				TaskUtilities.FireAndForgetAsync(ReloadProjectConfig(), IsBusy, "Loading Config", false);
				break;
			case "GlobalSettings":
				OnNavToGlobalSettings();
				break;
			case "CrossProjectSettings":
				OnNavToCrossProjectSettings();
				break;
			case "ProjectSettings":
				OnNavToGeneralSettings();
				break;
			case "PortalSettings":
				// Portal settings hide save/cancel even though the bar was just set visible above.
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				OnNavToPortalSettings();
				break;
			case "DetailsConfig":
				PreviewDetailsToolBarVisibility = Visibility.Visible;
				break;
			case "CustomFormsV2":
			case "CustomForms":
			case "ExtensionCustomForms":
				CustomFormToolBarVisibility = Visibility.Visible;
				break;
			case "MenuItems":
				MenuGroupToolBarVisibility = Visibility.Visible;
				break;
			case "Portal":
				TaskUtilities.FireAndForgetAsync(GetPortalConfigTask(), IsBusy, "Getting Portal Config", false);
				break;
			case "Surveys":
				SurveyToolBarVisibility = Visibility.Visible;
				SetupSurveyConfigPage();
				break;
			case "TestTypes":
				TestTypeToolBarVisibility = Visibility.Visible;
				SetupTestTypeConfigPage();
				break;
			case "RegistryTree":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				// The tab's ModuleId is cast to the ModuleType enum and passed along with its Tag.
				OnNavToRegistryTree(InFocusTab.Tag,(ModuleType)InFocusTab.ModuleId);
				break;
			case "UiButtons":
				OnNavToRegistry();
				break;
			case "EmailTemplates":
			case "ProjectScriptRegistry":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				OnNavToRegistry();
				break;
			case "ProjectScheduledTasks":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				OnNavToSchedules();
				break;
			case "DeployUnitModuleSubConfig":
				TaskUtilities.FireAndForgetAsync(GetSelfScheduleConfigTask(), IsBusy, "Getting Self-Schedule Config", false);
				break;
			case "ProjectContacts":
				PreviewDetailsToolBarVisibility = Visibility.Visible;
				break;
			case "ProjectResources":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				GetProjectResources();
				break;
			case "ProjectBlueprints":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				BlueprintToolBarVisibility = Visibility.Visible;
				TaskUtilities.FireAndForgetAsync(GetBlueprintTreeAsync(), IsBusy, "Getting Blueprints", false);
				break;
			case "ProjectUserAccountsUsers":
			case "ProjectUserAccountsRoles":
			case "ProjectUserAccountsBlueprints":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				TaskUtilities.FireAndForgetAsync(GetRolesAndAccountsAsync(), IsBusy, "Getting Roles and Accounts", false);
				break;
			case "ExtensionConnectorSettings":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				ExtensionsToolBarVisibility = Visibility.Visible;
				// ExtensionLabel is set before the form is requested.
				ExtensionLabel = "Connector";
				GetExtensionForm(CustomFormTypes.ExtensionConnectorSettings.Name);
				break;
			case "ExtensionServicingSettings":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				ExtensionLabel = "Servicing Plans";
				// The service plan group is chosen by the tab's ModuleId rather than by a form
				// type name.
				LoadServicePlanGroup(InFocusTab.ModuleId);
				break;
			case "ExtensionPluginSettings":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				ExtensionLabel = "";
				GetBasicExtensionForm(CustomFormTypes.ExtensionPluginSettings.Name);
				break;
			case "ExtensionCustomSettings":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				ExtensionLabel = "";
				GetBasicExtensionForm(CustomFormTypes.ExtensionCustomSettings.Name);
				break;
			case "ProjectMicroUpdateService":
				OnNavToRus();
				break;
			case "ProjectLicense":
				SaveCancelToolBarVisibility = Visibility.Collapsed;
				break;
		}
	}
		
	/// <summary>
	/// InFocusTabChanged runs on every assignment, even when SetProperty finds the value unchanged.
	/// Reassigning the same tab therefore resets the toolbars and reruns its loader.
	/// </summary>
	public AdminNavItem InFocusTab
	{
		get => _inFocusTab;
		set
		{
			SetProperty(ref _inFocusTab, value);
			InFocusTabChanged();
		}
	}
	
	public Visibility SaveCancelToolBarVisibility
	{
		get => _saveCancelToolBarVisibility;
		set => SetProperty(ref _saveCancelToolBarVisibility, value);
	}

	public Visibility PreviewDetailsToolBarVisibility
	{
		get => _previewDetailsToolBarVisibility;
		set => SetProperty(ref _previewDetailsToolBarVisibility, value);
	}

	public Visibility CustomFormToolBarVisibility
	{
		get => _customFormToolBarVisibility;
		set => SetProperty(ref _customFormToolBarVisibility, value);
	}

	public Visibility MenuGroupToolBarVisibility
	{
		get => _menuGroupToolBarVisibility;
		set => SetProperty(ref _menuGroupToolBarVisibility, value);
	}
	
	public Visibility SurveyToolBarVisibility
	{
		get => _surveyToolBarVisibility;
		set => SetProperty(ref _surveyToolBarVisibility, value);
	}

	public Visibility TestTypeToolBarVisibility
	{
		get => _testTypeToolBarVisibility;
		set => SetProperty(ref _testTypeToolBarVisibility, value);
	}
	
	public Visibility BlueprintToolBarVisibility
	{
		get => _blueprintToolBarVisibility;
		set => SetProperty(ref _blueprintToolBarVisibility, value);
	}
	
	public Visibility ExtensionsToolBarVisibility
	{
		get => _extensionsToolBarVisibility;
		set => SetProperty(ref _extensionsToolBarVisibility, value);
	}

	private void WireCommandsAutoUpdate()
	{
		SyncLicenseCommand = new RelayCommand(SyncLicenseFromButton);
		
		ManuallyUpdateLicenseKeyCommand = new RelayCommand(ManuallyUpdateLicenseKey);
		ManuallyGetLicenseKeyCommand = new RelayCommand(ManuallyGetLicenseKey);
		CreateNewProjectCommand = new RelayCommand(CreateNewProject);
		ViewLicenseCommand = new RelayCommand(ViewLicense);
		
		// RelayCommand checks this role predicate through CanExecute, so the update command can
		// run only for users holding that role.
		ApplyUpdateCommand = new RelayCommand(ApplyUpdate,()=>_api.User.IsInRole("Manage-Software-Updates"));
		CheckUpdateLogCommand = new RelayCommand(CheckUpdateLog);
	}

	public RelayCommand SyncLicenseCommand { get; set; }

	/// <summary>
	/// Runs the sync without any alerts, neither for failure status nor for success.
	/// </summary>
	public void SyncLicenseSilently()
	{
		TaskUtilities.FireAndForgetSafeAsync(SyncLicenseTask(false));
	}

	public void SyncLicenseFromButton()
	{
		TaskUtilities.FireAndForgetSafeAsync(SyncLicenseTask(true));
	}
	
	/// <summary>
	/// Exceptions from the sync call are swallowed, so the license is always fetched again
	/// afterwards. A non-success status is shown only when alertUI is true. The success message
	/// comes only after the refreshed license has been assigned. Example: a button press with a
	/// Success status reloads the license and then shows "License Synced".
	/// </summary>
	public async Task SyncLicenseTask(bool alertUI)
	{
		bool syncOk = false;
		try
		{
			var info = await _api.Project.Admin.SyncWithLicenseServer();
			if(info != null && info.Status == MsMessageStatus.Success)
				syncOk = true;
			if(info != null && info.Status != MsMessageStatus.Success && alertUI)
				((IAlertUI) this).AlertUI(info);
		}
		catch (Exception) 
		{ 
		}

		ActiveLicense? license = await _api.Project.Admin.GetLicenseAsync();
		// The multi-project flag comes from the user's role on the client and is set before
		// assignment, so bindings to ActiveLicense see it.
		license.HasMultiProjectInfo = _api.User.IsInRole("CrossProject-Configuration");
		ActiveLicense = license;

		if (syncOk && alertUI)
			((IAlertUI)this).AlertUI(new MsMessage("License Synced",MsMessageStatus.Success));
	}
	
	public RelayCommand ManuallyGetLicenseKeyCommand { get; set; }
	
	public void ManuallyGetLicenseKey()
	{
		TaskUtilities.FireAndForgetSafeAsync(ManuallyGetLicenseKeyTask());
	}
	
	/// <summary>
	/// Fetches the stored key and shows it in a large, wrapping input window with cancel hidden.
	/// The dialog's result is not used.
	/// </summary>
	public async Task ManuallyGetLicenseKeyTask()
	{
		string? existingKey = await _api.Project.Admin.GetLicenseKeyAsync();
		GetInputWindow.TryGetInput("License Key", "", existingKey, true, "", new List<string> { "LargeWindow", "HideCancel", "WrapText" }, out string result);
	}
	
	public RelayCommand ManuallyUpdateLicenseKeyCommand { get; set; }
	
	/// <summary>
	/// If the input dialog is cancelled, the method returns before any server call.
	/// </summary>
	public void ManuallyUpdateLicenseKey()
	{
		if(!GetInputWindow.TryGetInput("License Key", "", true, "", "", true, out var licenseKey))
			return;
		
		TaskUtilities.FireAndForgetSafeAsync(ManuallyUpdateLicenseKeyTask(licenseKey));
	}
	
	/// <summary>
	/// Unlike SyncLicenseTask, both the failure status and the success message are always shown
	/// here. An exception from the update call is swallowed, and the license is still reloaded.
	/// </summary>
	public async Task ManuallyUpdateLicenseKeyTask(string licenseKey)
	{
		bool syncOk = false;
		try
		{
			var info = await _api.Project.Admin.ManuallyUpdateLicenseKey(licenseKey);
			if(info.Status == MsMessageStatus.Success)
				syncOk = true;
			if(info.Status != MsMessageStatus.Success)
				((IAlertUI) this).AlertUI(info);
		}
		catch (Exception) { }

		ActiveLicense? license = await _api.Project.Admin.GetLicenseAsync();
		license.HasMultiProjectInfo = _api.User.IsInRole("CrossProject-Configuration");
		ActiveLicense = license;

		if (syncOk)
			((IAlertUI)this).AlertUI(new MsMessage("License Synced",MsMessageStatus.Success));
	}
	
	public RelayCommand ViewLicenseCommand { get; set; }
	
	/// <summary>
	/// Opens the license popup in view mode as a modal dialog.
	/// </summary>
	public void ViewLicense()
	{
		LicenseAcceptPopup lap = new();
		lap.ViewMode();
		lap.ShowDialog();
	}
	
	public RelayCommand CreateNewProjectCommand { get; set; }
	
	/// <summary>
	/// Nothing is created unless the dialog returns true. The name and options are read from the
	/// window after it closes.
	/// </summary>
	public void CreateNewProject()
	{
		var create = new NewProjectWindow();
		if (create.ShowDialog() != true)
			return;

		NewProjectOptions options = create.GetOptions(out string projectName);
		TaskUtilities.FireAndForgetAsync(CreateNewProjectTask(projectName, options), IsBusy, "Creating Project", false);
	}

	/// <summary>
	/// The creation message is shown whatever its status, and the switch prompt follows it in
	/// either case.
	/// </summary>
	private async Task CreateNewProjectTask(string projectName, NewProjectOptions options)
	{
		MsMessage m = await _api.Project.Admin.CreateProjectAsync(projectName, options);
		((IAlertUI) this).AlertUI(m);

		if (ConfirmWindow.ShowWarning(
			    "Switch to new Project",
			    "You need to restart this RalreLia Client to see your new Project. Switch to new Project?",
			    "Open New Project"))
		{
			UserPrefsStore prefs = UserPrefsFactory.GetUserPrefs();
			// When the message Tag carries the new project id as an int, the prefs are saved with
			// that id and auto-login on before restarting with it. Otherwise the client restarts
			// without an id.
			if (m.Tag is int newProjectId)
			{
				prefs.ProjectId = newProjectId;
				prefs.AutoLogin = true;
				UserPrefsFactory.UpdateUserPrefs(prefs);
				RestartClient.Restart(newProjectId);
			}
			else
			{
				RestartClient.Restart();
			}
		}
	}

	public ActiveLicense ActiveLicense
	{
		get => _activeLicense;
		set => SetProperty(ref _activeLicense, value);
	}

	public RelayCommand ApplyUpdateCommand { get; set; }

	/// <summary>
	/// The chosen file must open as a zip that contains the "!RalreLiaInfo.txt" entry. That entry's
	/// text becomes the body of the confirmation dialog. A file that is not a zip throws in
	/// OpenRead and is reported through the catch block.
	/// </summary>
	public void ApplyUpdate()
	{
		OpenFileDialog openFileDialog = new();
		
		if (openFileDialog.ShowDialog() != true)
			return;
		
		string filePath = openFileDialog.FileName;
		bool versionData;
		string versionText = "";
		
		try
		{
			using ZipArchive zip = ZipFile.OpenRead(filePath);
			
			var entry = zip.GetEntry("!RalreLiaInfo.txt");
			if (entry != null)
			{
				using Stream stream = entry.Open();
				using StreamReader reader = new(stream);
				versionText = reader.ReadToEnd();
				versionData = true;
			}
			else
			{
				versionData = false;
			}
		}
		catch (Exception ex)
		{
			ConfirmWindow.ShowErrorMessage("Update Failed", ex.Message);
			return;
		}
		
		// versionData is assigned on every path that reaches this point, because the exception
		// path returns early.
		if(versionData == false)
		{
			ConfirmWindow.ShowErrorMessage("Update Failed", "Invalid Update Zip file");
			return;
		}
		
		if (!ConfirmWindow.ShowConfirm("Apply Update Now", versionText, "Apply Update Now"))
			return;
		
		// The offline and updating flags are reset before the upload task starts, so the UI shows
		// the update state right away.
		ServerOffline = false;
		IsUpdating = true;
		TaskUtilities.FireAndForgetSafeAsync(ApplyUpdateTask(filePath));
	}
	
	/// <summary>
	/// Auto-refresh of the update log starts only after AutoUpdateAsync completes.
	/// </summary>
	public async Task ApplyUpdateTask(string filename)
	{
		await _api.Project.Admin.AutoUpdateAsync(filename);
		StartAutoRefreshUpdateLog();
	}

	public RelayCommand CheckUpdateLogCommand { get; set; }
	public void CheckUpdateLog()
	{
		TaskUtilities.FireAndForgetSafeAsync(CheckUpdateLogTask());
	}
	/// <summary>
	/// Any exception while fetching the log is treated as the server being offline, and a
	/// successful fetch clears that flag. This lets the log check also show whether the server can
	/// be reached.
	/// </summary>
	public async Task CheckUpdateLogTask()
	{
		try
		{
			UpdateLog = (await _api.Project.Admin.GetLastUpdateLogAsync()).Content;
			ServerOffline = false;
		}
		catch (Exception)
		{
			ServerOffline = true;
		}
	}

	/// <summary>
	/// Starts RefreshUpdateLogTask fire-and-forget through the safe wrapper.
	/// </summary>
	public void RefreshUpdateLog()
	{
		TaskUtilities.FireAndForgetSafeAsync(RefreshUpdateLogTask());
	}
}
