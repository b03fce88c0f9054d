/*
 * Polls the server's last update log, stops polling once the log reports completion or failure,
 * and reacts by restarting the client or warning the user. It also loads, starts and saves the
 * micro update settings, and builds the grouped, sorted admin navigation view. Commands hand their
 * async tasks to TaskUtilities.FireAndForgetAsync, and their can-execute checks test the user's
 * role through _api.User.IsInRole. StartAutoRefreshUpdateLog creates one DispatcherTimer and
 * reuses it; each 3-second tick calls RefreshUpdateLog, and RefreshUpdateLogTask stops that timer
 * when an end marker appears.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Administration.Resources;
using RalreLia.Api;

namespace RalreLia.Wpf.ViewModel.Administration;

public partial class AdministrationViewModel : ObservableObject, IAlertUI
{
    /// <summary>
    /// When the fetch throws, ServerOffline is set and UpdateLog keeps its previous text. The
    /// marker checks below still run on that text.
    /// </summary>
    public async Task RefreshUpdateLogTask()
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

        // A log containing either marker ends the update, so IsUpdating is cleared and polling
        // stops before the outcome is handled.
        if (UpdateLog.Contains("UPDATE COMPLETE") || UpdateLog.Contains("UPDATE FAILED"))
        {
            IsUpdating = false;
            StopAutoRefreshUpdateLog();
            if (UpdateLog.Contains("UPDATE COMPLETE"))
            {
                // The warning is shown before the restart so the user sees it before the client
                // goes away.
                ConfirmWindow.ShowRestartWarning();
                RestartClient.Restart();
            }
            if (UpdateLog.Contains("UPDATE FAILED"))
            {
                ConfirmWindow.ShowWarning("The update has failed.", "The Update has failed please check the server logs for more information");
            }
        }
    }
    
    public void StartAutoRefreshUpdateLog()
    {
        // The timer is created and given its Tick handler only once, so calling Start again does
        // not attach a second handler and double the refreshes per interval.
        if (_executeTimer == null)
        {
            // DispatcherTimer raises Tick on the dispatcher of the thread that created it, so the
            // refresh runs there.
            _executeTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            _executeTimer.Tick += OnExecuteTimerTick;
        }
        _executeTimer.Start();
    }
    
    public void StopAutoRefreshUpdateLog()
    {
        // Does nothing if auto refresh was never started.
        _executeTimer?.Stop();
    }
    private void OnExecuteTimerTick(object? sender, EventArgs e)
    {
        RefreshUpdateLog();
    }

    
    public bool IsUpdating
    {
        get => _isUpdating;
        set => SetProperty(ref _isUpdating, value);
    }
    public bool ServerOffline { get => _serverOffline; set => SetProperty(ref _serverOffline, value); }
    
    public string UpdateLog
    {
        get => _updateLog;
        set => SetProperty(ref _updateLog, value);
    }
    
    
    public MicroUpdateConfig MicroUpdateConfig
    {
        get => _microUpdateConfig;
        set => SetProperty(ref _microUpdateConfig, value);
    }
    private void WireCommandsRus()
    {
        // Starting the service and reading settings need "Project-Member"; saving settings needs
        // "Manage-Project-Configuration".
        StartMicroUpdateServiceCommand = new RelayCommand(StartMicroUpdateService, () => _api.User.IsInRole("Project-Member"));
        GetMicroUpdateSettingsCommand = new RelayCommand(GetMicroUpdateSettings, () => _api.User.IsInRole("Project-Member"));
        SaveMicroUpdateSettingsCommand = new RelayCommand(SaveMicroUpdateSettings, () => _api.User.IsInRole("Manage-Project-Configuration"));
    }
    
    private void OnNavToRus()
    {
        // Navigating to this page loads the settings the same way GetMicroUpdateSettingsCommand
        // does.
        TaskUtilities.FireAndForgetAsync(GetMicroUpdateSettingsTask(), IsBusy, "Getting Micro Update Settings");
    }
    
    public RelayCommand StartMicroUpdateServiceCommand { get; set; }
    private void StartMicroUpdateService()
    {
        TaskUtilities.FireAndForgetAsync(StartRealtimeUpdateServiceTask(), IsBusy, "Starting Micro Update Service");
    }

    public async Task StartRealtimeUpdateServiceTask()
    {
        // The server's reply is shown to the user, then the settings are reloaded so the view
        // reflects the service's new state.
        var msg = await _api.Project.Admin.StartMicroUpdateServiceAsync();
        this.AlertUI(msg);
        MicroUpdateConfig = await _api.Project.Admin.GetMicroUpdateSettingsAsync();
    }
    
    
    
    public RelayCommand GetMicroUpdateSettingsCommand { get; set; }
    private void GetMicroUpdateSettings()
    {
        TaskUtilities.FireAndForgetAsync(GetMicroUpdateSettingsTask(), IsBusy, "Getting Micro Update Settings");
    }

    public async Task GetMicroUpdateSettingsTask()
    {
        // Registry schedules are loaded first, then the settings are fetched.
        await GetRegistrySchedulesTask();
        MicroUpdateConfig = await _api.Project.Admin.GetMicroUpdateSettingsAsync();
    }
    
    public RelayCommand SaveMicroUpdateSettingsCommand { get; set; }
    private void SaveMicroUpdateSettings()
    {
        TaskUtilities.FireAndForgetAsync(SaveMicroUpdateSettingsTask(), IsBusy, "Saving Micro Update Settings");
    }

    public async Task SaveMicroUpdateSettingsTask()
    {
        // With no configuration loaded, there is nothing to send. Otherwise the configuration the
        // server returns replaces the local one.
        if (MicroUpdateConfig == null) return;
        MicroUpdateConfig = await _api.Project.Admin.UpdateMicroUpdateSettingsAsync(MicroUpdateConfig);
    }
    
    public bool ShowLicensePanel
    {
        get => _showLicensePanel;
        set
        {
            // Returning early on an unchanged value suppresses a redundant change notification.
            if (value == _showLicensePanel) return;
            _showLicensePanel = value;
            OnPropertyChanged(nameof(ShowLicensePanel));
        }
    }

    public bool ShowUpdatesPanel
    {
        get => _showUpdatesPanel;
        set
        {
            if (value == _showUpdatesPanel) return;
            _showUpdatesPanel = value;
            OnPropertyChanged(nameof(ShowUpdatesPanel));
        }
    }
    
    /// <summary>
    /// The source is created lazily on first access and kept afterwards.
    /// </summary>
    public CollectionViewSource AdminNavPanelViewSource => _adminNavPanelViewSource ?? (_adminNavPanelViewSource = new CollectionViewSource());
    public ICollectionView AdminNavPanelView => AdminNavPanelViewSource.View;
    
    /// <summary>
    /// Items are grouped by Category and sorted by OrderBy ascending. Groups are cleared before the
    /// grouping is added so repeated calls do not stack it. The view is announced because setting
    /// Source replaces the View.
    /// </summary>
    public void SetupNavView(ObservableCollection<AdminNavItem> navItems)
    {
        AdminNavPanelViewSource.Source = navItems;
        AdminNavPanelView.GroupDescriptions.Clear();
        AdminNavPanelView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(AdminNavItem.Category)));
        AdminNavPanelView.SortDescriptions.Add(new SortDescription(nameof(AdminNavItem.OrderBy), ListSortDirection.Ascending));
        OnPropertyChanged(nameof(AdminNavPanelView));
    }



    public ObservableCollection<AdminNavItem> AdminNavItems
    {
        get => _adminNavItems;
        set => SetProperty(ref _adminNavItems, value);
    }
    
     
    public AdminNavItem AdminRoot
    {
        get => _adminRoot;
        set => SetProperty(ref _adminRoot, value);
    }
}
