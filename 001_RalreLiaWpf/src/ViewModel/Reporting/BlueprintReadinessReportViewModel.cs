/*
 * Drives a WPF screen that reports how ready the ticked blueprints and folders of one module are,
 * measured against a second chosen child module, with optional what-if lists of ready and
 * out-of-scope ids. Init must run first: it sets the parent module, copies the blueprint tree,
 * starts loading the datamining reports for the dropdown, fills the child module list and selects
 * the first entry. Selecting a child module builds the readiness tier and the column headers. A
 * report run collects ticked ids from the tree, sends a request through the Api in the background
 * under IsBusy, and stores the result in ReportResult. Rows picked on the result grid are kept by
 * BlueprintGridSelectionChanged and feed the child detail report, which raises
 * OnDetailReportComplete when done.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Convert;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Diagrams.Core;

namespace RalreLia.Wpf.ViewModel.Reporting
{
    public class BlueprintReadinessReportViewModel : ObservableObject
    {
        #region Events
        /// <summary>
        /// Raised at the end of RunChildDetailReportTask, after the result is stored in
        /// DetailReportResult, with that same result as the event argument.
        /// </summary>
        public event EventHandler<DataminingReportResult>? OnDetailReportComplete;
        #endregion

        #region Private Properties
        /// <summary>
        /// Taken from MainViewModel in the constructor; every report and report-list call goes
        /// through it.
        /// </summary>
        private Api.Api Api { get; set; }
        /// <summary>
        /// Null until the grid first reports a selection; each call to
        /// BlueprintGridSelectionChanged replaces it with a new list, which the detail report then
        /// reads.
        /// </summary>
        private List<BlueprintReadinessReportItem>? SelectedItems { get; set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// Shared with MainViewModel. Its Core map is indexed by module id to read module names and
        /// visibility.
        /// </summary>
        public ProjectSettings ProjectConfig { get; set; }
        /// <summary>
        /// Passed to each background run together with a status message.
        /// </summary>
        public ObservableIsBusy IsBusy { get; set; }
        #endregion

        #region Datamining Report Vars
        private ModuleType _moduleType;
        /// <summary>
        /// The parent module set by Init. It is the index into ProjectConfig.Core for the parent
        /// headers, the module id in report requests and the filter for the detail report list.
        /// </summary>
        public ModuleType ModuleType
        {
            get { return _moduleType; }
            set { SetProperty(ref _moduleType, value); }
        }

        /// <summary>
        /// The default text matches the "Exact" branch in RunBlueprintReport.
        /// </summary>
        private string _lastReportLabel = "Run against Ticked Blueprints / Folders";
        public string LastReportLabel
        {
            get { return _lastReportLabel; }
            set { SetProperty(ref _lastReportLabel, value); }
        }

        /// <summary>
        /// Holds one of "Exact", "Sub1Level" or "SubAllLevels" as set by RunBlueprintReport, so the
        /// report can be run again with the same expansion.
        /// </summary>
        private string _lastReportType = "Exact";
        public string LastReportType
        {
            get { return _lastReportType; }
            set { SetProperty(ref _lastReportType, value); }
        }

        private BlueprintReadinessReportResult _reportResult;
        public BlueprintReadinessReportResult ReportResult
        {
            get { return _reportResult; }
            set { SetProperty(ref _reportResult, value); }
        }

        private List<BlueprintTreeItem> _blueprintTree;
        public List<BlueprintTreeItem> BlueprintTree
        {
            get { return _blueprintTree; }
            set { SetProperty(ref _blueprintTree, value); }
        }

        private bool _calcWhatIfSideBySide;
        public bool CalcWhatIfSideBySide
        {
            get { return _calcWhatIfSideBySide; }
            set
            {
                // The report is run again on every set, even when the value does not change. If
                // nothing is ticked, the user gets the "No Blueprints / Folders Selected" box.
                SetProperty(ref _calcWhatIfSideBySide, value);

                //This SetProperty is a common one for both dropdowns so just fire it, no need to manage multiple events
                RunBlueprintReport(LastReportType);
            }
        }

        #region Row/Column Headers

        private string _moduleColumnGroupHeader = "Module Group";
        public string ModuleColumnGroupHeader
        {
            get { return _moduleColumnGroupHeader; }
            set { SetProperty(ref _moduleColumnGroupHeader, value); }
        }

        private string _subModuleColumnGroupHeader = "Sub Module Group";
        public string SubModuleColumnGroupHeader
        {
            get { return _subModuleColumnGroupHeader; }
            set { SetProperty(ref _subModuleColumnGroupHeader, value); }
        }

        private string _whatIfModuleColumnGroupHeader = "What-If Module Group";
        public string WhatIfModuleColumnGroupHeader
        {
            get { return _whatIfModuleColumnGroupHeader; }
            set { SetProperty(ref _whatIfModuleColumnGroupHeader, value); }
        }

        private string _whatIfSubModuleColumnGroupHeader = "What-If Sub Module Group";
        public string WhatIfSubModuleColumnGroupHeader
        {
            get { return _whatIfSubModuleColumnGroupHeader; }
            set { SetProperty(ref _whatIfSubModuleColumnGroupHeader, value); }
        }

        private string _moduleColumnHeader = "Module Readiness";
        public string ModuleColumnHeader
        {
            get { return _moduleColumnHeader; }
            set { SetProperty(ref _moduleColumnHeader, value); }
        }

        private string _subModuleColumnHeader = "Sub Module Readiness";
        public string SubModuleColumnHeader
        {
            get { return _subModuleColumnHeader; }
            set { SetProperty(ref _subModuleColumnHeader, value); }
        }

        private string _whatIfModuleColumnHeader = "What-If Module Readiness";
        public string WhatIfModuleColumnHeader
        {
            get { return _whatIfModuleColumnHeader; }
            set { SetProperty(ref _whatIfModuleColumnHeader, value); }
        }

        private string _whatIfSubModuleColumnHeader = "What-If Sub Module Readiness";
        public string WhatIfSubModuleColumnHeader
        {
            get { return _whatIfSubModuleColumnHeader; }
            set { SetProperty(ref _whatIfSubModuleColumnHeader, value); }
        }

        //Set the module headers
        void SetColumnHeaders()
        {
            // Builds all eight header strings from the parent plural name and the child plural
            // name. For example, a parent named "Widgets" gives "Widgets %" and "What-If Widgets
            // %".
            string parentName = ProjectConfig.Core[(int)ModuleType].ModuleSettings.PluralName;
            string childName = "SubModule";
            // The child name stays "SubModule" until a readiness tier exists and its module is one
            // of the core five. This guard also covers a call made before the first tier has been
            // set.
            if (ReadinessTier != null && ModuleTypeHelper.IsCoreFiveModule(ReadinessTier.ModuleId))
                childName = ProjectConfig.Core[ReadinessTier.ModuleId].ModuleSettings.PluralName;

            // Only the two plain group headers fall back to "". In the concatenated headers, a
            // null name adds nothing, so they read "What-If " or " %".
            ModuleColumnGroupHeader = parentName ?? "";
            SubModuleColumnGroupHeader = childName ?? "";
            WhatIfModuleColumnGroupHeader = "What-If " + parentName;
            WhatIfSubModuleColumnGroupHeader = "What-If " + childName;
            ModuleColumnHeader = parentName + " %";
            SubModuleColumnHeader = childName + " %";
            WhatIfModuleColumnHeader = "What-If " + parentName + " %";
            WhatIfSubModuleColumnHeader = "What-If " + childName + " %";
        }

        private string _childHeader;
        /// <summary>
        /// The plural name of the chosen child module, or "&lt;Not Set&gt;" when its id is not a
        /// key in ProjectConfig.Core.
        /// </summary>
        public string ChildHeader
        {
            get { return _childHeader; }
            set { SetProperty(ref _childHeader, value); }
        }
        #endregion

        private ReadinessTierPanel _readinessTier;
        /// <summary>
        /// Holds the ReadyItemIds and OutOfScopeItemIds lists that the Readiness Rules commands
        /// edit. It is replaced with whatever GetReadinessTier returns whenever ChildModuleId is
        /// set.
        /// </summary>
        public ReadinessTierPanel ReadinessTier
        {
            get { return _readinessTier; }
            set { SetProperty(ref _readinessTier, value); }
        }

        private bool _showIncludePendingApplicationsOption;
        /// <summary>
        /// True only when the chosen child module is Applications.
        /// </summary>
        public bool ShowIncludePendingApplicationsOption
        {
            get { return _showIncludePendingApplicationsOption; }
            set { SetProperty(ref _showIncludePendingApplicationsOption, value); }
        }

        /// <summary>
        /// Filled by Init with id and plural-name pairs of visible core modules, leaving out the
        /// parent. The constructor creates it as a BaseCollection.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> ChildModuleList { get; set; }
        private int _childModuleId;
        public int ChildModuleId
        {
            get { return _childModuleId; }
            set
            {
                // Order matters here: the id is stored first, then ReadinessTier is rebuilt, and
                // SetColumnHeaders runs last because it reads the new tier's ModuleId.
                SetProperty(ref _childModuleId, value);

                ChildHeader = ProjectConfig.Core.ContainsKey(ChildModuleId) ? ProjectConfig.Core[ChildModuleId].ModuleSettings.PluralName : "<Not Set>";
                ReadinessTier = DataminingWpfHelper.GetReadinessTier(ChildModuleId, ProjectConfig);
                ShowIncludePendingApplicationsOption = ChildModuleId == (int)ModuleType.Applications;
                SetColumnHeaders();
            }
        }

        /// <summary>
        /// Datamining reports for the parent module, loaded in the background by Init. They fill
        /// the detail report dropdown.
        /// </summary>
        private ObservableCollection<DataMiningReport> _detailReports;
        public ObservableCollection<DataMiningReport> DetailReports
        {
            get { return _detailReports; }
            set { SetProperty(ref _detailReports, value); }
        }

        private DataMiningReport _detailReport;
        /// <summary>
        /// The selected report object is changed in place by RunChildDetailReportTask: its
        /// DataSource is overwritten and matching ReadinessTiers entries are replaced.
        /// </summary>
        public DataMiningReport DetailReport
        {
            get { return _detailReport; }
            set { SetProperty(ref _detailReport, value); }
        }

        private DataminingReportResult _detailReportResult;
        public DataminingReportResult DetailReportResult
        {
            get { return _detailReportResult; }
            set { SetProperty(ref _detailReportResult, value); }
        }
        #endregion

        #region Commands
        #region Exact Report
        /// <summary>
        /// The parameter selects the expansion: "exact", "sub1level" or "suballlevels", with case
        /// and surrounding spaces ignored.
        /// </summary>
        public RelayCommand<string> RunBlueprintReportCommand { get; private set; }
        #endregion

        #region Parent/Child Report
        public RelayCommand ClearCheckedBlueprintsCommand { get; private set; }
        public RelayCommand RunChildDetailReportCommand { get; private set; }
        #endregion

        #region What-If Calculator
        public RelayCommand AddWhatIfReadyIdCommand { get; private set; }
        public RelayCommand ClearWhatIfReadyIdCommand { get; private set; }
        /// <summary>
        /// Takes the id to remove from ReadyItemIds; the Oos variant below does the same for
        /// OutOfScopeItemIds.
        /// </summary>
        public RelayCommand<int> RemoveWhatIfReadyIdCommand { get; private set; }
        public RelayCommand AddWhatIfOosIdCommand { get; private set; }
        public RelayCommand ClearWhatIfOosIdCommand { get; private set; }
        public RelayCommand<int> RemoveWhatIfOosIdCommand { get; private set; }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// MainViewModel must already be registered in Ioc.Default, because the resolved instance
        /// is used straight away for ProjectConfig and Api.
        /// </summary>
        public BlueprintReadinessReportViewModel()
        {
            var Main = Ioc.Default.GetService<MainViewModel>()!;
            ProjectConfig = Main.ProjectConfig;
            Api = Main.Api;
            IsBusy = new ObservableIsBusy();

            DetailReports = new ObservableCollection<DataMiningReport>();
            ChildModuleList = new BaseCollection<KeyValuePair<int, string>>();

            WireCommands();
        }

        /// <summary>
        /// Binds each command to the method of the same base name. The parameterised commands pass
        /// the bound value straight through.
        /// </summary>
        private void WireCommands()
        {
            ClearCheckedBlueprintsCommand = new RelayCommand(ClearCheckedBlueprints);
            RunBlueprintReportCommand = new RelayCommand<string>(RunBlueprintReport);
            RunChildDetailReportCommand = new RelayCommand(RunChildDetailReport);
            
            ClearWhatIfReadyIdCommand = new RelayCommand(ClearWhatIfReadyId);
            RemoveWhatIfReadyIdCommand = new RelayCommand<int>(RemoveWhatIfReadyId);
            AddWhatIfReadyIdCommand = new RelayCommand(AddWhatIfReadyId);
            
            ClearWhatIfOosIdCommand = new RelayCommand(ClearWhatIfOosId);
            RemoveWhatIfOosIdCommand = new RelayCommand<int>(RemoveWhatIfOosId);
            AddWhatIfOosIdCommand = new RelayCommand(AddWhatIfOosId);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called once the parent module is known, and before any report runs, since ChildModuleId
        /// and ReadinessTier are first set here.
        /// </summary>
        public void Init(ModuleType module)
        {
            ModuleType = module;
            // Only the list is new. Its BlueprintTreeItem objects are shared with
            // ProjectConfig.BlueprintTree, so ticks and ResetCheckedBlueprints act on those shared
            // items.
            BlueprintTree = new List<BlueprintTreeItem>(ProjectConfig.BlueprintTree);

            // Not awaited, so the dropdown fills while the rest of Init continues.
            _ = GetGridDetailReportsListTask((int)ModuleType).FireAndForgetSafeAsync();

            foreach (int id in ModuleTypeHelper.CoreFiveModuleIds)
            {
                // Skips the parent module itself and any core module that is not visible.
                if (id != (int)ModuleType && ProjectConfig.Core[id].ModuleSettings.IsVisible)
                    ChildModuleList.Add(new KeyValuePair<int, string>(id, ProjectConfig.Core[id].ModuleSettings.PluralName));
            }

            if (ChildModuleList.Any())
            {
                // Setting this runs the ChildModuleId setter chain: header, tier, pending option
                // and column headers.
                ChildModuleId = ChildModuleList[0].Key;
            }
            else
            {
                // With no candidate child module, the message goes out through the weak-reference
                // messenger and ChildModuleId keeps its default of 0.
                WeakReferenceMessenger.Default.Send(new MsMessage("There are no other modules enabled to project readiness against", MsMessageStatus.Error));
                return;
            }
        }

        #region Exact Report
        public void RunBlueprintReport(string cmd)
        {
            // Each call walks the whole tree with a fresh set, so each id is reported once however
            // deep the tree is.
            List<int> ids = GetCheckedBlueprintIds(BlueprintTree, new HashSet<int>()).ToList();
            List<int> folderIds = GetCheckedFolderIds(BlueprintTree, new HashSet<int>()).ToList();

            if (ids.Count == 0 && folderIds.Count == 0)
            {
                MessageBox.Show("No Blueprints / Folders Selected");
                return;
            }

            BlueprintReadinessReportType reportType;

            // Any other value falls to the default: it runs Exact but leaves LastReportType and
            // LastReportLabel as they were.
            switch (cmd.TrimSafe().ToLower())
            {
                case "exact":
                    reportType = BlueprintReadinessReportType.Exact;
                    LastReportType = "Exact";
                    LastReportLabel = "Run against Ticked Blueprints / Folders";
                    break;
                case "sub1level":
                    reportType = BlueprintReadinessReportType.Sub1Level;
                    LastReportType = "Sub1Level";
                    LastReportLabel = "Expand Ticked Folders 1 Level";
                    break;
                case "suballlevels":
                    reportType = BlueprintReadinessReportType.SubAllLevels;
                    LastReportType = "SubAllLevels";
                    LastReportLabel = "Expand Ticked Folders all Levels";
                    break;
                default:
                    reportType = BlueprintReadinessReportType.Exact;
                    break;
            }

            // A tier freshly obtained for the current child module is sent as DefaultReadiness.
            // The ReadinessTier panel, with its what-if edits, is sent separately below; both are
            // converted the same way.
            var previousState = DataminingWpfHelper.ReadinessPanelToReadinessTier(DataminingWpfHelper.GetReadinessTier(ChildModuleId, ProjectConfig));
            var rpt = new BlueprintReadinessReportRequest((int)ModuleType, reportType);
            rpt.BlueprintIds = ids;  /* Add this here just in case the user enters a blueprint without a folder, IE if folderIds.Count is 0 just look in these blueprints */
            rpt.FolderIds = folderIds;
            rpt.ReadinessTier = DataminingWpfHelper.ReadinessPanelToReadinessTier(ReadinessTier);
            rpt.CalcWhatIfSideBySide = CalcWhatIfSideBySide;
            rpt.DefaultReadiness = previousState;
            // Returns at once; the busy state carries the message while the request runs.
            _ = RunBlueprintReportTask(rpt).FireAndForgetAsync(IsBusy, "Running Blueprint Readiness Report");
        }

        public async Task RunBlueprintReportTask(BlueprintReadinessReportRequest rpt)
        {
            // Assigning through the property raises change notification, so the grid shows the new
            // result.
            ReportResult = await Api.Reporting.RunBlueprintReadinessReportAsync(rpt);
        }
        #endregion

        #region Create Child/Parent Report
        public void ClearCheckedBlueprints()
        {
            // Clears the ticks on every item in the tree, folders and blueprints alike.
            ResetCheckedBlueprints(BlueprintTree);
        }

        public void RunChildDetailReport()
        {
            _ = RunChildDetailReportTask().FireAndForgetAsync(IsBusy, "Running Datamining Report");
        }

        /// <summary>
        /// Runs the chosen datamining report limited to the blueprints and folders selected on the
        /// result grid, not the ticks in the tree.
        /// </summary>
        public async Task RunChildDetailReportTask()
        {
            if (DetailReport is null)
            {
                MessageBox.Show("No Detail report selected. Select a Datamining report from the dropdown.", "No Detail Report Selected", MessageBoxButton.OK);
                return;
            }

            List<int> blueprintIds = GetSelectedBlueprintIds();
            List<int> folderIds = GetSelectedFolderIds();

            if (blueprintIds.Count == 0 && folderIds.Count == 0)
            {
                MessageBox.Show("No Blueprint / Folders selected on report grid.", "No Blueprints Selected", MessageBoxButton.OK);
                return;
            }

            // AllIds is false, so only the ids added below make up the data source.
            var ds = new ReportDataSource() { AllIds = false };
            ds.BlueprintIds.AddRange(blueprintIds);
            ds.BlueprintFolderIds.AddRange(folderIds);
            DetailReport.DataSource = ds;
            // Each tier in the report that belongs to the child module is replaced with the
            // converted ReadinessTier panel. The report's own FieldList is copied in first so its
            // field choice survives.
            if (DetailReport.ReadinessTiers is not null && DetailReport.ReadinessTiers.Any())
            {
                var prevState = DataminingWpfHelper.ReadinessPanelToReadinessTier(DataminingWpfHelper.GetReadinessTier(ChildModuleId, ProjectConfig));
                var rt = DataminingWpfHelper.ReadinessPanelToReadinessTier(ReadinessTier);

                for (int i = 0; i < DetailReport.ReadinessTiers.Count; i++)
                {
                    ReadinessTier tier = DetailReport.ReadinessTiers[i];
                    if (tier.ModuleId == ChildModuleId)
                    {
                        rt.FieldList = tier.FieldList;
                        DetailReport.ReadinessTiers[i] = rt;
                    }
                }
            }
            // The result is stored before the event fires, so handlers can read either
            // DetailReportResult or the event argument.
            DetailReportResult = await Api.Reporting.RunDataminingReportAsync(DetailReport, "PrefixedName");
            OnDetailReportComplete?.Invoke(this, DetailReportResult);
        }
        #endregion

        #region Readiness Rules
        /// <summary>
        /// Asks for a delimited id list, parses it and adds each new id once. For example, "1000,
        /// 1002\n1002 x" splits into "1000", "1002", "1002" and "x"; 1000 and 1002 are added, the
        /// repeat is skipped and "x" fails to parse and is ignored. A cancelled dialog changes
        /// nothing.
        /// </summary>
        public void AddWhatIfReadyId()
        {
            if (GetInputWindow.TryGetInput("List of 'Ready' Ids", "List of 'Ready' Ids. (tab, comma, space, newline delimited list)", true, "", "1000, 1002, 1003... etc", false, out var input))
            {
                // Comma and space are separate delimiters, so ", " leaves an empty token between
                // them, which RemoveEmptyEntries drops.
                List<String> idsToAdd = input.Split(new[] { ",", " ", "\t", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                foreach (string id in idsToAdd)
                {
                    if (int.TryParse(id.TrimSafe(), out int val))
                    {
                        if (!ReadinessTier.ReadyItemIds.Contains(val))
                            ReadinessTier.ReadyItemIds.Add(val);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the whole what-if ready list of the current tier.
        /// </summary>
        public void ClearWhatIfReadyId()
        {
            ReadinessTier.ReadyItemIds.Clear();
        }

        /// <summary>
        /// Removes the given id from the current tier's ready list.
        /// </summary>
        public void RemoveWhatIfReadyId(int id)
        {
            ReadinessTier.ReadyItemIds.Remove(id);
        }

        /// <summary>
        /// Same parsing and de-duplication as AddWhatIfReadyId, applied to the out-of-scope list.
        /// </summary>
        public void AddWhatIfOosId()
        {
            if (GetInputWindow.TryGetInput("List of 'Out Of Scope' Ids", "List of 'Out Of Scope' Ids. (tab, comma, space, newline delimited list)", true, "", "1000, 1002, 1003... etc", false, out var input))
            {
                List<String> idsToAdd = input.Split(new[] { ",", " ", "\t", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                foreach (string id in idsToAdd)
                {
                    if (int.TryParse(id.TrimSafe(), out int val))
                    {
                        if (!ReadinessTier.OutOfScopeItemIds.Contains(val))
                            ReadinessTier.OutOfScopeItemIds.Add(val);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the whole out-of-scope list of the current tier.
        /// </summary>
        public void ClearWhatIfOosId()
        {
            ReadinessTier.OutOfScopeItemIds.Clear();
        }

        /// <summary>
        /// Removes the given id from the current tier's out-of-scope list.
        /// </summary>
        public void RemoveWhatIfOosId(int id)
        {
            ReadinessTier.OutOfScopeItemIds.Remove(id);
        }
        #endregion

        #region Blueprint/Folder Method Helpers
        /// <summary>
        /// Returns the ids of the selected rows that are blueprints. No selection, or none yet,
        /// gives an empty list.
        /// </summary>
        protected List<int> GetSelectedBlueprintIds()
        {
            //Add our ids, Blueprint report itself has some validation after this so use the validation they give back
            if (SelectedItems is null || SelectedItems.Count == 0)
                return new();

            var ids = new List<int>();
            foreach (var item in SelectedItems!)
            {
                if (item.IsBlueprint)
                    ids.Add(item.Id);
            }

            return ids;
        }

        /// <summary>
        /// The folder counterpart: ids of selected rows whose IsBlueprint is false.
        /// </summary>
        protected List<int> GetSelectedFolderIds()
        {
            //Add our ids, Blueprint report itself has some validation after this so use the validation they give back
            if (SelectedItems is null || SelectedItems.Count == 0)
                return new();

            var ids = new List<int>();
            foreach (var item in SelectedItems!)
            {
                if (!item.IsBlueprint)
                    ids.Add(item.Id);
            }

            return ids;
        }

        /// <summary>
        /// Each element is cast to BlueprintReadinessReportItem, so any other element type throws
        /// InvalidCastException. A null or empty list leaves an empty selection.
        /// </summary>
        public void BlueprintGridSelectionChanged(IList selectedItems)
        {
            SelectedItems = new();
            if (selectedItems is null || selectedItems.Count == 0)
                return;

            foreach (BlueprintReadinessReportItem item in selectedItems!)
            {
                SelectedItems.Add(item);
            }
        }

        /// <summary>
        /// Only folders are descended into; blueprints are leaves.
        /// </summary>
        public void ResetCheckedBlueprints(List<BlueprintTreeItem> items)
        {
            foreach (var item in items)
            {
                item.IsChecked = false;
                if (!item.IsBlueprint && item.SubItems.Count > 0)
                {
                    ResetCheckedBlueprints(item.SubItems);
                }
            }
        }

        /// <summary>
        /// Depth-first walk that adds only ticked blueprints. A ticked folder does not add its
        /// blueprints: folder F ticked with B1 ticked and B2 not gives blueprint ids {B1}, and the
        /// folder walk gives {F}.
        /// </summary>
        public HashSet<int> GetCheckedBlueprintIds(List<BlueprintTreeItem> items, HashSet<int> ids)
        {
            foreach (var item in items)
            {
                if (item.IsBlueprint && item.IsChecked)
                {
                    ids.Add(item.ItemId);
                }
                if (!item.IsBlueprint && item.SubItems.Count > 0)
                {
                    GetCheckedBlueprintIds(item.SubItems, ids);
                }
            }

            return ids;
        }

        /// <summary>
        /// Collects ticked folders at any depth, walking into every folder whether or not that
        /// folder is ticked.
        /// </summary>
        public HashSet<int> GetCheckedFolderIds(List<BlueprintTreeItem> items, HashSet<int> ids)
        {
            foreach (var item in items)
            {
                if (!item.IsBlueprint && item.IsChecked)
                {
                    ids.Add(item.ItemId);
                }
                if (!item.IsBlueprint && item.SubItems.Count > 0)
                {
                    GetCheckedFolderIds(item.SubItems, ids);
                }
            }

            return ids;
        }
        #endregion

        /// <summary>
        /// Clears first so that a repeated load replaces the list rather than appending to it.
        /// </summary>
        private async Task GetGridDetailReportsListTask(int parentModuleId)
        {
            DetailReports.Clear();
            var detailReports = await Api.Reporting.ListDataminingReportsAsync(parentModuleId);
            DetailReports.AddRange(detailReports);
        }
        #endregion
    }
}
