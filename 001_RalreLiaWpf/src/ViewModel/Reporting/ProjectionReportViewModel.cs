/*
 * Drives a readiness projection screen in which a parent module's items are projected week by week
 * against a chosen child module, with datamining detail reports for drilling into either side.
 * Init takes the parent from the module type, fills the child list and selects the first child.
 * That child's setter rebuilds the what-if panel and loads the saved and default detail reports.
 * Running the projection stores a Report, which selects its first data point; each data point
 * change raises OnDataPointChanged and reruns the detail report of the focused tab. The detail
 * reports take their ids from the selected point and mode, and merge the ReadinessTier what-if
 * lists into their child readiness tier.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Telerik.Windows.Diagrams.Core;

namespace RalreLia.Wpf.ViewModel.Reporting
{
    public class ProjectionReportViewModel: ObservableObject
    {
        #region Setup

        /// <summary>
        /// Raised with a null sender each time DataPoint is set. It carries the new point and fires
        /// before the week name updates and the detail report reruns.
        /// </summary>
        public event EventHandler<ProjectionReportDataPoint>? OnDataPointChanged;

        /// <summary>
        /// Raised only after ParentDetailReportResult has been stored, so handlers can read either
        /// the argument or the property.
        /// </summary>
        public event EventHandler<DataminingReportResult>? OnParentDetailReportComplete;
        public event EventHandler<DataminingReportResult>? OnChildDetailReportComplete;

        /// <summary>
        /// Taken from MainViewModel in the constructor; every report run and report list request
        /// goes through its Reporting member.
        /// </summary>
        private Api.Api Api { get; set; }
        public ProjectSettings ProjectConfig { get; set; }
        /// <summary>
        /// Handed to FireAndForgetAsync for each projection and datamining run, together with a
        /// label naming the work.
        /// </summary>
        public ObservableIsBusy IsBusy { get; set; }

        private ModuleType _moduleType;
        public ModuleType ModuleType
        {
            get => _moduleType;
            set => SetProperty(ref _moduleType, value);
        }

        /// <summary>
        /// Filled by Init with the visible core modules other than the parent, keyed by module id
        /// with the plural name as the text.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> ChildModuleList { get; set; }

        /// <summary>
        /// Created at the end of Init from the module and ids passed to it; its ToReportDataSource
        /// output becomes the data source of every projection request.
        /// </summary>
        public ReportDataSourceManager DataSourceManager { get; set; }

        /// <summary>
        /// Holds the what-if ReadyItemIds and OutOfScopeItemIds lists that the commands below edit.
        /// It is rebuilt from ProjectConfig each time ChildModuleId is set.
        /// </summary>
        private ReadinessTierPanel _readinessTier;
        public ReadinessTierPanel ReadinessTier
        {
            get => _readinessTier;
            set => SetProperty(ref _readinessTier, value);
        }

        private int _parentModuleId;
        public int ParentModuleId
        {
            get => _parentModuleId;
            set
            {
                SetProperty(ref _parentModuleId, value);
                // Falls back to "<Not Set>" when the id has no entry in ProjectConfig.Core, so an
                // unknown id still yields a header instead of failing the indexer.
                ParentHeader = ProjectConfig.Core.ContainsKey(ParentModuleId) ? ProjectConfig.Core[ParentModuleId].ModuleSettings.PluralName : "<Not Set>";
            }
        }

        private string _parentHeader;
        public string ParentHeader
        {
            get => _parentHeader;
            set => SetProperty(ref _parentHeader, value);
        }

        private int _childModuleId;
        public int ChildModuleId
        {
            get => _childModuleId;
            set
            {
                // The list task started below reads ParentModuleId, so the parent must already be
                // set; Init sets it before choosing the first child.
                SetProperty(ref _childModuleId, value);
                ChildHeader = ProjectConfig.Core.ContainsKey(ChildModuleId) ? ProjectConfig.Core[ChildModuleId].ModuleSettings.PluralName : "<Not Set>";
                ReadinessTier = DataminingWpfHelper.GetReadinessTier(ChildModuleId, ProjectConfig);

                // The report list load is not awaited. It clears both report lists and ends by
                // selecting both default reports, whose setters start the detail runs.
                Extensions.TaskUtilities.FireAndForgetSafeAsync(GetGridDetailReportsListTask(ParentModuleId, ChildModuleId));
                // True only when the child module is Applications.
                ShowIncludePendingApplicationsOption = ChildModuleId == (int)ModuleType.Applications;
            }
        }

        private string _childHeader;
        public string ChildHeader
        {
            get => _childHeader;
            set => SetProperty(ref _childHeader, value);
        }

        private string _selectedWeekName;
        public string SelectedWeekName
        {
            get => _selectedWeekName;
            set => SetProperty(ref _selectedWeekName, value);
        }

        /// <summary>
        /// Sent as ItemsPerWeek in each projection request; starts at 25, and LookAheadWeeks below
        /// starts at 4.
        /// </summary>
        private int _itemsPerWeek = 25;
        public int ItemsPerWeek
        {
            get => _itemsPerWeek;
            set => SetProperty(ref _itemsPerWeek, value);
        }

        private int _lookAheadWeeks = 4;
        public int LookAheadWeeks
        {
            get => _lookAheadWeeks;
            set => SetProperty(ref _lookAheadWeeks, value);
        }

        /// <summary>
        /// Selected rows of the parent and child datamining grids, read by the context menu
        /// handlers through SelectedGridIds. Every item must be a DataRowView or the cast there
        /// throws.
        /// </summary>
        public List<object> ParentDmrSelectedItems = [];
        public List<object> ChildDmrSelectedItems = [];


        
        private ProjectionReportResult _report;
        public ProjectionReportResult Report
        {
            get => _report;
            set
            {
                
                SetProperty(ref _report, value);
                // A result with no data points still gets a DataPoint, with index 0. The DataPoint
                // setter then refreshes the focused tab.
                DataPoint = Report.DataPoints.Any() ? Report.DataPoints[0] : new ProjectionReportDataPoint(0);
            }
        }

        private ProjectionReportDataPoint _dataPoint;
        public ProjectionReportDataPoint DataPoint
        {
            get => _dataPoint;
            set
            {
                SetProperty(ref _dataPoint, value); 
                OnDataPointChanged?.Invoke(null, DataPoint);
                SelectedWeekName = DataPoint?.CategoryPoint;
                // Runs last, so handlers of OnDataPointChanged and the SelectedWeekName binding
                // see the new point before the detail report starts.
                RunDataPointDetailReport();
            }
        }

        /// <summary>
        /// Tab 1 shows the parent detail report and tab 2 the child one; any other value runs no
        /// report when the tab or data point changes.
        /// </summary>
        private int _inFocusTab;
        public int InFocusTab
        {
            get => _inFocusTab;
            set
            {
                SetProperty(ref _inFocusTab, value);
                RunDataPointDetailReport();
            }
        }

        /// <summary>
        /// Only the focused tab's report runs, so changing the point or tab leaves the other tab's
        /// result unchanged until that tab gains focus.
        /// </summary>
        private void RunDataPointDetailReport()
        {
            if(InFocusTab == 1)
                RunParentDetailReport();
            if(InFocusTab == 2)
                RunChildDetailReport();
        }

        #endregion

        #region Ctor

        /// <summary>
        /// MainViewModel must be registered in Ioc.Default, since Api and ProjectConfig are read
        /// from it without a null check. The report lists are created before any setter can clear
        /// or fill them.
        /// </summary>
        public ProjectionReportViewModel()
        {
            var mainViewModel = Ioc.Default.GetService<MainViewModel>();
            Api = mainViewModel.Api;
            ProjectConfig = mainViewModel.ProjectConfig;
            IsBusy = new ObservableIsBusy();
            ChildModuleList = new BaseCollection<KeyValuePair<int, string>>();
            ParentDetailReports = [];
            ChildDetailReports = [];
            WireCommands();
        }

        /// <summary>
        /// Each command wraps the public method of matching name. The Remove commands take the id
        /// as an int parameter, and the two context menu commands take the action string.
        /// </summary>
        private void WireCommands()
        {
            RunProjectionReportCommand = new RelayCommand(RunProjectionReport);
            RunNextPageProjectionReportCommand = new RelayCommand(RunNextPageProjectionReport);
            RunParentDetailReportCommand = new RelayCommand(RunParentDetailReport);
            RunChildDetailReportCommand = new RelayCommand(RunChildDetailReport);

            ChildDmrCtxCommand = new RelayCommand<string>(ChildDmrCtxClick);
            ParentDmrCtxCommand = new RelayCommand<string>(ParentDmrCtxClick);

            ClearWhatIfReadyIdCommand = new RelayCommand(ClearWhatIfReadyId);
            RemoveWhatIfReadyIdCommand = new RelayCommand<int>(RemoveWhatIfReadyId);
            AddWhatIfReadyIdCommand = new RelayCommand(AddWhatIfReadyId);
            ClearWhatIfOosIdCommand = new RelayCommand(ClearWhatIfOosId);
            RemoveWhatIfOosIdCommand = new RelayCommand<int>(RemoveWhatIfOosId);
            AddWhatIfOosIdCommand = new RelayCommand(AddWhatIfOosId);
        }

        public void Init(ModuleType module, List<int> ids)
        {
            ModuleType = module;
            ParentModuleId = (int)module;
            // Child choices are the ids in CoreFiveModuleIds that differ from the parent and are
            // visible; ProjectConfig.Core must contain every one of them.
            foreach (var id in ModuleTypeHelper.CoreFiveModuleIds)
                if (id != ParentModuleId && ProjectConfig.Core[id].ModuleSettings.IsVisible)
                    ChildModuleList.Add(new KeyValuePair<int, string>(id, ProjectConfig.Core[id].ModuleSettings.PluralName));
            // Choosing the first child sets off the whole ChildModuleId cascade. With no
            // candidates, an error message is sent instead and ChildModuleId stays at 0.
            if (ChildModuleList.Any())
                ChildModuleId = ChildModuleList[0].Key;
            else
                WeakReferenceMessenger.Default.Send(new MsMessage("There are no other modules enabled to project readiness against", MsMessageStatus.Error, 0));
            DataSourceManager = new ReportDataSourceManager(module, ids);
        }

        #endregion Ctor

        #region Projection Report

        public RelayCommand RunProjectionReportCommand { get; private set; }
        public void RunProjectionReport() => Extensions.TaskUtilities.FireAndForgetAsync(RunProjectionReportTask(), IsBusy, "Running Projection Report");
        /// <summary>
        /// Builds the request from the current parent, what-if panel, paging values and data
        /// source, passing null as the previous result. Assigning Report then selects the first
        /// data point and refreshes the focused tab.
        /// </summary>
        public async Task RunProjectionReportTask()
        {
            var projectionReport = new ProjectionReport
            {
                ModuleId = ParentModuleId,
                ReadinessTier = DataminingWpfHelper.ReadinessPanelToReadinessTier(ReadinessTier),
                ItemsPerWeek = ItemsPerWeek,
                LookAheadWeeks = LookAheadWeeks,
                DataSource = DataSourceManager.ToReportDataSource()
            };
            Report = await Api.Reporting.RunProjectionReportAsync(projectionReport, null);
        }

        public RelayCommand RunNextPageProjectionReportCommand { get; private set; }
        public void RunNextPageProjectionReport() => Extensions.TaskUtilities.FireAndForgetAsync(RunNextPageProjectionReportTask(), IsBusy, "Running Projection Report");
        /// <summary>
        /// Builds the same request as RunProjectionReportTask, but passes the current Report as the
        /// second argument; the returned result replaces it and again resets DataPoint to its first
        /// point.
        /// </summary>
        public async Task RunNextPageProjectionReportTask()
        {
            var projectionReport = new ProjectionReport
            {
                ModuleId = ParentModuleId,
                ReadinessTier = DataminingWpfHelper.ReadinessPanelToReadinessTier(ReadinessTier),
                ItemsPerWeek = ItemsPerWeek,
                LookAheadWeeks = LookAheadWeeks,
                DataSource = DataSourceManager.ToReportDataSource()
            };
            Report = await Api.Reporting.RunProjectionReportAsync(projectionReport, Report);
        }

        #endregion

        #region Datamining Report - Common

        public RelayCommand RunParentDetailReportCommand { get; private set; }
        public void RunParentDetailReport() => Extensions.TaskUtilities.FireAndForgetAsync(RunParentDetailReportTask(), IsBusy, "Running Datamining Report");
        /// <summary>
        /// Returns without running until a parent detail report is selected and the mode yields
        /// ids. For example, mode 0 or 1 without a DataPoint, or mode 2 before any projection,
        /// gives a null data source.
        /// </summary>
        public async Task RunParentDetailReportTask()
        {
            if (ParentDetailReport == null)
                return;
            ParentDetailReport.DataSource = GetReportDataSource(true, ParentDetailReportMode);
            if(ParentDetailReport.DataSource == null)
                return;

            // Only a report that already has a readiness tier for the child module gets the
            // what-if tier. That tier is rebuilt from the panel with the accumulated child ids at
            // DataPoint.Index added to ReadyItemIds. It replaces the old tier, so repeated runs
            // keep one tier per module.
            if (ParentDetailReport.ReadinessTiers.Any(x => x.ModuleId == ChildModuleId))
            {
                var childPanel = DataminingWpfHelper.ReadinessPanelToReadinessTier(ReadinessTier);
                childPanel.ReadyItemIds.AddRange(Report.GetAccumulatedChildIds(DataPoint.Index));
                ParentDetailReport.ReadinessTiers.RemoveAll(x => x.ModuleId == childPanel.ModuleId);
                ParentDetailReport.ReadinessTiers.Add(childPanel);
            }

            // The result is stored before the event is raised.
            ParentDetailReportResult = await Api.Reporting.RunDataminingReportAsync(ParentDetailReport, "PrefixedName");
            OnParentDetailReportComplete?.Invoke(this, ParentDetailReportResult);
        }

        public RelayCommand RunChildDetailReportCommand { get; private set; }
        public void RunChildDetailReport() => Extensions.TaskUtilities.FireAndForgetAsync(RunChildDetailReportTask(), IsBusy, "Running Datamining Report");
        /// <summary>
        /// Mirrors RunParentDetailReportTask, but the data source comes from the child side of the
        /// projection for ChildDetailReportMode.
        /// </summary>
        public async Task RunChildDetailReportTask()
        {
            if (ChildDetailReport == null)
                return;
            ChildDetailReport.DataSource = GetReportDataSource(false, ChildDetailReportMode);
            if (ChildDetailReport.DataSource == null)
                return;

            if (ChildDetailReport.ReadinessTiers.Any(x => x.ModuleId == ChildModuleId))
            {
                var childPanel = DataminingWpfHelper.ReadinessPanelToReadinessTier(ReadinessTier);
                // Unlike the parent run, the child tier also requests the IsReady field.
                childPanel.FieldList.Add("IsReady");
                childPanel.ReadyItemIds.AddRange(Report.GetAccumulatedChildIds(DataPoint.Index));
                ChildDetailReport.ReadinessTiers.RemoveAll(x => x.ModuleId == childPanel.ModuleId);
                ChildDetailReport.ReadinessTiers.Add(childPanel);
            }

            // Each parent module adds its own count column to the child top tier. The list is kept
            // on the report object, so repeated runs drop the repeats below.
            if (ParentModuleId == (int)ModuleType.Applications)
                ChildDetailReport.TopTier.OptionsList.Add("Count_Of_Applications");
            if (ParentModuleId == (int)ModuleType.UserMigrations)
                ChildDetailReport.TopTier.OptionsList.Add("Count_Of_UserMigrations");
            if (ParentModuleId == (int)ModuleType.Devices)
                ChildDetailReport.TopTier.OptionsList.Add("Count_Of_Devices");
            if (ParentModuleId == (int)ModuleType.Mailboxes)
                ChildDetailReport.TopTier.OptionsList.Add("Count_Of_Mailboxes");
            if (ParentModuleId == (int)ModuleType.BespokeModule)
                ChildDetailReport.TopTier.OptionsList.Add("Count_Of_BespokeModule");
            ChildDetailReport.TopTier.OptionsList = ChildDetailReport.TopTier.OptionsList.Distinct().ToList();

            ChildDetailReportResult = await Api.Reporting.RunDataminingReportAsync(ChildDetailReport, "PrefixedName");
            OnChildDetailReportComplete?.Invoke(this, ChildDetailReportResult);
        }

        #endregion

        #region What If Panels

        public RelayCommand AddWhatIfReadyIdCommand { get; private set; }
        /// <summary>
        /// Prompts for ids and adds each new one to ReadyItemIds. For example, "1000, 1002,x\n1002"
        /// splits into 1000, 1002, x and 1002, which adds 1000 and 1002 once each and skips x. A
        /// cancelled prompt changes nothing.
        /// </summary>
        public void AddWhatIfReadyId()
        {
            var ok = Assets.Controls.GetInputWindow.TryGetInput("List of 'Ready' Ids", $"List of 'Ready' Ids. (tab, comma, space, newline delimited list)", true, string.Empty, "1000, 1002, 1003... etc", false, out string idList);
            if (!ok)
                return;
            // Splits on comma, space, tab, carriage return and newline, dropping empty entries, so
            // mixed separators such as ", " or "\r\n" work.
            var ids = idList.Split(new[] { ",", " ", "\t", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var idString in ids)
                if (int.TryParse(idString.TrimSafe(), out int itemId) && !ReadinessTier.ReadyItemIds.Contains(itemId))
                    ReadinessTier.ReadyItemIds.Add(itemId);
        }

        public RelayCommand ClearWhatIfReadyIdCommand { get; private set; }
        /// <summary>
        /// Empties the what-if ready list; the projection does not rerun until a run command is
        /// used.
        /// </summary>
        public void ClearWhatIfReadyId()
        {
            ReadinessTier.ReadyItemIds.Clear();
        }

        public RelayCommand<int> RemoveWhatIfReadyIdCommand { get; private set; }
        public void RemoveWhatIfReadyId(int id)
        {
            ReadinessTier.ReadyItemIds.Remove(id);
        }

        public RelayCommand AddWhatIfOosIdCommand { get; private set; }
        /// <summary>
        /// Same parsing and duplicate skipping as AddWhatIfReadyId, but the ids go into
        /// OutOfScopeItemIds.
        /// </summary>
        public void AddWhatIfOosId()
        {
            var ok = Assets.Controls.GetInputWindow.TryGetInput("List of 'Out Of Scope' Ids", $"List of 'Out Of Scope' Ids. (tab, comma, space, newline delimited list)", true, string.Empty, "1000, 1002, 1003... etc", false, out string idList);
            if (!ok)
                return;
            var ids = idList.Split(new[] { ",", " ", "\t", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var idString in ids)
                if (int.TryParse(idString.TrimSafe(), out int itemId) && !ReadinessTier.OutOfScopeItemIds.Contains(itemId))
                    ReadinessTier.OutOfScopeItemIds.Add(itemId);
        }

        public RelayCommand ClearWhatIfOosIdCommand { get; private set; }
        public void ClearWhatIfOosId()
        {
            ReadinessTier.OutOfScopeItemIds.Clear();
        }

        public RelayCommand<int> RemoveWhatIfOosIdCommand { get; private set; }
        public void RemoveWhatIfOosId(int id)
        {
            ReadinessTier.OutOfScopeItemIds.Remove(id);
        }

        /// <summary>
        /// Reads module ids from selected grid rows. The column is the module enum name plus "_Id",
        /// so ModuleType.Devices gives "Devices_Id". An empty or null selection, or a table without
        /// that column, gives an empty list.
        /// </summary>
        private List<int> SelectedGridIds(List<object> items, int moduleId)
        {
            var selectedIds = new List<int>();
            if (items == null || items.Count == 0)
                return selectedIds;

            string idHeader = $"{(ModuleType)moduleId}_Id";
            // Only the first row's table is checked, which assumes every selected row belongs to
            // the same table.
            var found = ((DataRowView)items[0]).Row.Table.Columns.OfType<DataColumn>().Any(c => c.ColumnName == idHeader);
            if (!found)
                return selectedIds;

            // Rows whose value does not parse as an int, such as a DBNull cell that turns into an
            // empty string, are skipped.
            foreach (var x in items)
                if (int.TryParse(((DataRowView)x)[idHeader].ToString(), out int id))
                    selectedIds.Add(id);
            return selectedIds;
        }

        public RelayCommand<string> ParentDmrCtxCommand { get; private set; }
        /// <summary>
        /// Only the case-insensitive, trimmed action "viewdetails" is handled; it opens details for
        /// the selected parent ids. Other actions, or an empty selection, do nothing.
        /// </summary>
        public void ParentDmrCtxClick(string action)
        {
            var ids = SelectedGridIds(ParentDmrSelectedItems, ParentModuleId);
            if (ids.Count == 0)
                return;
            if (action.TrimSafe().ToLower() == "viewdetails")
                WeakReferenceMessenger.Default.Send(new OpenDetailsWindowsMsg(ParentModuleId, ids));
        }

        public RelayCommand<string> ChildDmrCtxCommand { get; private set; }
        /// <summary>
        /// Handles view details and the four what-if edits for the selected child ids; unknown
        /// actions and empty selections do nothing.
        /// </summary>
        public void ChildDmrCtxClick(string action)
        {
            var ids = SelectedGridIds(ChildDmrSelectedItems, ChildModuleId);
            if (ids.Count == 0)
                return;
            switch (action.TrimSafe().ToLower())
            {
                case "viewdetails":
                    WeakReferenceMessenger.Default.Send(new OpenDetailsWindowsMsg(ChildModuleId, ids));
                    break;
                    // The Contains checks keep the what-if lists free of duplicates, and removals
                    // skip ids that are not present.
                    case "addwhatifready":
                    foreach (var id in ids)
                        if (!ReadinessTier.ReadyItemIds.Contains(id))
                            ReadinessTier.ReadyItemIds.Add(id);
                    break;
                    case "removewhatifready":
                    foreach (var id in ids)
                        if (ReadinessTier.ReadyItemIds.Contains(id))
                            ReadinessTier.ReadyItemIds.Remove(id);
                    break;
                    case "addoutofscope":
                    foreach (var id in ids)
                        if (!ReadinessTier.OutOfScopeItemIds.Contains(id))
                            ReadinessTier.OutOfScopeItemIds.Add(id);
                    break;
                    case "removeoutofscope":
                    foreach (var id in ids)
                        if (ReadinessTier.OutOfScopeItemIds.Contains(id))
                            ReadinessTier.OutOfScopeItemIds.Remove(id);
                    break;
            }
        }
        #endregion

        #region Private Helpers

        /// <summary>
        /// The modes are as follows. Mode 0 covers all ids up to and including the selected week.
        /// Mode 1 covers only the ids added in the selected week. Mode 2 covers every id in the
        /// projection. Modes 0 and 1 need a selected week, mode 2 a projection that has run, and
        /// any other mode returns null.
        /// </summary>
        private ReportDataSource GetReportDataSource(bool isParent, int mode)
        {
            // The isParent flag picks the side. In mode 1, the parent ids come straight from
            // DataPoint.ParentIdsThisStep, while the child ids come from Report.GetChildPointIds.
            // For example, mode 2 with a Report gives a source over AllParentIds or AllChildIds.
            List<int> ids;
            switch (mode)
            {
                case 0:
                    if (DataPoint == null)
                        return null;
                    ids = isParent ? Report.GetAccumulatedParentIds(DataPoint.Index) : Report.GetAccumulatedChildIds(DataPoint.Index);
                    break;
                case 1:
                    if (DataPoint == null)
                        return null;
                    ids = isParent ? DataPoint.ParentIdsThisStep : Report.GetChildPointIds(DataPoint.Index);
                    break;
                case 2:
                    if (Report == null)
                        return null;
                    ids = isParent ? Report.AllParentIds : Report.AllChildIds;
                    break;
                default: return null;
            }
            var report = new ReportDataSource(ids);
            return report;
        }

        /// <summary>
        /// Reloads both report lists for the given modules and places a default report first in
        /// each. Selecting the defaults at the end starts the parent and child detail runs.
        /// </summary>
        private async Task GetGridDetailReportsListTask(int parentModuleId, int childModuleId)
        {
            // Clearing first means the lists stay empty while both API calls, awaited one after
            // the other, are pending.
            ParentDetailReports.Clear();
            ChildDetailReports.Clear();

            var parentReports = await Api.Reporting.ListDataminingReportsAsync(parentModuleId);
            ParentDetailReports.AddRange(parentReports);
            var childReports = await Api.Reporting.ListDataminingReportsAsync(childModuleId);
            ChildDetailReports.AddRange(childReports);

            var defaultParentReport = new DataMiningReport(parentModuleId);
            defaultParentReport.ReportDescription.ReportName = "Default Datamining Report";
            defaultParentReport.TopTier.FieldList.Add("Id");
            defaultParentReport.TopTier.FieldList.Add("Title");
            defaultParentReport.TopTier.FieldList.Add("Process");
            defaultParentReport.TopTier.FieldList.Add("SubProcess");
            // Both defaults carry a readiness tier for the child module, which is what lets the
            // run tasks replace it with the what-if tier.
            defaultParentReport.ReadinessTiers.Add(new ReadinessTier { ModuleId = childModuleId });
            ParentDetailReports.Insert(0, defaultParentReport);
            // This assignment runs the parent detail report immediately, before the child default
            // is built.
            ParentDetailReport = defaultParentReport;

            var defaultChildReport = new DataMiningReport(childModuleId);
            defaultChildReport.ReportDescription.ReportName = "Default Datamining Report";
            defaultChildReport.TopTier.FieldList.Add("Id");
            defaultChildReport.TopTier.FieldList.Add("Title");
            defaultChildReport.TopTier.FieldList.Add("Process");
            defaultChildReport.TopTier.FieldList.Add("SubProcess");
            defaultChildReport.ReadinessTiers.Add(new ReadinessTier { ModuleId = childModuleId });
            ChildDetailReports.Insert(0, defaultChildReport);
            ChildDetailReport = defaultChildReport;

        }


        private bool _showIncludePendingApplicationsOption;
        public bool ShowIncludePendingApplicationsOption
        {
            get => _showIncludePendingApplicationsOption;
            set => SetProperty(ref _showIncludePendingApplicationsOption, value);
        }

        #endregion

        #region Datamining Report 

        private ObservableCollection<DataMiningReport> _parentDetailReports;
        public ObservableCollection<DataMiningReport> ParentDetailReports
        {
            get => _parentDetailReports;
            set => SetProperty(ref _parentDetailReports, value);
        }
        
        private DataMiningReport _parentDetailReport;
        /// <summary>
        /// Setting the selection reruns the parent report whether or not its tab has focus.
        /// </summary>
        public DataMiningReport ParentDetailReport
        {
            get => _parentDetailReport;
            set
            {
                SetProperty(ref _parentDetailReport, value);
                RunParentDetailReport();
            }
        }

        private int _parentDetailReportMode;
        /// <summary>
        /// Valid modes are 0 to 2 as read by GetReportDataSource; any other value makes the run
        /// return without a result.
        /// </summary>
        public int ParentDetailReportMode
        {
            get => _parentDetailReportMode;
            set
            { 
                SetProperty(ref _parentDetailReportMode, value);
                RunParentDetailReport();
            }
        }

        private DataminingReportResult _parentDetailReportResult;
        public DataminingReportResult ParentDetailReportResult
        {
            get => _parentDetailReportResult;
            set => SetProperty(ref _parentDetailReportResult, value);
        }

        private ObservableCollection<DataMiningReport> _childDetailReports;
        public ObservableCollection<DataMiningReport> ChildDetailReports
        {
            get => _childDetailReports;
            set => SetProperty(ref _childDetailReports, value);
        }

        private DataMiningReport _childDetailReport;
        /// <summary>
        /// Setting the selection reruns the child report whether or not its tab has focus.
        /// </summary>
        public DataMiningReport ChildDetailReport
        {
            get => _childDetailReport;
            set
            {
                SetProperty(ref _childDetailReport, value);
                RunChildDetailReport();
            }
        }

        private int _childDetailReportMode;
        public int ChildDetailReportMode
        {
            get => _childDetailReportMode;
            set
            {
                SetProperty(ref _childDetailReportMode, value);
                RunChildDetailReport();
            }
        }

        private DataminingReportResult _childDetailReportResult;
        public DataminingReportResult ChildDetailReportResult
        {
            get => _childDetailReportResult;
            set => SetProperty(ref _childDetailReportResult, value);
        }

        #endregion
    }
}
