/*
 * Loads the current user's event, report and dashboard alert lists from Api.Project.MyPrefs and
 * lets the user create or edit them through modal windows. Event alerts can also be deleted. Api
 * and ProjectConfig come from the MainViewModel registered in Ioc, so that view model must exist
 * first. Each save sends one update and then reloads all three lists. That work runs
 * fire-and-forget and reports through IsBusy.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Api;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.MyPrefs;

namespace RalreLia.Wpf.ViewModel.MyPrefs;

public class MyPreferencesViewModel : ObservableObject
{
    /// <summary>
    /// Shared with MainViewModel rather than created here, so it carries the same signed-in user.
    /// </summary>
    protected readonly Api.Api Api;
    
    
    /// <summary>
    /// The three alert lists stay null until the first load finishes.
    /// </summary>
    private List<MyPrefsEvent?>? _myEventAlerts;

    private List<MyPrefsReports?>? _myReportAlerts;

    private List<MyPrefsDashboards?>? _myDashboardsAlerts;
    
    /// <summary>
    /// The dialog windows are created on first use and then reused. Init is called before each
    /// showing to reset them.
    /// </summary>
    private MyPrefsEventAlertWindow? _eventAlertWindow;

    private MyPrefsReportAlertWindow? _reportAlertWindow;

    private MyPrefsDashboardAlertWindow? _dashboardAlertWindow;
    public ObservableIsBusy IsBusy { get; set; }
    public ProjectSettings? ProjectConfig { get; set; }

    public List<MyPrefsEvent?>? MyEventAlerts
    {
        get => _myEventAlerts;
        set => SetProperty(ref _myEventAlerts, value);
    }
    
    public List<MyPrefsReports?>? MyReportAlerts
    {
        get => _myReportAlerts;
        set => SetProperty(ref _myReportAlerts, value);

    }
    
    public List<MyPrefsDashboards?>? MyDashboardsAlerts
    {
        get => _myDashboardsAlerts;
        set => SetProperty(ref _myDashboardsAlerts, value);

    }
    
    
    public MyPreferencesViewModel()
    {
        // The null-forgiving operator assumes MainViewModel is registered. If it is not, the next
        // line throws NullReferenceException.
        var mainViewModel = Ioc.Default.GetService<MainViewModel>()!;
        Api = mainViewModel.Api;
        ProjectConfig = mainViewModel.ProjectConfig;
        IsBusy        = new ObservableIsBusy();
        WireCommands();
        // The load is not awaited, so the constructor returns while the lists are still null.
        GetAllMyPrefEventsTask().FireAndForgetAsync(IsBusy);
    }
    
    private void WireCommands()
    {
        ReloadAllCommand            = new RelayCommand(ReloadAll);
        
        // This can-execute check runs on every query and assumes Api.User is set. Every alert
        // command except ReloadAll needs the "Manage-Own-Subscriptions" role.
        CreateEventAlertCommand = new RelayCommand(CreateEventAlert, () => Api.User!.IsInRole("Manage-Own-Subscriptions"));
        EditEventAlertCommand = new RelayCommand<MyPrefsEvent?>(EditEventAlert, x => Api.User!.IsInRole("Manage-Own-Subscriptions"));
        DeleteEventAlertCommand = new RelayCommand<MyPrefsEvent?>(DeleteEventAlert, x => Api.User!.IsInRole("Manage-Own-Subscriptions"));
        
        CreateReportAlertCommand = new RelayCommand(CreateReportAlert, () => Api.User!.IsInRole("Manage-Own-Subscriptions"));
        EditReportAlertCommand = new RelayCommand<MyPrefsReports?>(EditReportAlert, x => Api.User!.IsInRole("Manage-Own-Subscriptions"));
        
        CreateDashboardAlertCommand = new RelayCommand(CreateDashboardAlert, () => Api.User!.IsInRole("Manage-Own-Subscriptions"));
        EditDashboardAlertCommand = new RelayCommand<MyPrefsDashboards?>(EditDashboardAlert, x => Api.User!.IsInRole("Manage-Own-Subscriptions"));
    }
    
    #region Methods

    public RelayCommand ReloadAllCommand { get; set; } = null!;

    public  void ReloadAll()
    {
        GetAllMyPrefEventsTask().FireAndForgetAsync(IsBusy);
    }

    public async Task GetAllMyPrefEventsTask()
    {
        // The three fetches run one after another. Each SetProperty raises PropertyChanged as soon
        // as its own list arrives.
        MyEventAlerts = await Api.Project.MyPrefs.GetMyPrefsEventAlertsAsync();
        MyReportAlerts = await Api.Project.MyPrefs.GetMyPrefsReportAlertsAsync();
        MyDashboardsAlerts = await Api.Project.MyPrefs.GetMyPrefsDashboardsAlertsAsync();

    }

    public RelayCommand CreateEventAlertCommand { get; set; } = null!;

    private void CreateEventAlert()
    {
        _eventAlertWindow ??= new MyPrefsEventAlertWindow();
        _eventAlertWindow.Init();
        // ShowDialog returns a nullable bool, and both false and null count as cancel. A cancel
        // reloads the lists instead of saving.
        if (!_eventAlertWindow.ShowDialog().GetValueOrDefault())  
        {
            ReloadAll();
            return;
        }

        // An accepted dialog is expected to have filled PrefsEvent, which the null-forgiving
        // operator assumes.
        MyPrefsEvent updatedPrefs = _eventAlertWindow.PrefsEvent!;
        
        UpdateMyPrefEventTask(updatedPrefs).FireAndForgetAsync(IsBusy);
    }

    public RelayCommand<MyPrefsEvent?> EditEventAlertCommand { get; set; } = null!;

    private void EditEventAlert(MyPrefsEvent? alert)
    {
        _eventAlertWindow ??= new MyPrefsEventAlertWindow();
        // Passing the chosen alert fills the reused window with its current values.
        _eventAlertWindow.Init(alert);
        if (!_eventAlertWindow.ShowDialog().GetValueOrDefault())  
        {
            ReloadAll();
            return;
        }

        MyPrefsEvent updatedPrefs = _eventAlertWindow.PrefsEvent!;
        
        UpdateMyPrefEventTask(updatedPrefs).FireAndForgetAsync(IsBusy);
    }
    public RelayCommand<MyPrefsEvent?> DeleteEventAlertCommand { get; set; } = null!;

    private void DeleteEventAlert(MyPrefsEvent? alert)
    {
        // Declining the warning leaves the alert untouched and sends nothing.
        if (!ConfirmWindow.ShowWarning("Remove Alert?",
                "Remove Alert?",
                "Remove")) return;

        // A delete goes through the same update call as a save, flagged with DeleteThis. The
        // null-forgiving operator assumes the command always receives an alert.
        alert!.DeleteThis = true;

        UpdateMyPrefEventTask(alert).FireAndForgetAsync(IsBusy);
    }

    /// <summary>
    /// After any event update, all three lists are fetched again, not only the event list.
    /// </summary>
    public async Task UpdateMyPrefEventTask(MyPrefsEvent? eventPrefs)
    {
        await Api.Project.MyPrefs.UpdateMyPrefsEventAlertsAsync(eventPrefs);
        await GetAllMyPrefEventsTask();
    }
    
    public RelayCommand CreateReportAlertCommand { get; set; } = null!;

    private void CreateReportAlert()
    {
        _reportAlertWindow ??= new MyPrefsReportAlertWindow();
        _reportAlertWindow.Init();
        
        if (!_reportAlertWindow.ShowDialog().GetValueOrDefault())  
        {
            ReloadAll();
            return;
        }

        // PrefsReport is passed on even when it is null.
        MyPrefsReports? updatedPrefs = _reportAlertWindow.PrefsReport;
        
        UpdateMyPrefReportTask(updatedPrefs).FireAndForgetAsync(IsBusy);
    }

    public RelayCommand<MyPrefsReports?> EditReportAlertCommand { get; set; } = null!;

    private void EditReportAlert(MyPrefsReports? alert)
    {
        _reportAlertWindow ??= new MyPrefsReportAlertWindow();
        _reportAlertWindow.Init(alert);
        
        if (!_reportAlertWindow.ShowDialog().GetValueOrDefault())  
        {
            ReloadAll();
            return;
        }

        MyPrefsReports? updatedPrefs = _reportAlertWindow.PrefsReport;
        
        UpdateMyPrefReportTask(updatedPrefs).FireAndForgetAsync(IsBusy);
    }
    
    /// <summary>
    /// Saves one report alert, then refreshes the event, report and dashboard lists.
    /// </summary>
    public async Task UpdateMyPrefReportTask(MyPrefsReports? eventPrefs)
    {
        await Api.Project.MyPrefs.UpdateMyPrefsReportAlertsAsync(eventPrefs);
        await GetAllMyPrefEventsTask();
    }
        
    public RelayCommand CreateDashboardAlertCommand { get; set; } = null!;

    private void CreateDashboardAlert()
    {
        _dashboardAlertWindow ??= new MyPrefsDashboardAlertWindow();
        _dashboardAlertWindow.Init();
        if (!_dashboardAlertWindow.ShowDialog().GetValueOrDefault())  
        {
            ReloadAll();
            return;
        }

        MyPrefsDashboards? updatedPrefs = _dashboardAlertWindow.PrefsDashboard;
        
        UpdateMyPrefDashboardTask(updatedPrefs).FireAndForgetAsync(IsBusy);
    }

    public RelayCommand<MyPrefsDashboards?> EditDashboardAlertCommand { get; set; } = null!;

    private void EditDashboardAlert(MyPrefsDashboards? alert)
    {
        _dashboardAlertWindow ??= new MyPrefsDashboardAlertWindow();
        _dashboardAlertWindow.Init(alert);
        if (!_dashboardAlertWindow.ShowDialog().GetValueOrDefault())  
        {
            ReloadAll();
            return;
        }

        // PrefsDashboard is forwarded as it is, which may be null.
        MyPrefsDashboards? updatedPrefs = _dashboardAlertWindow.PrefsDashboard;
        
        UpdateMyPrefDashboardTask(updatedPrefs).FireAndForgetAsync(IsBusy);
    }
    
    /// <summary>
    /// Saves one dashboard alert, then reloads all three lists through GetAllMyPrefEventsTask.
    /// </summary>
    public async Task UpdateMyPrefDashboardTask(MyPrefsDashboards? eventPrefs)
    {
        await Api.Project.MyPrefs.UpdateMyPrefsDashboardsAlertsAsync(eventPrefs);
        await GetAllMyPrefEventsTask();
    }
    #endregion
}
