using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.View.MyPrefs;

/// <summary>
/// Interaction logic for MyPrefsDashboardAlertWindow.xaml: picks the dashboard to send and how
/// often, like the report alert window does for reports.
/// </summary>
public partial class MyPrefsDashboardAlertWindow : INotifyPropertyChanged
{
    private MyPrefsDashboards _prefsDashboard;

    public MyPrefsDashboards PrefsDashboard
    {
        get => _prefsDashboard;
        set
        {
            _prefsDashboard = value;
            OnPropertyChanged();
        }
    }

    private readonly ProjectSettings _projectSettings = Ioc.Default.GetService<MainViewModel>().ProjectConfig;

    public List<ClientDashboard> Dashboards => _projectSettings.Dashboard.Dashboards;

    public Array Intervals => Enum.GetValues(typeof(ScheduleInterval));

    public MyPrefsDashboardAlertWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Starts a new dashboard preference.
    /// </summary>
    public void Init()
    {
        PrefsDashboard = new();
    }

    /// <summary>
    /// Keeps the passed alert as PrefsDashboard; this window does not copy it.
    /// </summary>
    public void Init(MyPrefsDashboards alert)
    {
        PrefsDashboard = alert;
    }

    private void Save_OnButtonClick(object sender, EventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Close_OnButtonClick(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }

    #region Notify
    public event PropertyChangedEventHandler? PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }
    #endregion
}
