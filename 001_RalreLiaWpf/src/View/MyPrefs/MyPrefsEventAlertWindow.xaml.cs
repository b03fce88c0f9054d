/*
 * A dialog that creates or edits an event alert. It lists visible modules, lets the user pick
 * process and subprocess items from the chosen module's process menu and blueprints from a
 * blueprint menu, and on confirm writes those picks into the alert's filter JSON. Callers
 * construct it, call one of the Init overloads (empty for a new alert, or with an existing alert
 * to edit), then show it. Editing rebuilds the selection lists by matching stored IDs against the
 * module's process menu and the project's blueprint registry. DialogResult becomes true only after
 * validation passes and the JSON has been written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Diagrams.Core;
using MenuItem = RalreLia.Shared.Settings.Menus.MenuItem;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace RalreLia.Wpf.View.MyPrefs;

/// <summary>
/// Interaction logic for MyPrefsEventAlertWindow.xaml
/// </summary>
public partial class MyPrefsEventAlertWindow : INotifyPropertyChanged
{
    private ReportDataSource _filterDataSource;

    /// <summary>
    /// Init and the confirm handler replace this object rather than mutating it, so bindings learn
    /// of each new instance through the setter's notification.
    /// </summary>
    public ReportDataSource FilterDataSource
    {
        get => _filterDataSource;

        set
        {
            _filterDataSource = value;
            OnPropertyChanged();
        }
    }

    private IEnumerable<EnumMemberViewModel> _alertScopes;

    private MenuItemsCollection _processList;

    private ObservableCollection<MenuItem> _selectedProcessList;

    private ObservableCollection<BlueprintSimpleItem> _selectedBlueprintList;

    /// <summary>
    /// Resolved once per window from the MainViewModel registered in Ioc.Default. Every module,
    /// process menu and blueprint lookup in this class goes through it.
    /// </summary>
    private readonly ProjectSettings _projectSettings = ((MainViewModel)Ioc.Default.GetService<MainViewModel>()).ProjectConfig;

    public MyPrefsEventAlertWindow()
    {
        InitializeComponent();
        LoadModules();
        SelectedProcessList = new BaseCollection<MenuItem>();
        SelectedBlueprintList = [];

        // Swaps in a visual tree built by UIHelper for the blueprint menu's hierarchical template.
        // Nothing happens if the resource is missing or is not a HierarchicalDataTemplate.
        if (TryFindResource("AddBlueprintMenuTemplate") is HierarchicalDataTemplate hierarchicalDataTemplate)
        {
            hierarchicalDataTemplate.VisualTree = UIHelper.GetBlueprintMenuTemplate();
        }

        RemoveProcessDataSourceCommand = new(RemoveProcessDataSource);
        RemoveBlueprintDataSourceCommand = new(RemoveBlueprintDataSource);
    }

    /// <summary>
    /// Prepares the dialog for a new alert: clears both selection lists and gives a fresh
    /// PrefsEvent whose ModuleId defaults to the first visible module. ProcessList is not reset
    /// here.
    /// </summary>
    public void Init()
    {
        DialogResult = false;
        SelectedProcessList.Clear();
        SelectedBlueprintList.Clear();
        PrefsEvent = new();
        if (Modules.Any())
        {
            PrefsEvent.ModuleId = Modules[0].Id;
        }

        FilterDataSource = new();
    }

    /// <summary>
    /// Prepares the dialog to edit the given alert. PrefsEvent becomes that alert itself, so edits
    /// made in the dialog land on the caller's object.
    /// </summary>
    public void Init(MyPrefsEvent alert)
    {
        DialogResult = false;
        SelectedProcessList.Clear();
        SelectedBlueprintList.Clear();
        // The sub-trigger ID is read before PrefsEvent is assigned and written back afterwards.
        // Whatever the assignment does, the alert keeps its original sub-trigger value.
        var subEventProcessId = alert.SubEventTriggerId;
        PrefsEvent = alert;
        PrefsEvent.EventTriggerId = alert.EventTriggerId;
        PrefsEvent.SubEventTriggerId = subEventProcessId;
        // ModuleType is cast to int to compare with the stored ModuleId. If no module matches, the
        // process list is empty.
        var moduleSettings = _projectSettings.Core.Values.FirstOrDefault(x => (int)x.ModuleType == PrefsEvent.ModuleId);
        ProcessList = moduleSettings?.ProcessMenu ?? [];
        FilterDataSource = new(alert.FilterDataSourceJson);
        // Top-level items are matched against ProcessIds and their direct children against
        // SubProcessIds; deeper levels are not examined. For example, ProcessIds {5} and
        // SubProcessIds {12} select item 5 and its child 12.
        foreach (var menuItem in ProcessList)
        {
            if (FilterDataSource.ProcessIds.Contains(menuItem.MenuFilterId))
            {
                SelectedProcessList.Add(menuItem);
            }

            foreach (MenuItem childMenuItem in menuItem.Items)
            {
                if (FilterDataSource.SubProcessIds.Contains(childMenuItem.MenuFilterId))
                {
                    SelectedProcessList.Add(childMenuItem);
                }
            }
        }

        // Blueprint IDs missing from the registry are skipped silently, so saving again drops them
        // from the JSON.
        foreach (var blueprintId in FilterDataSource.BlueprintIds)
        {
            if (_projectSettings.TryFindBlueprint(blueprintId, out BlueprintTreeItem? blueprint))
            {
                SelectedBlueprintList.Add(blueprint.GetBlueprintSimpleItem());
            }
        }
    }

    #region DataSources

    /// <summary>
    /// Rebuilds Modules from module settings whose IsVisible is set, using each ModuleId and
    /// SingularName. It then points PrefsEvent at the first module.
    /// </summary>
    public void LoadModules()
    {
        Modules.Clear();

        foreach (var module in _projectSettings.Core.Values.Where(x => x.ModuleSettings.IsVisible).ToList())
        {
            Modules.Add(new(module.ModuleSettings.ModuleId, module.ModuleSettings.SingularName));
        }

        if (Modules.Any())
        {
            PrefsEvent.ModuleId = Modules[0].Id;
        }
    }

    public MyPrefsEvent PrefsEvent
    {
        get => (MyPrefsEvent)GetValue(PrefsEventProperty);
        set => SetValue(PrefsEventProperty, value);
    }
    public static readonly DependencyProperty PrefsEventProperty = DependencyProperty.Register("PrefsEvent", typeof(MyPrefsEvent), typeof(MyPrefsEventAlertWindow), new PropertyMetadata(new MyPrefsEvent()));
    public ObservableCollection<DropdownItem> Modules
    {
        get => (ObservableCollection<DropdownItem>)GetValue(ModulesProperty);
        set => SetValue(ModulesProperty, value);
    }
    public static readonly DependencyProperty ModulesProperty = DependencyProperty.Register("Modules", typeof(ObservableCollection<DropdownItem>), typeof(MyPrefsEventAlertWindow), new PropertyMetadata(new ObservableCollection<DropdownItem>()));

    /// <summary>
    /// Built lazily once from the MyPrefsAlertScope enum values and reused afterwards.
    /// </summary>
    public IEnumerable<EnumMemberViewModel> AlertScopes => _alertScopes ??= EnumDataSource.FromType<MyPrefsAlertScope>();

    public MenuItemsCollection ProcessList
    {
        get => _processList;

        set
        {
            _processList = value;
            OnPropertyChanged();
            // Also assigns the menu's ItemsSource directly, so the add-process menu follows the
            // new list.
            AddProcessMenu.ItemsSource = ProcessList;
        }
    }

    public ObservableCollection<MenuItem> SelectedProcessList
    {
        get => _selectedProcessList;
        set
        {
            _selectedProcessList = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<BlueprintSimpleItem> SelectedBlueprintList
    {
        get => _selectedBlueprintList;
        set
        {
            _selectedBlueprintList = value;
            OnPropertyChanged();
        }
    }

    #endregion

    #region UI
    /// <summary>
    /// Switching modules swaps in that module's process menu and clears the selected processes,
    /// because their IDs belong to the previous module. Unlike Init, a module with no settings
    /// leaves ProcessList null here.
    /// </summary>
    private void OnModule_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count == 0 || e.AddedItems[0] is not DropdownItem di)
        {
            return;
        }

        var moduleSettings = _projectSettings.Core.Values.FirstOrDefault(x => (int)x.ModuleType == di.Id);
        ProcessList = moduleSettings?.ProcessMenu;
        SelectedProcessList ??= [];
        SelectedProcessList.Clear();
    }

    #region Process

    /// <summary>
    /// Only menu clicks whose CommandParameter is a MenuItem count. Duplicates are keyed on
    /// HasParent plus MenuFilterId, so process 7 (no parent) and subprocess 7 (with parent) can
    /// both be selected.
    /// </summary>
    private void AddProcess_Click(object sender, RadRoutedEventArgs e)
    {
        if (e.OriginalSource is not RadMenuItem { CommandParameter: MenuItem menuItem })
        {
            return;
        }

        if (SelectedProcessList.Any(x => x.HasParent == menuItem.HasParent && x.MenuFilterId == menuItem.MenuFilterId))
        {
            return;
        }

        SelectedProcessList.Add(menuItem);
    }

    public RelayCommand<MenuItem> RemoveProcessDataSourceCommand { get; private set; }
    /// <summary>
    /// Matches by the same HasParent and MenuFilterId key rather than by reference, so an
    /// equivalent instance removes the stored one. If nothing matches, nothing happens.
    /// </summary>
    public void RemoveProcessDataSource(MenuItem menuItem)
    {
        var existing = SelectedProcessList.FirstOrDefault(x => x.HasParent == menuItem.HasParent && x.MenuFilterId == menuItem.MenuFilterId);
        if (existing is not null)
        {
            SelectedProcessList.Remove(existing);
        }
    }

    #endregion
    #region Blueprint

    /// <summary>
    /// Only tree items flagged IsBlueprint are added; other tree nodes are ignored. Duplicates are
    /// keyed on IsBlueprint plus ItemId.
    /// </summary>
    private void AddBlueprint_Click(object sender, RadRoutedEventArgs e)
    {
        if (e.OriginalSource is not RadMenuItem { CommandParameter: BlueprintTreeItem treeItem })
        {
            return;
        }

        if (!treeItem.IsBlueprint)
        {
            return;
        }

        var bp = treeItem.GetBlueprintSimpleItem();

        SelectedBlueprintList ??= [];

        if (SelectedBlueprintList.Any(x => x.IsBlueprint == bp.IsBlueprint && x.ItemId == bp.ItemId))
        {
            return;
        }

        SelectedBlueprintList.Add(bp);
    }

    public RelayCommand<BlueprintSimpleItem> RemoveBlueprintDataSourceCommand { get; private set; }
    /// <summary>
    /// Removes by the collection's equality for BlueprintSimpleItem, unlike process removal, which
    /// matches by key.
    /// </summary>
    public void RemoveBlueprintDataSource(BlueprintSimpleItem item)
    {
        SelectedBlueprintList.Remove(item);
    }

    #endregion

    /// <summary>
    /// Validates first. It then rebuilds the filter from scratch: items of type "process" go to
    /// ProcessIds and "subprocess" to SubProcessIds, and any other type is dropped. Only blueprint
    /// entries go to BlueprintIds. The result is serialized onto PrefsEvent before the dialog
    /// closes with true.
    /// </summary>
    private void CreateNewAlert_OnButtonClick(object? sender, EventArgs e)
    {
        if (PrefsEvent.HasErrors())
        {
            MessageBox.Show("Fix Errors");
            return;
        }

        FilterDataSource = new();
        foreach (var selectedMenuItem in SelectedProcessList)
        {
            if (selectedMenuItem.MenuFilterType == "process")
            {
                FilterDataSource.ProcessIds.Add(selectedMenuItem.MenuFilterId);
            }
            if (selectedMenuItem.MenuFilterType == "subprocess")
            {
                FilterDataSource.SubProcessIds.Add(selectedMenuItem.MenuFilterId);
            }
        }

        foreach (var selectedBlueprintItem in SelectedBlueprintList)
        {
            if (selectedBlueprintItem.IsBlueprint)
            {
                FilterDataSource.BlueprintIds.Add(selectedBlueprintItem.ItemId);
            }
        }

        PrefsEvent.FilterDataSourceJson = FilterDataSource.ToJson();

        DialogResult = true;
        Close();
    }
    private void Close_OnButtonClick(object? sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
    #endregion

    #region Notify
    public event PropertyChangedEventHandler? PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    /// <summary>
    /// An id and label pair that fills the Modules dropdown; the Id is compared with module types
    /// as an int.
    /// </summary>
    public class DropdownItem
    {
        public int Id { get; set; }
        public string Label { get; set; }

        public DropdownItem(int id, string label)
        {
            Id = id;
            Label = label;
        }
    }
    #endregion
}
