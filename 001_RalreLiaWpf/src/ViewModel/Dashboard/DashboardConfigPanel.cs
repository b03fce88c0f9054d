/*
 * Wraps a stored dashboard panel in an editable form and turns it back into a stored panel. The
 * second constructor copies the panel's settings and rebuilds each panel item as a client widget.
 * It also turns each module's stored JSON filter into a ReportDataSourceManager through
 * JsonToDataSource. ConvertBack reverses this, writing the settings, the filters and the widgets
 * out again. So the expected order is to construct, edit PanelWidgets and the eight managers, then
 * call ConvertBack.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Support;
using RalreLia.Wpf.View.Dashboard.Support;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Telerik.Windows.Controls.ChartView;
using Newtonsoft.Json;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Modules.Apps;
using RalreLia.Shared.FieldDefinitions;

namespace RalreLia.Wpf.ViewModel.Dashboard;

public class DashboardConfigPanel : DashboardPanel
{
    #region Constructors

    /// <summary>
    /// Every manager is built from an empty string, so each one starts with no filter loaded, since
    /// JsonToDataSource skips a null result and swallows a throw.
    /// </summary>
    public DashboardConfigPanel()
    {
        PanelWidgets = [];
        AppsDataSource = JsonToDataSource(string.Empty, ModuleType.Applications);
        UsersDataSource = JsonToDataSource(string.Empty, ModuleType.UserMigrations);
        DevicesDataSource = JsonToDataSource(string.Empty, ModuleType.Devices);
        MailDataSource = JsonToDataSource(string.Empty, ModuleType.Mailboxes);
        BespokeDataSource = JsonToDataSource(string.Empty, ModuleType.BespokeModule);
        DeployUnitDataSource = JsonToDataSource(string.Empty, ModuleType.DeploymentUnits);
        DefectsDataSource = JsonToDataSource(string.Empty, ModuleType.Defects);
        TasksDataSource = JsonToDataSource(string.Empty, ModuleType.Tasks);
    }

    /// <summary>
    /// Only panel items whose WidgetId matches an entry in widgets are kept; the rest are dropped
    /// without notice. For example, items with ids 3 and 7 and a widgets list holding only 3 give
    /// one client widget. If widgets holds a WidgetId more than once, FirstOrDefault uses the first
    /// match.
    /// </summary>
    public DashboardConfigPanel(DashboardPanel panel, ProjectSettings projectConfig, List<DashboardPanelWidget> widgets)
    {
        PanelWidgets = [];
        foreach (var item in panel.PanelItems)
        {
            var widget = widgets.FirstOrDefault(x => x.WidgetId == item.WidgetId);
            if (widget == null) continue;
            // The client widget is built from the item's module id and the project settings, then
            // LoadPanelItemInfo applies that item's own stored values.
            var clientWidget = new DashboardPanelClientWidget(item.ModuleId, projectConfig, widget);
            clientWidget.LoadPanelItemInfo(item);
            PanelWidgets.Add(clientWidget);
        }

        PanelId = panel.PanelId;
        DashboardId = panel.DashboardId;
        DisplayOrder = panel.DisplayOrder;
        TabHeader = panel.TabHeader;
        PanelTitle = panel.PanelTitle;
        ShowTitle = panel.ShowTitle;
        Palette = panel.Palette;
        UseAppsDataSource = panel.UseAppsDataSource;
        UseUsersDataSource = panel.UseUsersDataSource;
        UseDevicesDataSource = panel.UseDevicesDataSource;
        UseMailDataSource = panel.UseMailDataSource;
        UseBespokeDataSource = panel.UseBespokeDataSource;
        UseDeployUnitDataSource = panel.UseDeployUnitDataSource;
        UseDefectsDataSource = panel.UseDefectsDataSource;
        UseTasksDataSource = panel.UseTasksDataSource;
        // The JSON is parsed whatever the Use flags say, so a disabled source still gets a
        // manager, and a bad or empty string gives one with no filter.
        AppsDataSource = JsonToDataSource(panel.AppsDataSourceJson, ModuleType.Applications);
        UsersDataSource = JsonToDataSource(panel.UsersDataSourceJson, ModuleType.UserMigrations);
        DevicesDataSource = JsonToDataSource(panel.DevicesDataSourceJson, ModuleType.Devices);
        MailDataSource = JsonToDataSource(panel.MailDataSourceJson, ModuleType.Mailboxes);
        BespokeDataSource = JsonToDataSource(panel.BespokeDataSourceJson, ModuleType.BespokeModule);
        DeployUnitDataSource = JsonToDataSource(panel.DeployUnitDataSourceJson, ModuleType.DeploymentUnits);
        DefectsDataSource = JsonToDataSource(panel.DefectsDataSourceJson, ModuleType.Defects);
        TasksDataSource = JsonToDataSource(panel.TasksDataSourceJson, ModuleType.Tasks);
    }

    #endregion

    #region Public API

    public int ReselectWidgetId { get; set; }

    private int _isSelected;
    public int IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            OnPropertyChanged("IsSelected");
        }
    }

    private ReportDataSourceManager _appsDataSource;
    /// <summary>
    /// This and the other manager and collection properties raise change events with string
    /// literals, so renaming a property means updating its string too.
    /// </summary>
    public ReportDataSourceManager AppsDataSource
    {
        get { return _appsDataSource; }
        set
        {
            _appsDataSource = value;
            OnPropertyChanged("AppsDataSource");
        }
    }

    private ReportDataSourceManager _usersDataSource;
    public ReportDataSourceManager UsersDataSource
    {
        get { return _usersDataSource; }
        set
        {
            _usersDataSource = value;
            OnPropertyChanged("UsersDataSource");
        }
    }

    private ReportDataSourceManager _devicesDataSource;
    public ReportDataSourceManager DevicesDataSource
    {
        get { return _devicesDataSource; }
        set
        {
            _devicesDataSource = value;
            OnPropertyChanged("DevicesDataSource");
        }
    }

    private ReportDataSourceManager _mailDataSource;
    public ReportDataSourceManager MailDataSource
    {
        get { return _mailDataSource; }
        set
        {
            _mailDataSource = value;
            OnPropertyChanged("MailDataSource");
        }
    }

    private ReportDataSourceManager _bespokeDataSource;
    public ReportDataSourceManager BespokeDataSource
    {
        get { return _bespokeDataSource; }
        set
        {
            _bespokeDataSource = value;
            OnPropertyChanged("BespokeDataSource");
        }
    }

    private ReportDataSourceManager _deployUnitDataSource;
    public ReportDataSourceManager DeployUnitDataSource
    {
        get { return _deployUnitDataSource; }
        set
        {
            _deployUnitDataSource = value;
            OnPropertyChanged("DeployUnitDataSource");
        }
    }

    private ReportDataSourceManager _defectsDataSource;
    public ReportDataSourceManager DefectsDataSource
    {
        get { return _defectsDataSource; }
        set
        {
            _defectsDataSource = value;
            OnPropertyChanged("DefectsDataSource");
        }
    }

    private ReportDataSourceManager _tasksDataSource;
    public ReportDataSourceManager TasksDataSource
    {
        get { return _tasksDataSource; }
        set
        {
            _tasksDataSource = value;
            OnPropertyChanged("TasksDataSource");
        }
    }

    private ObservableCollection<DashboardPanelClientWidget> _panelWidgets;
    /// <summary>
    /// Assigning a new collection raises PanelWidgets, while adding or removing items relies on the
    /// ObservableCollection's own notifications.
    /// </summary>
    public ObservableCollection<DashboardPanelClientWidget> PanelWidgets
    {
        get { return _panelWidgets; }
        set
        {
            _panelWidgets = value;
            OnPropertyChanged("PanelWidgets");
        }
    }

    /// <summary>
    /// Builds a new DashboardPanel rather than changing the one this object was built from. The
    /// palettes are handed unchanged to each widget's ConvertBack.
    /// </summary>
    public DashboardPanel ConvertBack(IEnumerable<ChartPalette>? palettes = null)
    {
        var panel = new DashboardPanel
        {
            PanelId = PanelId,
            DashboardId = DashboardId,
            DisplayOrder = DisplayOrder,
            TabHeader = TabHeader,
            PanelTitle = PanelTitle,
            ShowTitle = ShowTitle,
            Palette = Palette,
            UseAppsDataSource = UseAppsDataSource,
            UseUsersDataSource = UseUsersDataSource,
            UseDevicesDataSource = UseDevicesDataSource,
            UseMailDataSource = UseMailDataSource,
            UseBespokeDataSource = UseBespokeDataSource,
            UseDeployUnitDataSource = UseDeployUnitDataSource,
            UseDefectsDataSource = UseDefectsDataSource,
            UseTasksDataSource = UseTasksDataSource
        };

        // A filter is saved only while its Use flag is on, so a disabled source loses its filter.
        // For example, with UseMailDataSource false, MailDataSourceJson becomes empty, and
        // reloading gives a manager with no filter.
        panel.AppsDataSourceJson = UseAppsDataSource ? AppsDataSource.ToJson() : string.Empty;
        panel.UsersDataSourceJson = UseUsersDataSource ? UsersDataSource.ToJson() : string.Empty;
        panel.DevicesDataSourceJson = UseDevicesDataSource ? DevicesDataSource.ToJson() : string.Empty;
        panel.MailDataSourceJson = UseMailDataSource ? MailDataSource.ToJson() : string.Empty;
        panel.BespokeDataSourceJson = UseBespokeDataSource ? BespokeDataSource.ToJson() : string.Empty;
        panel.DeployUnitDataSourceJson = UseDeployUnitDataSource ? DeployUnitDataSource.ToJson() : string.Empty;
        panel.DefectsDataSourceJson = UseDefectsDataSource ? DefectsDataSource.ToJson() : string.Empty;
        panel.TasksDataSourceJson = UseTasksDataSource ? TasksDataSource.ToJson() : string.Empty;
        
        // PanelItems are written in the current order of PanelWidgets.
        foreach (var item in PanelWidgets)
        {
            panel.PanelItems.Add(item.ConvertBack(palettes));
        }

        return panel;
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Always returns a new manager for moduleType. Any exception from deserializing or loading is
    /// swallowed, so bad JSON gives the same result as empty JSON.
    /// </summary>
    private ReportDataSourceManager JsonToDataSource(string json, ModuleType moduleType)
    {
        var reportDataSource = new ReportDataSourceManager(moduleType);
        try
        {
            var dataSource = JsonConvert.DeserializeObject<ReportDataSource>(json);
            if (dataSource != null) reportDataSource.LoadReportFilter(dataSource);
        }
        catch
        {
            // ignored
        }
        // Set after the load, so every returned manager has it false whatever the JSON held.
        reportDataSource.ShowExplicitOption = false;
        return reportDataSource;
    }

    #endregion

}
