/*
 * Holds the state of a history report screen for one module: the chosen report type, which panels
 * and options the view shows, the request and its result. Init must run first. It builds the
 * HistoryTargets choices and sets ReportType, which sets all the visibility flags. It also creates
 * the DataSourceManager, an empty request and an empty result. Running the report copies the
 * current data source and report type into the request, sends it to the API in the background and
 * replaces ReportResult.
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
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using RalreLia.Shared.Project.Reporting.Support;
using System;
using RalreLia.Shared;


namespace RalreLia.Wpf.ViewModel.Reporting
{
    public class HistoryReportViewModel : ObservableObject
    {
        #region API and Config Settings

        /// <summary>
        /// Taken from the MainViewModel in the constructor and used only by RunHistoryReportTask.
        /// </summary>
        private Api.Api Api { get; set; }
        public ProjectSettings ProjectConfig { get; set; }

        #endregion


        #region Properties
        public ObservableIsBusy IsBusy { get; set; }

        private ModuleType _moduleType;
        public ModuleType ModuleType
        {
            get => _moduleType;
            set { SetProperty(ref _moduleType, value); }
        }

        /// <summary>
        /// Report types offered to the user, each with its display label. Init fills it, so it is
        /// null before Init runs.
        /// </summary>
        public Dictionary<HistoryReportType, string> HistoryTargets { get; set; }

        public ReportDataSourceManager DataSourceManager { get; set; }

        private HistoryReportType _reportType;
        public HistoryReportType ReportType
        {
            get => _reportType;
            set
            {
                // All flags are recomputed on every set, even when SetProperty finds the value
                // unchanged.
                SetProperty(ref _reportType, value);

                // Every flag is collapsed first and only the ones for the new type are then shown,
                // so switching types never leaves an old panel visible.
                DetailsHistoryVisibility = Visibility.Collapsed;
                CustomFormsHistoryVisibility = Visibility.Collapsed;
                TestSignOffHistoryVisibility = Visibility.Collapsed;
                LinksHistoryVisibility = Visibility.Collapsed;
                SurveyHistoryVisibility = Visibility.Collapsed;

                VerboseOptionVisibility = Visibility.Collapsed;
                GroupPropertyVisibility = Visibility.Collapsed;

                if (_reportType == HistoryReportType.Details)
                {
                    DetailsHistoryVisibility = Visibility.Visible;
                }

                if (_reportType == HistoryReportType.CustomForm)
                {
                    CustomFormsHistoryVisibility = Visibility.Visible;
                }

                if (_reportType == HistoryReportType.TestSignOff)
                {
                    TestSignOffHistoryVisibility = Visibility.Visible;
                }

                if (_reportType == HistoryReportType.Links)
                {
                    LinksHistoryVisibility = Visibility.Visible;
                }

                if (_reportType == HistoryReportType.Survey)
                {
                    SurveyHistoryVisibility = Visibility.Visible;
                }

                // For example, Survey ends with SurveyHistoryVisibility and
                // VerboseOptionVisibility visible, while Links shows only LinksHistoryVisibility.
                // A value matching none of the checks leaves every flag collapsed.
                if (_reportType == HistoryReportType.Details || _reportType == HistoryReportType.Survey || _reportType == HistoryReportType.TestSignOff)
                {
                    VerboseOptionVisibility = Visibility.Visible;
                }

                if (_reportType == HistoryReportType.Details || _reportType == HistoryReportType.CustomForm)
                {
                    GroupPropertyVisibility = Visibility.Visible;
                }
            }
        }

        private Visibility _groupPropertyVisibility;
        public Visibility GroupPropertyVisibility
        {
            get => _groupPropertyVisibility;
            set => SetProperty(ref _groupPropertyVisibility, value);
        }

        private Visibility _verboseOptionVisibility;
        public Visibility VerboseOptionVisibility
        {
            get => _verboseOptionVisibility;
            set => SetProperty(ref _verboseOptionVisibility, value);
        }

        private Visibility _detailsHistoryVisibility;
        public Visibility DetailsHistoryVisibility
        {
            get => _detailsHistoryVisibility;
            set => SetProperty(ref _detailsHistoryVisibility, value);
        }
        private Visibility _customFormsHistoryVisibility;
        public Visibility CustomFormsHistoryVisibility
        {
            get => _customFormsHistoryVisibility;
            set => SetProperty(ref _customFormsHistoryVisibility, value);
        }

        private Visibility _linksHistoryVisibility;
        public Visibility LinksHistoryVisibility
        {
            get => _linksHistoryVisibility;
            set => SetProperty(ref _linksHistoryVisibility, value);
        }

        private Visibility _surveyHistoryVisibility;
        public Visibility SurveyHistoryVisibility
        {
            get => _surveyHistoryVisibility;
            set => SetProperty(ref _surveyHistoryVisibility, value);
        }

        private Visibility _testSignOffHistoryVisibility;
        public Visibility TestSignOffHistoryVisibility
        {
            get => _testSignOffHistoryVisibility;
            set => SetProperty(ref _testSignOffHistoryVisibility, value);
        }       
        

        /// <summary>
        /// Set to an empty result by Init and replaced after each run.
        /// </summary>
        private HistoryReportResult _reportResult;
        public HistoryReportResult ReportResult
        {
            get => _reportResult;
            set => SetProperty(ref _reportResult, value);
        }

        /// <summary>
        /// Built by Init with only the module id. DataSource and ReportType are filled in just
        /// before each run.
        /// </summary>
        private HistoryReportRequest _historyReport;
        public HistoryReportRequest HistoryReport
        {
            get => _historyReport;
            set => SetProperty(ref _historyReport, value);
        }

        #endregion

        public HistoryReportViewModel()
        {
            // GetService returns null when MainViewModel is not registered, so it must be
            // registered before this view model is created.
            var mvm = Ioc.Default.GetService<MainViewModel>();
            Api = mvm.Api;
            ProjectConfig = mvm.ProjectConfig;
            IsBusy = new ObservableIsBusy();

            WireCommands();
        }

        private void WireCommands()
        {
            RunHistoryReportCommand = new RelayCommand(RunHistoryReport);
        }

        /// <summary>
        /// Must be called before RunHistoryReport, since the run uses the DataSourceManager and
        /// HistoryReport created here.
        /// </summary>
        public void Init(ModuleType module, List<int> ids, int? reportType)
        {
            ModuleType = module;
            HistoryTargets = new Dictionary<HistoryReportType, string>
                                {
                                    { HistoryReportType.Details, "Details" },
                                    { HistoryReportType.CustomForm, "Custom Forms" },
                                    { HistoryReportType.Survey, "Surveys" },
                                    { HistoryReportType.TestSignOff, "Test Sign-Offs" }
                                };
            // Links is offered only for modules that IsCoreFiveModule accepts.
            if(ModuleTypeHelper.IsCoreFiveModule(module))
                HistoryTargets.Add(HistoryReportType.Links, "Links");
            // A null reportType falls back to the enum value 1, and any other integer is cast as
            // it is. The ReportType setter then updates the visibility flags.
            ReportType = (HistoryReportType)(reportType.HasValue ? reportType.Value : 1);
            DataSourceManager = new ReportDataSourceManager(ModuleType, ids);
            HistoryReport = new HistoryReportRequest((int)ModuleType);
            ReportResult = new HistoryReportResult();
        }



        #region RunHistoryReport Command
        public RelayCommand RunHistoryReportCommand { get; private set; }

        public void RunHistoryReport()
        {
            // Not awaited. RunHistoryReportTask runs in the background, with IsBusy and the given
            // text passed to FireAndForgetAsync.
            TaskUtilities.FireAndForgetAsync(RunHistoryReportTask(), IsBusy, "Running History Report");
        }

        public async Task RunHistoryReportTask()
        {
            // Read at run time so filter changes made after Init are included.
            HistoryReport.DataSource = DataSourceManager.ToReportDataSource();
            // Copied in because the request was created in Init with only the module id, and the
            // user may have changed ReportType since.
            HistoryReport.ReportType = ReportType;
            // The whole result object is replaced, so bindings to ReportResult see one change per
            // run.
            ReportResult = await Api.Reporting.RunHistoryReportAsync(HistoryReport);
        }
        #endregion
    }
}
