/*
 * Runs data-mining reports for the current instance. The module's report list is fetched and a
 * report is picked, then that report is run with this instance's id added. The result goes to
 * DmrReportResult and to OnDmrReportComplete listeners. Fetching the list ends by running the
 * report, so opening the tab shows a result without a separate command. Each run cancels the one
 * before it through DataminingReportCancellationTokenSource.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Wpf.Extensions;
using Telerik.Windows.Controls;
using CommunityToolkit.Mvvm.Input;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

public partial class DetailsViewModelBase<TDetails>
    where TDetails : CommonDetailsViewProperties, IModuleItemDetails
{
    public event EventHandler<DataminingReportResult>? OnDmrReportComplete;

    private void OnNavToDatamining()
    {
        TaskUtilities.FireAndForgetAsync(GetReportsListTask(), IsBusy["Datamining"], "Getting Reports List",
            false);
    }

    private void WireDataminingCommands()
    {
        RunDataminingReportCommand = new RelayCommand(RunDataminingReport, () => Api.User.CanRead(Module));
    }

    private void CanExecuteChangedDataminingCommands()
    {
    }

    #region Data Mining Properties

    public ObservableCollection<DataMiningReport> DmrReportsList
    {
        get => _dmrReportsList;
        set => SetProperty(ref _dmrReportsList, value);
    }

    public DataMiningReport? SelectedDmrReport
    {
        get => _selectedDmrReport;
        set => SetProperty(ref _selectedDmrReport, value);
    }

    public DataminingReportResult DmrReportResult
    {
        get => _dmrReportResult;
        set => SetProperty(ref _dmrReportResult, value);
    }

    #endregion

    #region GetItem

    public void GetReportsList()
    {
        TaskUtilities.FireAndForgetAsync(GetReportsListTask(), IsBusy["Datamining"], "Getting Reports List");
    }

    /// <summary>
    /// The selected report id is saved before the list is rebuilt and then used to select the same
    /// report again. If that report is gone, or nothing was selected, the first report is chosen,
    /// and an empty list leaves no selection. For example, if report 7 was selected before and is
    /// still in the new list, report 7 stays selected.
    /// </summary>
    public async Task GetReportsListTask()
    {
        _lastSelectedDmrReportId = SelectedDmrReport?.ReportDescription.ReportId;

        DmrReportsList = new ObservableCollection<DataMiningReport>();

        var response = await Api.Reporting.ListDataminingReportsAsync((int)Module);

        foreach (var report in response) DmrReportsList.Add(report);

        SelectedDmrReport = null;

        if (DmrReportsList.Count > 0)
        {
            SelectedDmrReport = DmrReportsList.FirstOrDefault(x =>
                x.ReportDescription.ReportId == _lastSelectedDmrReportId) ?? DmrReportsList[0];
        }

        RunDataminingReport();
    }

    #endregion

    #region RunReport

    public RelayCommand RunDataminingReportCommand { get; set; }

    /// <summary>
    /// Cancelling the old source before making a new one means an older run still waiting on the
    /// API ends with TaskCanceledException, while only the newest run holds the live token.
    /// </summary>
    public void RunDataminingReport()
    {
        DataminingReportCancellationTokenSource.Cancel();
        DataminingReportCancellationTokenSource = new CancellationTokenSource();

        TaskUtilities.FireAndForgetAsync(RunDataminingReportTask(), IsBusy["Datamining"], "Running Report",
            false);
    }

    public async Task RunDataminingReportTask()
    {
        if (SelectedDmrReport == null)
        {
            return;
        }

        var customFormDictionary = ProjectConfig.Core[SelectedDmrReport.TopTier.ModuleId].CustomFormDictionary;

        // Adds custom forms from the modules of the extra tiers to the top tier's dictionary and
        // skips tiers whose module is not in ProjectConfig.Core. Keys already present are kept, so
        // the first entry found for a key wins.
        foreach (var tier in SelectedDmrReport.AdditionalTiers)
        {
            if (!customFormDictionary.ContainsKey(tier.ModuleId) && ProjectConfig.Core.ContainsKey(tier.ModuleId))
            {
                foreach (var item in ProjectConfig.Core[tier.ModuleId].CustomFormDictionary)
                {
                    if (!customFormDictionary.ContainsKey(item.Key))
                    {
                        customFormDictionary.Add(item.Key, item.Value);
                    }
                }
            }
        }

        // The converted report is written back to SelectedDmrReport, so the filter changes below
        // apply to the selected report itself.
        SelectedDmrReport = DataminingHelper.ReplaceCustomFieldNameWithId(SelectedDmrReport, customFormDictionary);

        SelectedDmrReport.DataSource.ResetBaseFilters();
        SelectedDmrReport.DataSource.ExplicitIds.Add(InstanceId);

        try
        {
            DmrReportResult = await Api.Reporting.RunDataminingReportAsync(SelectedDmrReport, "PrefixedName",
                DataminingReportCancellationTokenSource.Token);

            OnDmrReportComplete?.Invoke(this, DmrReportResult);
        }
        catch (TaskCanceledException)
        {
            // A cancelled run still notifies listeners, with an error result saying so, and leaves
            // DmrReportResult at its previous value.
            DataminingReportResult result = new DataminingReportResult();
            result.SetErrorMsg("Report Canceled");
            OnDmrReportComplete?.Invoke(this, result);
        }
    }

    #endregion
}
