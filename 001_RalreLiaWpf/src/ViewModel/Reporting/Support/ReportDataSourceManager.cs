/*
 * Holds the editable state behind a report data source selection and converts it to and from a
 * ReportDataSource. Each full constructor sets the module, takes project settings from the
 * MainViewModel service, creates the commands and per-module lists, and then loads state from
 * explicit ids, JSON or an existing ReportDataSource. Most setters raise PropertyChanged and
 * rebuild ActiveDataSourceLabel, whose setter also raises OnDataSourceChanged, so views and
 * listeners hear of each change. Deployment units are fetched asynchronously once that option is
 * enabled, and ToReportDataSource and ToJson turn the current state back into a data source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Wpf.Extensions;
using Newtonsoft.Json;

namespace RalreLia.Wpf.ViewModel.Reporting.Support;

/// <summary>
/// This creates the base work for a Report Data Source.
/// </summary>
public class ReportDataSourceManager : INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Project configuration read from MainViewModel; InitModule and LoadReportFilter use it to
    /// find the module's process menu and to resolve blueprint and folder ids.
    /// </summary>
    private readonly ProjectSettings _projectSettings;

    /// <summary>
    /// The data source most recently loaded or assigned. GetDeployUnitsListTask reads its
    /// DeployUnitIds to restore the deployment unit selection once the real list arrives.
    /// </summary>
    private ReportDataSource            _dataSource;
    /// <summary>
    /// Set only after the deployment unit list has been fetched; until then
    /// UseDeployUnitsDataSource starts a fetch each time it is switched on.
    /// </summary>
    private bool                        _deployUnitsLoaded;

    private ModuleType                  _module;
    private string                      _filterExpression;
    private string                      _portalPageFilterExpression;
    private string                      _mustIncludeLinkTags;
    private string                      _mustExcludeLinkTags;
    private string                      _sortExpression;
    private string                      _activeDataSourceLabel;
    private bool                        _useAppStatusDataSource;
    private ProcessStatusFlags          _processStatusDataSource;
    private bool                        _excludeAppStatusDataSource;
    private bool                        _crossApplyAppStatusDataSource;
    private bool                        _useProcessStatusDataSource;
    private AppStatusFlags              _appStatusDataSource;
    private bool                        _excludeProcessStatusDataSource;
    private bool                        _useAllItemsDataSource;
    private bool                        _useExplicitItemsDataSource;
    private bool                        _useProcessDataSource;
    private bool                        _excludeProcessDataSource;
    private bool                        _useBlueprintsDataSource;
    private bool                        _excludeBlueprintsDataSource;
    private bool                        _useDeployUnitsDataSource;
    private bool                        _excludeDeployUnitsDataSource;
    private bool                        _includeArchivedDataSource;
    private bool                        _includeDeletedDataSource;
    private MenuItemsCollection         _processSourceList;
    private List<BlueprintTreeItem>     _blueprintSourceList;
    private List<DeploymentUnitsList>   _deployUnitsSourceList;
    private List<int>                   _selectedExplicitIdsList;
    private ObservableCollection<MenuItem>              _selectedProcessList;
    private ObservableCollection<BlueprintSimpleItem>   _selectedBlueprintList;
    private ObservableCollection<DeploymentUnitsList>   _selectedDeployUnitsList;

    /// <summary>
    /// All four option toggles start visible; InitModule narrows them by module and the JSON
    /// constructor hides the explicit option.
    /// </summary>
    private bool                        _showExplicitOption     = true;
    private bool                        _showDeployUnitOption   = true;
    private bool                        _showBlueprintOption    = true;
    private bool                        _showAppStatusOption    = true;

    /// <summary>
    /// Leaves settings, commands and collections unset, so the members that read them need one of
    /// the other constructors.
    /// </summary>
    public ReportDataSourceManager()    {}

    /// <summary>
    /// Order matters: InitModule must create the selection collections before
    /// SelectedExplicitIdsList and the Use flags are set, because those setters rebuild the label
    /// from the collections.
    /// </summary>
    public ReportDataSourceManager(ModuleType module, List<int>? explicitIds = null)
    {
        Module          = module;
        _projectSettings= Ioc.Default.GetService<MainViewModel>().ProjectConfig;
        WireCommands();
        InitModule();
        // With no ids, a fresh data source is used and no option is activated, so the label stays
        // "Not Set".
        _dataSource = explicitIds == null ? new() : new (explicitIds);
        if(explicitIds != null)
        {
            SelectedExplicitIdsList = new (explicitIds);
            // A single id is treated as the whole scope: [42] activates All, while [3, 7]
            // activates Explicit and the label reads "2 Specific Items".
            CheckDataSourceActiveOption(explicitIds.Count > 1 ? ActiveOption.Explicit : ActiveOption.All);
        }
        RebuildActiveDataSourceLabel();
    }

    /// <summary>
    /// Builds the manager from JSON produced by ToJson.
    /// </summary>
    public ReportDataSourceManager(ModuleType module, string json)
    {
        Module                  = module;
        // Set before anything else so that, if the JSON is missing or fails to parse, the manager
        // still shows "All Items".
        UseAllItemsDataSource   = true;
        _projectSettings        = Ioc.Default.GetService<MainViewModel>().ProjectConfig;
        WireCommands();
        InitModule();

        _dataSource  = new();
        // Parse errors are swallowed, leaving the empty data source and the All option in place; a
        // successful parse goes through LoadReportFilter, which resets every flag itself.
        try
        {
            var dataSource = JsonConvert.DeserializeObject<ReportDataSource>(json);
            if(dataSource != null)
                LoadReportFilter(dataSource);

        }catch(Exception) { }

        // A manager restored from JSON cannot offer the explicit-items option.
        ShowExplicitOption = false; 
        RebuildActiveDataSourceLabel();
    }
    
    /// <summary>
    /// Loads directly from an existing ReportDataSource. The instance is kept by reference as
    /// _dataSource, not copied.
    /// </summary>
    public ReportDataSourceManager(ModuleType module, ReportDataSource ds)
    {
        Module                  = module;
        _projectSettings        = Ioc.Default.GetService<MainViewModel>().ProjectConfig;
        WireCommands();
        InitModule();
        LoadReportFilter(ds);
        RebuildActiveDataSourceLabel();
    }

    /// <summary>
    /// Looks up the module's settings entry by ModuleType. If none matches, it returns early and
    /// the source lists and selection collections stay null.
    /// </summary>
    private void InitModule()
    {
        var moduleDetails = _projectSettings.Core.Values.FirstOrDefault(x => x.ModuleType == Module);
        if(moduleDetails == null) return;

        ModuleName                  = moduleDetails.ModuleSettings.PluralName;
        // Blueprints and deployment units are offered only for core-six modules, and app status
        // only for Applications.
        ShowBlueprintOption         = Module.IsCoreSixModule();
        ShowDeployUnitOption        = Module.IsCoreSixModule();
        ShowAppStatusOption         = Module == ModuleType.Applications;


        ProcessSourceList           = moduleDetails.ProcessMenu;
        BlueprintSourceList         = _projectSettings.BlueprintTree;
        
        // Placeholder row with Id -1 shown until GetDeployUnitsListTask replaces the list;
        // AddDeployUnitDataSource ignores this id so the row cannot be selected.
        DeployUnitsSourceList = new() {new DeploymentUnitsList {Title = "Loading... please wait", DeployUnit = "Loading... please wait", Id = -1}};

        SelectedExplicitIdsList     = new();
        SelectedProcessList         = new();
        // Each selection collection gets a handler that rebuilds the label on add, remove or
        // clear; Dispose detaches them again.
        SelectedProcessList.CollectionChanged += SelectedProcessList_CollectionChanged;
        SelectedBlueprintList       = new();
        SelectedBlueprintList.CollectionChanged             += SelectedBlueprintList_CollectionChanged;
        SelectedDeployUnitsList     = new();
        SelectedDeployUnitsList.CollectionChanged           += SelectedDeployUnitsList_CollectionChanged;
    }

    public string   ModuleName                  { get; set; }
    public string   AllItemsDataSourceLabel     => "All " + ModuleName;
    public string   ExplicitItemsDataSourceLabel=> "Explicit " + ModuleName;

    public ModuleType Module
    {
        get => _module; set
        {
            _module = value;
            OnPropertyChanged();
        }
    }

    public bool ShowExplicitOption
    {
        get => _showExplicitOption;
        set
        {
            _showExplicitOption = value;
            OnPropertyChanged();
        }
    }

    public bool ShowDeployUnitOption
    {
        get => _showDeployUnitOption;
        set
        {
            _showDeployUnitOption = value;
            OnPropertyChanged();
        }
    }

    public bool ShowBlueprintOption
    {
        get => _showBlueprintOption;
        set
        {
            _showBlueprintOption = value;
            OnPropertyChanged();
        }
    }

    public bool ShowAppStatusOption
    {
        get => _showAppStatusOption;
        set
        {
            _showAppStatusOption = value;
            OnPropertyChanged();
        }
    }

    public string FilterExpression
    {
        get => _filterExpression; 
        set
        {
            _filterExpression = value;
            OnPropertyChanged();
        }
    }

    public string PortalPageFilterExpression
    {
        get => _portalPageFilterExpression; 
        set
        {
            _portalPageFilterExpression = value;
            OnPropertyChanged();
        }
    }

    public string MustIncludeLinkTags
    {
        get => _mustIncludeLinkTags; 
        set
        {
            _mustIncludeLinkTags = value;
            OnPropertyChanged();
        }
    }

    public string MustExcludeLinkTags
    {
        get => _mustExcludeLinkTags; 
        set
        {
            _mustExcludeLinkTags = value;
            OnPropertyChanged();
        }
    }

    public string SortExpression
    {
        get => _sortExpression;
        set
        {
            _sortExpression = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The setter raises OnDataSourceChanged besides PropertyChanged. Almost every setting setter
    /// ends in RebuildActiveDataSourceLabel, so listeners are notified on nearly any change,
    /// including during loading.
    /// </summary>
    public string ActiveDataSourceLabel
    {
        get => _activeDataSourceLabel; 
        set
        {
            _activeDataSourceLabel = value;
            OnPropertyChanged();
            OnDataSourceChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Builds a comma-separated summary from the active flags, each part ending in ", ". Counts use
    /// null-conditional access, so a null collection shows an empty count instead of throwing.
    /// </summary>
    private void RebuildActiveDataSourceLabel()
    {
        var label = "";
        if (UseAllItemsDataSource)   
            label += "All Items, ";
        if (UseExplicitItemsDataSource)
            label += $"{SelectedExplicitIdsList?.Count} Specific Items, ";
        if (UseAppStatusDataSource)     
            label += "App Status" + (ExcludeAppStatusDataSource ? " (Excluded)" : "") + ", ";

        if (UseAppStatusDataSource)     
            label += "App Status" + (CrossApplyAppStatusDataSource ? " (Cross Apply)" : "") + ", ";

        if (UseProcessStatusDataSource) 
            label += "Processes Status" + (ExcludeProcessStatusDataSource ? " (Excluded)" : "") + ", ";

        
        if (UseProcessDataSource)       
            label += $"{SelectedProcessList?.Count} Processes{(ExcludeProcessDataSource ? " (Excluded)" : "")}, ";

        if (UseBlueprintsDataSource)    
            label += $"{SelectedBlueprintList?.Count} Blueprints{(ExcludeBlueprintsDataSource ? " (Excluded)" : "")}, ";

        if (UseDeployUnitsDataSource)   
            label += $"{SelectedDeployUnitsList?.Count} Deployment Units{(ExcludeDeployUnitsDataSource ? " (Excluded)" : "")}, ";
        
        if(IncludeArchivedDataSource)   
            label += "Include Archived, ";

        if (IncludeDeletedDataSource)
            label += "Include Deleted, ";

        // Trim removes the trailing space and Trim(',') the trailing comma: "2 Processes
        // (Excluded), Include Archived, " becomes "2 Processes (Excluded), Include Archived". With
        // no flags set the result is empty and becomes "Not Set".
        label = label.Trim().Trim(',');
        if(string.IsNullOrWhiteSpace(label))
            label = "Not Set";
        ActiveDataSourceLabel = label;
    }

    /// <summary>
    /// Unlike the other Use setters, switching app status on leaves UseAllItemsDataSource
    /// unchanged, so it can sit alongside All.
    /// </summary>
    public bool UseAppStatusDataSource
    {
        get => _useAppStatusDataSource;
        set
        {
            _useAppStatusDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public ProcessStatusFlags ProcessStatusDataSource
    {
        get => _processStatusDataSource; 
        set
        {
            _processStatusDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool ExcludeAppStatusDataSource
    {
        get => _excludeAppStatusDataSource;
        set
        {
            _excludeAppStatusDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool CrossApplyAppStatusDataSource
    {
        get => _crossApplyAppStatusDataSource; 
        set
        {
            _crossApplyAppStatusDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    /// <summary>
    /// Switching process status on turns All off; switching it off does not turn All back on.
    /// </summary>
    public bool UseProcessStatusDataSource
    {
        get => _useProcessStatusDataSource;
        set
        {
            _useProcessStatusDataSource = value;
            if (_useProcessStatusDataSource)
                UseAllItemsDataSource = false;

            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public AppStatusFlags AppStatusDataSource
    {
        get => _appStatusDataSource; 
        set
        {
            _appStatusDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool ExcludeProcessStatusDataSource
    {
        get => _excludeProcessStatusDataSource; set
        {
            _excludeProcessStatusDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool UseAllItemsDataSource
    {
        get => _useAllItemsDataSource;
        set
        {
            _useAllItemsDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    /// <summary>
    /// Enabling any specific source clears All. The same applies to processes, blueprints and
    /// deployment units.
    /// </summary>
    public bool UseExplicitItemsDataSource
    {
        get => _useExplicitItemsDataSource;
        set
        {
            _useExplicitItemsDataSource = value;
            if (_useExplicitItemsDataSource)
                UseAllItemsDataSource = false;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool UseProcessDataSource
    {
        get => _useProcessDataSource;
        set
        {
            _useProcessDataSource = value;
            if (_useProcessDataSource)
                UseAllItemsDataSource = false;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool ExcludeProcessDataSource
    {
        get => _excludeProcessDataSource;
        set
        {
            _excludeProcessDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool UseBlueprintsDataSource
    {
        get => _useBlueprintsDataSource;
        set
        {
            _useBlueprintsDataSource = value;
            if (_useBlueprintsDataSource)
                UseAllItemsDataSource = false;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool ExcludeBlueprintsDataSource
    {
        get => _excludeBlueprintsDataSource;
        set
        {
            _excludeBlueprintsDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    /// <summary>
    /// The fetch starts after the label is rebuilt and is not awaited, so the setter returns while
    /// the placeholder list is still shown.
    /// </summary>
    public bool UseDeployUnitsDataSource
    {
        get => _useDeployUnitsDataSource;
        set
        {
            _useDeployUnitsDataSource = value;
            if (_useDeployUnitsDataSource)
                UseAllItemsDataSource = false;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
            
            // The fetch is started only when the option is on and no list has been loaded yet.
            if(UseDeployUnitsDataSource && !_deployUnitsLoaded)
                GetDeployUnitsListTask().FireAndForgetSafeAsync();
        }
    }

    public bool ExcludeDeployUnitsDataSource
    {
        get => _excludeDeployUnitsDataSource; set
        {
            _excludeDeployUnitsDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool IncludeArchivedDataSource
    {
        get => _includeArchivedDataSource;
        set
        {
            _includeArchivedDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public bool IncludeDeletedDataSource
    {
        get => _includeDeletedDataSource;
        set
        {
            _includeDeletedDataSource = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    /// <summary>
    /// Source lists also rebuild the label, which keeps it in step when Dispose sets them to null.
    /// </summary>
    public MenuItemsCollection ProcessSourceList
    {
        get => _processSourceList;
        set
        {
            _processSourceList = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public List<BlueprintTreeItem> BlueprintSourceList
    {
        get => _blueprintSourceList;
        set
        {
            _blueprintSourceList = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public List<DeploymentUnitsList> DeployUnitsSourceList
    {
        get => _deployUnitsSourceList;
        set
        {
            _deployUnitsSourceList = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    /// <summary>
    /// The label counts these ids as "Specific Items"; ToReportDataSource copies them into
    /// ExplicitIds only when the explicit option is on and All is off.
    /// </summary>
    public List<int> SelectedExplicitIdsList
    {
        get => _selectedExplicitIdsList;
        set
        {
            _selectedExplicitIdsList = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public ObservableCollection<MenuItem> SelectedProcessList
    {
        get => _selectedProcessList;
        set
        {
            _selectedProcessList = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public ObservableCollection<BlueprintSimpleItem> SelectedBlueprintList
    {
        get => _selectedBlueprintList;
        set
        {
            _selectedBlueprintList = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }

    public ObservableCollection<DeploymentUnitsList> SelectedDeployUnitsList
    {
        get => _selectedDeployUnitsList;
        set
        {
            _selectedDeployUnitsList = value;
            OnPropertyChanged();
            RebuildActiveDataSourceLabel();
        }
    }
    
    /// <summary>
    /// Called from each full constructor before InitModule; the commands wrap the add and remove
    /// methods below.
    /// </summary>
    private void WireCommands()
    {
        AddProcessDataSourceCommand         = new(AddProcessDataSource);
        RemoveProcessDataSourceCommand      = new(RemoveProcessDataSource);

        AddBlueprintDataSourceCommand       = new(AddBlueprintDataSource);
        RemoveBlueprintDataSourceCommand    = new(RemoveBlueprintDataSource);

        AddDeployUnitDataSourceCommand      = new(AddDeployUnitDataSource);
        RemoveDeployUnitDataSourceCommand   = new(RemoveDeployUnitDataSource);
    }

    public RelayCommand<MenuItem>?  AddProcessDataSourceCommand { get; private set; }
    /// <summary>
    /// A process is identified by the pair HasParent and MenuFilterId, because top-level and
    /// sub-process ids are kept in separate lists. The same id can therefore be selected once as a
    /// top item and once as a sub-item.
    /// </summary>
    public void AddProcessDataSource(MenuItem menuItem)
    {
        var alreadyExists = SelectedProcessList.Any(x => x.HasParent == menuItem.HasParent && x.MenuFilterId == menuItem.MenuFilterId);
        if (alreadyExists) return;

        SelectedProcessList.Add(menuItem);
    }
    
    public RelayCommand<MenuItem>?  RemoveProcessDataSourceCommand { get; private set; }
    /// <summary>
    /// Matches on the same HasParent and MenuFilterId key as AddProcessDataSource, so a different
    /// instance with equal key values is still removed.
    /// </summary>
    public void RemoveProcessDataSource(MenuItem menuItem)
    {
        var item = SelectedProcessList.FirstOrDefault(x => x.HasParent == menuItem.HasParent && x.MenuFilterId == menuItem.MenuFilterId);
        if (item != null)
            SelectedProcessList.Remove(item);
    }

    public RelayCommand<BlueprintTreeItem>? AddBlueprintDataSourceCommand { get; private set; }
    /// <summary>
    /// The tree item is reduced to a BlueprintSimpleItem. A folder and a blueprint sharing an
    /// ItemId count as different entries because IsBlueprint is part of the key.
    /// </summary>
    public void AddBlueprintDataSource(BlueprintTreeItem item)
    {
        var bp = item.GetBlueprintSimpleItem();
        var alreadyExists = SelectedBlueprintList.Any(x => x.IsBlueprint == bp.IsBlueprint && x.ItemId == bp.ItemId);
        if (alreadyExists) return;

        SelectedBlueprintList.Add(bp);
    }

    public RelayCommand<BlueprintSimpleItem>? RemoveBlueprintDataSourceCommand { get; private set; }
    /// <summary>
    /// Unlike the other remove methods, this does not match on a key; it relies on
    /// ObservableCollection.Remove and so on the item type's equality.
    /// </summary>
    public void RemoveBlueprintDataSource(BlueprintSimpleItem item)
    {
        SelectedBlueprintList.Remove(item);
    }

    public RelayCommand<DeploymentUnitsList>? AddDeployUnitDataSourceCommand { get; private set; }
    public void AddDeployUnitDataSource(DeploymentUnitsList duItem)
    {
        // Id -1 is the loading placeholder set in InitModule.
        if(duItem.Id == -1) return;

        var alreadyExists = SelectedDeployUnitsList.Any(x => x.Id == duItem.Id);
        if (alreadyExists) return;

        SelectedDeployUnitsList.Add(duItem);
    }

    public RelayCommand<object>? RemoveDeployUnitDataSourceCommand { get; private set; }
    /// <summary>
    /// The command parameter is an object; only a boxed int id is acted on and any other value is
    /// ignored.
    /// </summary>
    public void RemoveDeployUnitDataSource(object obj)
    {
        int duId;
        if(obj is int id)
            duId = id;
        else
            return;

        var item = SelectedDeployUnitsList.FirstOrDefault(x => x.Id == duId);
        if (item != null)
            SelectedDeployUnitsList.Remove(item);
    }

    /// <summary>
    /// Fetches all deployment units through the API, keeps those whose TargetModuleId equals the
    /// module's numeric value, and sorts them by DeployUnit name.
    /// </summary>
    private async Task GetDeployUnitsListTask()
    {
        var dus = await Ioc.Default.GetService<MainViewModel>().Api.DeploymentUnits.Filters.AllAsync(null);
        DeployUnitsSourceList = dus.Where(du => du.TargetModuleId == (int)Module).OrderBy(x=>x.DeployUnit).ToList();
        _deployUnitsLoaded = true;
        // The selection is rebuilt from _dataSource.DeployUnitIds, not from what was selected
        // before, so picks made while loading are replaced. Ids that are not in the filtered list
        // are dropped.
        SelectedDeployUnitsList.Clear();
        foreach (var duId in _dataSource.DeployUnitIds)
        {
            var du = DeployUnitsSourceList.FirstOrDefault(x => x.Id == duId);
            if (du != null)
                SelectedDeployUnitsList.Add(du);
        }
    }

    /// <summary>
    /// Replaces the stored data source. A null list leaves every option as it was, and a non-null
    /// list always activates Explicit, even with a single id, unlike the constructor.
    /// </summary>
    public void SetExplicitIds(List<int> explicitIds)
    {
        _dataSource = explicitIds == null ? new() : new(explicitIds);
        if (explicitIds == null) return;

        SelectedExplicitIdsList = new(explicitIds);
        CheckDataSourceActiveOption(ActiveOption.Explicit);
    }

    /// <summary>
    /// Keeps the given data source by reference for the later deployment unit reload, then copies
    /// its values into the properties.
    /// </summary>
    public void LoadReportFilter(ReportDataSource dataSource)
    {
        _dataSource = dataSource;
        LoadReportFilter();
    }

    /// <summary>
    /// Resets every flag, flag set and selection first, so nothing from a previous load remains,
    /// and then switches on only the categories the data source actually fills.
    /// </summary>
    private void LoadReportFilter()
    {
        FilterExpression                = _dataSource.FilterExpression;
        PortalPageFilterExpression      = _dataSource.PortalPageFilterExpression;
        SortExpression                  = _dataSource.SortExpression;
        MustIncludeLinkTags             = _dataSource.MustIncludeLinkTags;
        MustExcludeLinkTags             = _dataSource.MustExcludeLinkTags;

        UseAllItemsDataSource           = false;
        UseExplicitItemsDataSource      = false;
        UseProcessDataSource            = false;
        UseBlueprintsDataSource         = false;
        UseDeployUnitsDataSource        = false;
        UseAppStatusDataSource          = false;
        UseProcessStatusDataSource      = false;
        ExcludeProcessDataSource        = false;
        ExcludeBlueprintsDataSource     = false;
        ExcludeDeployUnitsDataSource    = false;
        ExcludeAppStatusDataSource      = false;
        CrossApplyAppStatusDataSource   = false;
        ExcludeProcessStatusDataSource  = false;
        IncludeArchivedDataSource       = _dataSource.IncludeArchived;
        IncludeDeletedDataSource        = _dataSource.IncludeDeleted;

        AppStatusDataSource              = 0;
        ProcessStatusDataSource         = 0;

        // These Clear calls need the collections created by InitModule.
        SelectedProcessList.Clear();
        SelectedBlueprintList.Clear();
        SelectedDeployUnitsList.Clear();
        
        // The explicit option is restored from the ids this manager already holds, not from the
        // data source, and only when there are more than one. Both later constructors start from
        // an empty list, so for them this stays off.
        if(SelectedExplicitIdsList.Count>1)
        {
            UseExplicitItemsDataSource  = true;
            UseAllItemsDataSource       = false;
        }
        // A non-zero flag value is what marks a status filter as in use; ToReportDataSource writes
        // flags only when the matching Use option is on.
        if (_dataSource.AppStatusFlags != 0)
        {
            UseAppStatusDataSource          = true;
            ExcludeAppStatusDataSource      = _dataSource.ExcludeAppStatus;
            CrossApplyAppStatusDataSource   = _dataSource.CrossApplyAppStatus;
            AppStatusDataSource             = _dataSource.AppStatusFlags;
        }

        if (_dataSource.ProcessStatusFlags != 0)
        {
            UseProcessStatusDataSource      = true;
            ExcludeProcessStatusDataSource  = _dataSource.ExcludeProcessStatus;
            ProcessStatusDataSource         = _dataSource.ProcessStatusFlags;
        }

        if (_dataSource.ProcessIds.Any() || _dataSource.SubProcessIds.Any())
        {
            UseProcessDataSource            = true;
            ExcludeProcessDataSource        = _dataSource.ExcludeProcesses;
            // Walks the top-level menu items and their direct children. Top items are matched
            // against ProcessIds and children against SubProcessIds, so ids not found on those two
            // levels are not selected.
            foreach (var top in ProcessSourceList)
            {
                if (_dataSource.ProcessIds.Contains(top.MenuFilterId))
                {
                    SelectedProcessList.Add(top);
                }
                foreach (var sub in top.Items)
                {
                    if (_dataSource.SubProcessIds.Contains(sub.MenuFilterId))
                    {
                        SelectedProcessList.Add(sub);
                    }
                }
            }
        }

               
        if (_dataSource.BlueprintFolderIds.Any() || _dataSource.BlueprintIds.Any())
        {
            UseBlueprintsDataSource         = true;
            ExcludeBlueprintsDataSource     = _dataSource.ExcludeBlueprints;
            // Folder ids are resolved before blueprint ids; ids that the project settings cannot
            // resolve are skipped.
            foreach(var bpFolderId in _dataSource.BlueprintFolderIds)
            {
                if(_projectSettings.TryFindBlueprintFolder(bpFolderId, out var folderItem))
                    SelectedBlueprintList.Add(folderItem.GetBlueprintSimpleItem());
            }

            foreach (var bpId in _dataSource.BlueprintIds)
            {
                if(_projectSettings.TryFindBlueprint(bpId, out var bpItem))
                    SelectedBlueprintList.Add(bpItem.GetBlueprintSimpleItem());
            }
        }

        if (_dataSource.DeployUnitIds.Any())
        {
            // Setting this flag starts the asynchronous fetch if the list is not loaded yet. The
            // loop below then usually sees only the placeholder and finds nothing, and the
            // selection is filled when GetDeployUnitsListTask finishes.
            UseDeployUnitsDataSource        = true;
            ExcludeDeployUnitsDataSource    = _dataSource.ExcludeDeployUnits;
            SelectedDeployUnitsList.Clear();
            foreach(var duId in _dataSource.DeployUnitIds)
            {
                var du = DeployUnitsSourceList.FirstOrDefault(x => x.Id == duId);
                if (du != null)
                    SelectedDeployUnitsList.Add(du);
            }
        }

        // Applied last because each Use setter above that switches on a specific source also
        // clears All; setting it earlier would be undone.
        if(_dataSource.AllIds)
            UseAllItemsDataSource           = true;
        
    }

    /// <summary>
    /// Creates a new ReportDataSource with AllIds false and fills each category only when its Use
    /// option is on, so selections kept for a disabled category are not saved.
    /// </summary>
    public ReportDataSource ToReportDataSource()
    {
        var ds = new ReportDataSource()
        {
            FilterExpression                = FilterExpression,
            PortalPageFilterExpression      = PortalPageFilterExpression,
            SortExpression                  = SortExpression,
            MustIncludeLinkTags             = MustIncludeLinkTags,
            MustExcludeLinkTags             = MustExcludeLinkTags,
            IncludeArchived                 = IncludeArchivedDataSource,
            IncludeDeleted                  = IncludeDeletedDataSource,
            AllIds = false
        };
        if (UseProcessDataSource)
        {
            ds.ExcludeProcesses                 = ExcludeProcessDataSource;
            ds.ProcessIds.Clear();
            ds.SubProcessIds.Clear();
            foreach (var item in SelectedProcessList)
            {
                // Items with a parent are stored as sub-processes and the rest as processes: a top
                // item 5 and a child 9 give ProcessIds [5] and SubProcessIds [9].
                if (item.HasParent)
                    ds.SubProcessIds.Add(item.MenuFilterId);
                else
                    ds.ProcessIds.Add(item.MenuFilterId);
            }
        }

        if (UseBlueprintsDataSource)
        {
            ds.ExcludeBlueprints                = ExcludeBlueprintsDataSource;
            ds.BlueprintIds.Clear();
            ds.BlueprintFolderIds.Clear();
            foreach (var item in SelectedBlueprintList)
            {
                if (item.IsBlueprint)
                    ds.BlueprintIds.Add(item.ItemId);
                else
                    ds.BlueprintFolderIds.Add(item.ItemId);
            }
        }

        if (UseDeployUnitsDataSource)
        {
            ds.ExcludeDeployUnits               = ExcludeDeployUnitsDataSource;
            ds.DeployUnitIds.Clear();
            foreach (var item in SelectedDeployUnitsList)
            {
                ds.DeployUnitIds.Add(item.Id);
            }
        }

        if (UseAppStatusDataSource)
        {
            ds.AppStatusFlags               = AppStatusDataSource;
            ds.ExcludeAppStatus             = ExcludeAppStatusDataSource;
            ds.CrossApplyAppStatus          = CrossApplyAppStatusDataSource;
        }

        if (UseProcessStatusDataSource)
        {
            ds.ProcessStatusFlags           = ProcessStatusDataSource;
            ds.ExcludeProcessStatus         = ExcludeProcessStatusDataSource;

        }

        // With All on, the method returns before explicit ids are added, but any process,
        // blueprint, deployment unit and status filters written above remain in the result.
        if (UseAllItemsDataSource)
        {
            ds.AllIds = true;
            return ds;
        }
        if (UseExplicitItemsDataSource)
        {
            ds.ExplicitIds.AddRange(SelectedExplicitIdsList);
        }
        return ds;
    }

    /// <summary>
    /// To Json
    /// </summary>
    public string ToJson()
    {
        // Any exception during conversion or serialization yields an empty string instead of
        // propagating. The indented output is what the JSON constructor reads back.
        try
        {
            var ds = ToReportDataSource();
            return JsonConvert.SerializeObject(ds, Formatting.Indented);
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Identifies the five mutually exclusive item sources; All is zero.
    /// </summary>
    public enum ActiveOption
    {
        All=0,
        Explicit,
        Process,
        Blueprints,
        DeployUnits
        
    }
    #region Helpers
    /// <summary>
    /// Makes the given option the only active data source option
    /// </summary>
    private void CheckDataSourceActiveOption(ActiveOption option)
    {
        // Only these five flags are cleared; the app status and process status options are left as
        // they are. Each assignment rebuilds the label and raises OnDataSourceChanged.
        UseAllItemsDataSource = false;
        UseExplicitItemsDataSource = false;
        UseProcessDataSource = false;
        UseBlueprintsDataSource = false;
        UseDeployUnitsDataSource = false;

        switch (option)
        {
            case ActiveOption.All:
                UseAllItemsDataSource = true;
                break;
            case ActiveOption.Explicit:
                UseExplicitItemsDataSource = true;
                break;
            case ActiveOption.Process:
                UseProcessDataSource = true;
                break;
            case ActiveOption.Blueprints:
                UseBlueprintsDataSource = true;
                break;
            case ActiveOption.DeployUnits:
                UseDeployUnitsDataSource = true;
                break;
            default:
                // Raised only for values outside the five defined members.
                throw new ArgumentOutOfRangeException(nameof(option), option, null);
        }
    }
    #endregion

    private void SelectedDeployUnitsList_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
        RebuildActiveDataSourceLabel();

    private void SelectedBlueprintList_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
        RebuildActiveDataSourceLabel();

    private void SelectedProcessList_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
        RebuildActiveDataSourceLabel();


    /// <summary>
    /// Handlers are detached before the collections are nulled. Each null assignment still runs the
    /// setter, so the label is rebuilt with empty counts and listeners are notified again.
    /// </summary>
    public void Dispose()
    {
        SelectedProcessList.CollectionChanged       -= SelectedProcessList_CollectionChanged;
        SelectedBlueprintList.CollectionChanged     -= SelectedBlueprintList_CollectionChanged;
        SelectedDeployUnitsList.CollectionChanged   -= SelectedDeployUnitsList_CollectionChanged;

        SelectedExplicitIdsList      = null;

        SelectedProcessList         = null;
        SelectedBlueprintList       = null;
        SelectedDeployUnitsList     = null;

        ProcessSourceList           = null;
        DeployUnitsSourceList       = null;
        BlueprintSourceList         = null;
    }
    
    /// <summary>
    /// Raised through the ActiveDataSourceLabel setter, which nearly every setting change reaches
    /// via RebuildActiveDataSourceLabel.
    /// </summary>
    public event EventHandler? OnDataSourceChanged;
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

}
