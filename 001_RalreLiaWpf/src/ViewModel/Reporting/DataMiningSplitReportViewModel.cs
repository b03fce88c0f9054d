/*
 * Drives a two-level data-mining screen: a list of summary reports for one module and, for the
 * chosen summary, a list of detail reports from the modules whose id columns appear in its tiers.
 * Init must come first, because it creates the DataSourceManager and starts loading the summary
 * list, then selects the requested entry or the first one. Selecting a summary report loads its
 * filter into DataSourceManager and rebuilds the detail list in the background. Running the
 * summary report raises OnSummaryReportComplete. Row selections in the summary grid are debounced
 * and turned into explicit ids on the selected detail report, and that report is then run.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Api;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using RalreLia.Shared.Project.Reporting.Support;
using Telerik.Windows.Controls;


namespace RalreLia.Wpf.ViewModel.Reporting
{
    public class DataMiningSplitReportViewModel : ObservableObject
    {
        #region API and Config Settings

        /// <summary>
        /// Api and ProjectConfig are taken from the MainViewModel in the constructor, so every API
        /// call in this class goes through that instance.
        /// </summary>
        private Api.Api Api { get; set; }
        public ProjectSettings ProjectConfig { get; set; }

        #endregion


        #region Properties
        /// <summary>
        /// Passed to every fire-and-forget call below, so all background loads and report runs here
        /// report through this one instance.
        /// </summary>
        public ObservableIsBusy IsBusy { get; set; }

        /// <summary>
        /// Raised only after SummaryReportResult has been set, so handlers can read the property as
        /// well as the argument.
        /// </summary>
        public event EventHandler<DataminingReportResult> OnSummaryReportComplete;
        /// <summary>
        /// Raised only after DetailReportResult has been set, whether the run came from the command
        /// or from a settled grid selection.
        /// </summary>
        public event EventHandler<DataminingReportResult> OnDetailReportComplete;

        private ModuleType _moduleType;
        public ModuleType ModuleType
        {
            get => _moduleType;
            set { SetProperty(ref _moduleType, value); }
        }

        /// <summary>
        /// Created only by Init. It holds the filter the user edits, and RunSummaryReport copies
        /// that filter into the summary report before each run.
        /// </summary>
        public ReportDataSourceManager DataSourceManager { get; set; }


        private ObservableCollection<DataMiningReport> _summaryReports;
        public ObservableCollection<DataMiningReport> SummaryReports
        {
            get => _summaryReports;
            set => SetProperty(ref _summaryReports, value);
        }
        private DataMiningReport _summaryReport;
        public DataMiningReport SummaryReport
        {
            get => _summaryReport;
            set
            {
                SetProperty(ref _summaryReport, value);
                // When the value is null, as when the summary list is reloaded, no filter is
                // loaded. The detail refresh below is still started, and GetDetailReportsListTask
                // then just empties the list.
                if (SummaryReport != null)
                {
                    DataSourceManager.LoadReportFilter(SummaryReport.DataSource);
                }
                TaskUtilities.FireAndForgetAsync(GetDetailReportsListTask(), IsBusy);  // don't await so that is non blocking but that the user can select the next report faster
            }
        }

        private DataminingReportResult _summaryReportResult;
        public DataminingReportResult SummaryReportResult
        {
            get => _summaryReportResult;
            set => SetProperty(ref _summaryReportResult, value);
        }

        private ObservableCollection<DataMiningReport> _detailReports;
        public ObservableCollection<DataMiningReport> DetailReports
        {
            get => _detailReports;
            set => SetProperty(ref _detailReports, value);
        }
        private DataMiningReport _detailReport;
        public DataMiningReport DetailReport
        {
            get => _detailReport;
            set
            {
                SetProperty(ref _detailReport, value);
            }
        }
        private DataminingReportResult _detailReportResult;
        public DataminingReportResult DetailReportResult
        {
            get => _detailReportResult;
            set => SetProperty(ref _detailReportResult, value);
        }

        private bool _detailReportDropdownIsOpen;
        public bool DetailReportDropdownIsOpen
        {
            get => _detailReportDropdownIsOpen;
            set => SetProperty(ref _detailReportDropdownIsOpen, value);
        }


        /// <summary>
        /// Debounce timer for summary grid selection. It is created on the first selection change
        /// and reused afterwards.
        /// </summary>
        private DispatcherTimer _summaryGridSelectionChangedTimer;
        /// <summary>
        /// The newest selection handed in by the grid. It is read when the timer ticks, not when it
        /// is stored.
        /// </summary>
        private ObservableCollection<object> _selectedItems;

        #endregion

        public DataMiningSplitReportViewModel()
        {
            // Ioc.Default.GetService returns null when MainViewModel is not registered, so it must
            // be registered before this view model is constructed.
            var mvm = Ioc.Default.GetService<MainViewModel>();
            Api = mvm.Api;
            ProjectConfig = mvm.ProjectConfig;
            IsBusy = new ObservableIsBusy();

            //initialization
            SummaryReports = new ObservableCollection<DataMiningReport>();
            // Like SummaryReports above, this list is created once and only cleared and refilled
            // later, so the tasks never meet a null collection.
            DetailReports = new ObservableCollection<DataMiningReport>();

            WireCommands();
        }

        private void WireCommands()
        {
            // Each command is built once. The two Select commands receive the report passed as the
            // command parameter.
            RunSummaryReportCommand = new RelayCommand(RunSummaryReport);
            RunDetailsReportCommand = new RelayCommand(RunDetailsReport);

            SelectSummaryReportCommand = new RelayCommand<DataMiningReport>(SelectSummaryReport);
            SelectDetailsReportCommand = new RelayCommand<DataMiningReport>(SelectDetailsReport);
        }

        /// <summary>
        /// Must run before any report is chosen: the SummaryReport setter reads DataSourceManager,
        /// which is only created here. A given report is selected once the list has loaded.
        /// </summary>
        public void Init(ModuleType module, List<int> ids, DataMiningReport report = null)
        {
            ModuleType = module;
            DataSourceManager = new ReportDataSourceManager(module, ids);
            // Only the report's id is passed on, so the match is made against the freshly loaded
            // list rather than against the instance given here.
            TaskUtilities.FireAndForgetAsync(GetSummaryReportsListTask(report?.ReportDescription.ReportId), IsBusy);  // don't await so that is non blocking but that the user can select the next report faster
        }

        #region Tasks
        private async Task GetSummaryReportsListTask(int? reportId)
        {
            // Clearing the selection runs the setter with null, which queues a detail refresh that
            // only empties DetailReports.
            SummaryReport = null;
            SummaryReports.Clear();
            DetailReports.Clear();
            // The module type's integer value is used as the module id for the API listing. The
            // detail list uses the same call with other module ids.
            var list = await Api.Reporting.ListDataminingReportsAsync((int)ModuleType);
            SummaryReports.AddRange(list);
            if (SummaryReports.Count > 0)
            {
                // Selects the chosen report, else the first one, which in turn starts loading its
                // detail reports through the setter.
                SummaryReport = SummaryReports.FirstOrDefault(x => x.ReportDescription.ReportId == reportId) ?? SummaryReports[0];

            }
        }

        private async Task GetDetailReportsListTask()
        {
            // Cleared at once so an old detail list is not shown while the lookups run. It stays
            // empty when no summary report is selected.
            DetailReports.Clear();
            if (SummaryReport == null)
                return;

            // Collects the core module ids whose id column, as named by GetModuleColumnIdName with
            // false, is a field of the top tier or of any additional tier, compared ignoring case.
            var hsId = new List<int>();
            foreach (var smi in ModuleTypeHelper.CoreSevenModuleIds)
            {
                var idColumn = DataminingHelper.GetModuleColumnIdName(smi, false);
                if (SummaryReport.TopTier.FieldList.Any(x => x.Equals(idColumn, StringComparison.OrdinalIgnoreCase)))
                {
                    hsId.Add(smi);
                    continue;
                }
                foreach (var tier in SummaryReport.AdditionalTiers)
                {
                    if (tier.FieldList.Any(x => x.Equals(idColumn, StringComparison.OrdinalIgnoreCase)))
                    {
                        hsId.Add(smi);
                        break;
                    }
                }
            }

            var found = new List<DataMiningReport>();
            // Report lists are fetched one module at a time, awaiting each, and gathered in found
            // before DetailReports is touched.
            foreach (int ddrId in hsId.Distinct().ToList())
            {
                var list = await Api.Reporting.ListDataminingReportsAsync(ddrId);
                found.AddRange(list);
            }
            // Cleared again because another run of this method may have filled the list during the
            // awaits. The list then holds the results of the run that finishes last.
            DetailReports.Clear();
            DetailReports.AddRange(found);
            // SetProperty notifies only when the value changes, so setting false then true always
            // tells the bound dropdown to open, even if it was already open.
            DetailReportDropdownIsOpen = false;
            DetailReportDropdownIsOpen = true;
        }
        #endregion

        #region Commands

        #region RunSummaryReport Command
        public RelayCommand RunSummaryReportCommand { get; private set; }

        public void RunSummaryReport()
        {
            // Nothing runs until a summary report is selected.
            if (SummaryReport == null)
                return;

            // Update the source in case the user updated something after selecting the report
            SummaryReport.DataSource = DataSourceManager.ToReportDataSource();

            TaskUtilities.FireAndForgetAsync(RunSummaryReportTask(SummaryReport), IsBusy, "Running Datamining Report");
        }

        public async Task RunSummaryReportTask(DataMiningReport dmr)
        {
            // The result is stored before the event is raised, so handlers already see the updated
            // SummaryReportResult.
            SummaryReportResult = await Api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName");
            OnSummaryReportComplete?.Invoke(this, SummaryReportResult);
        }
        #endregion

        #region RunDetailsReport Command
        public RelayCommand RunDetailsReportCommand { get; private set; }

        public void RunDetailsReport()
        {
            if (DetailReport == null)
                return;

            // Unlike the summary run, the detail report keeps its own DataSource.
            // SummaryGridSelectionChangedTimerOnTick is what fills it with the selected ids.
            TaskUtilities.FireAndForgetAsync(RunDetailsReportTask(DetailReport), IsBusy, "Running Datamining Report");
        }

        public async Task RunDetailsReportTask(DataMiningReport dmr)
        {
            DetailReportResult = await Api.Reporting.RunDataminingReportAsync(dmr, "PrefixedName");
            OnDetailReportComplete?.Invoke(this, DetailReportResult);
        }

        #endregion


        #region SelectSummaryReport
        public RelayCommand<DataMiningReport> SelectSummaryReportCommand { get; private set; }

        /// <summary>
        /// Assigning SummaryReport goes through its setter, which loads the report's filter into
        /// DataSourceManager when the report is not null.
        /// </summary>
        public void SelectSummaryReport(DataMiningReport report)
        {
            SummaryReport = report;
            TaskUtilities.FireAndForgetAsync(GetDetailReportsListTask(), IsBusy);  // don't await so that is non blocking but that the user can select the next report faster
        }
        #endregion

        #region SelectDetailsReport
        public RelayCommand<DataMiningReport> SelectDetailsReportCommand { get; private set; }

        /// <summary>
        /// Only records the choice. The detail report runs when a summary grid selection settles or
        /// when RunDetailsReportCommand fires.
        /// </summary>
        public void SelectDetailsReport(DataMiningReport report)
        {
            DetailReport = report;
        }

        #endregion

        /// <summary>
        /// Debounces grid selection: each call keeps the newest selection and restarts a 500 ms
        /// timer, so a burst of changes gives one tick 500 ms after the last change. For example,
        /// changes at 0, 200 and 400 ms give a single tick at about 900 ms.
        /// </summary>
        internal void SummaryGridSelectionChanged(ObservableCollection<object> selectedItems)
        {
            _selectedItems = selectedItems;

            if (_summaryGridSelectionChangedTimer == null)
            {
                // Created lazily, and the Tick handler is attached only here, so it is subscribed
                // exactly once.
                _summaryGridSelectionChangedTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                _summaryGridSelectionChangedTimer.Tick += SummaryGridSelectionChangedTimerOnTick;
            }

            // Stop followed by Start resets the countdown to the full interval.
            _summaryGridSelectionChangedTimer.Stop();
            _summaryGridSelectionChangedTimer.Start();
        }

        private void SummaryGridSelectionChangedTimerOnTick(object sender, EventArgs e)
        {
            // Stopped first so the timer ticks once per burst instead of every 500 ms.
            _summaryGridSelectionChangedTimer.Stop();
            if (_selectedItems == null)
                return;
            if (DetailReport == null)
                return;


            // Name of the id column for the detail report's top-tier module, in its true form,
            // which is then looked up in the summary grid rows.
            var id = DataminingHelper.GetModuleColumnIdName(DetailReport.TopTier.ModuleId, true);
            // Only the first selected item is checked. If its table lacks that column, the summary
            // rows cannot feed the detail report and nothing runs. With an empty selection this
            // check is skipped, and the report still runs with no ids added.
            if (_selectedItems.Count > 0)
            {
                var dataItemGview = _selectedItems[0] as DataRowView;
                if (dataItemGview != null)
                {
                    if (!dataItemGview.DataView.Table.Columns.Contains(id))
                        return;
                }
            }

            // DBNull ids are skipped and duplicates collapse in the set. For example, rows with
            // ids 5, 5, DBNull and 8 give {5, 8}.
            var listIds = new HashSet<int>();
            foreach (DataRowView dataView in _selectedItems)
            {
                if (dataView[id] == DBNull.Value)
                    continue;
                var convId = Convert.ToInt32(dataView[id]);
                if (listIds.Contains(convId))
                    continue;
                listIds.Add(convId);
            }

            // The detail report's base filters are reset before the ids are added. The run then
            // goes through RunDetailsReport, which returns without running if DetailReport has
            // become null.
            DetailReport.DataSource.ResetBaseFilters(false);
            DetailReport.DataSource.ExplicitIds.AddRange(listIds);

            RunDetailsReport();
        }
        #endregion

    }
}
