/*
 * A dialog that creates or edits a report alert. Init() supplies a new MyPrefsReports and
 * Init(alert) uses the given one; both raise a change so the view picks up the replaced object.
 * Report and interval choices come from project settings and the ScheduleInterval enum. Save
 * performs no copying or validation: it only sets DialogResult true, and the caller reads
 * PrefsReport.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.View.MyPrefs;

/// <summary>
/// Interaction logic for MyPrefsReportAlertWindow.xaml
/// </summary>
public partial class MyPrefsReportAlertWindow : INotifyPropertyChanged
{
    /// <summary>
    /// A plain auto-property that raises no notification on its own, which is why both Init
    /// overloads call OnPropertyChanged.
    /// </summary>
    public MyPrefsReports PrefsReport { get; set; }

    private readonly ProjectSettings _projectSettings = ((MainViewModel)Ioc.Default.GetService<MainViewModel>()).ProjectConfig;

    /// <summary>
    /// Read from project settings on every access rather than cached.
    /// </summary>
    public List<DataMiningReport> Reports => _projectSettings.DataminingReports;

    public Array Intervals => Enum.GetValues(typeof(ScheduleInterval));

    public MyPrefsReportAlertWindow()
    {
        InitializeComponent();
    }

    public void Init()
    {
        PrefsReport = new();
        OnPropertyChanged(nameof(PrefsReport));
    }

    public void Init(MyPrefsReports alert)
    {
        PrefsReport = alert;
        OnPropertyChanged(nameof(PrefsReport));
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
