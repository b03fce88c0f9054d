/*
 * A Telerik ribbon tab for choosing a report's data source. Dependency properties let the host set
 * its headers, labels and which option groups are shown, and supply the run-report command and
 * extra panel content. The toggle-button handlers read a flag value from each button's
 * CommandParameter and set or clear that bit on the ReportDataSourceManager data context. A dialog
 * lets the user pick link tags. The first change of BlueprintTreeModuleType sets up the blueprint
 * menu template once.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.ViewModel;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Reporting.Support;

public partial class DataSourceRibbonTab : RadRibbonTab
{
    /// <summary>
    /// Set after the first blueprint template setup, so later module type changes on this instance
    /// do not repeat it.
    /// </summary>
    private bool blueprintMenuLoaded;

    /// <summary>
    /// Extra elements for the custom panel. The constructor gives each instance its own empty
    /// collection.
    /// </summary>
    public ObservableCollection<UIElement> CustomPanelItems
    {
        get => (ObservableCollection<UIElement>)GetValue(CustomPanelItemsProperty);
        set => SetValue(CustomPanelItemsProperty, value);
    }

    public string TabHeader
    {
        get => (string)GetValue(TabHeaderProperty);
        set => SetValue(TabHeaderProperty, value);
    }

    public string RunReportLabel
    {
        get => (string)GetValue(RunReportLabelProperty);
        set => SetValue(RunReportLabelProperty, value);
    }

    /// <summary>
    /// Typed as object so any value can be bound. The click handler runs it only if it is an
    /// ICommand.
    /// </summary>
    public object RunReportCommand
    {
        get => GetValue(RunReportCommandProperty);
        set => SetValue(RunReportCommandProperty, value);
    }

    public Visibility AppStatusOptionVisibility
    {
        get => (Visibility)GetValue(AppStatusOptionVisibilityProperty);
        set => SetValue(AppStatusOptionVisibilityProperty, value);
    }

    public Visibility DeployUnitOptionVisibility
    {
        get => (Visibility)GetValue(DeployUnitOptionVisibilityProperty);
        set => SetValue(DeployUnitOptionVisibilityProperty, value);
    }

    public Visibility BlueprintOptionVisibility
    {
        get => (Visibility)GetValue(BlueprintOptionVisibilityProperty);
        set => SetValue(BlueprintOptionVisibilityProperty, value);
    }

    public Visibility ExplicitOptionVisibility
    {
        get => (Visibility)GetValue(ExplicitOptionVisibilityProperty);
        set => SetValue(ExplicitOptionVisibilityProperty, value);
    }

    public Visibility RunReportGroupVisibility
    {
        get => (Visibility)GetValue(RunReportGroupVisibilityProperty);
        set => SetValue(RunReportGroupVisibilityProperty, value);
    }

    public Visibility CustomPanelVisibility
    {
        get => (Visibility)GetValue(CustomPanelVisibilityProperty);
        set => SetValue(CustomPanelVisibilityProperty, value);
    }

    public string CustomPanelHeader
    {
        get => (string)GetValue(CustomPanelHeaderProperty);
        set => SetValue(CustomPanelHeaderProperty, value);
    }

    /// <summary>
    /// WPF calls this only when the value actually changes. Leaving the default ModuleType.Invalid
    /// in place never triggers the blueprint setup.
    /// </summary>
    private static void BlueprintTreeModuleTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (DataSourceRibbonTab)d;
        control.AttachBlueprintStyleFromModule((int)(ModuleType)e.NewValue);
    }

    public ModuleType BlueprintTreeModuleType
    {
        get => (ModuleType)GetValue(BlueprintTreeModuleTypeProperty);
        set => SetValue(BlueprintTreeModuleTypeProperty, value);
    }

    /// <summary>
    /// Adds a Visibility setter to the blueprint data source style, bound to the item's
    /// "IsVisible[0]" through a bool-to-visibility converter. It then replaces the blueprint menu
    /// template's visual tree with the one UIHelper builds. The early return keeps the setter from
    /// being added twice by the same instance.
    /// </summary>
    private void AttachBlueprintStyleFromModule(int moduleId)
    {
        if (blueprintMenuLoaded)
        {
            return;
        }

        var style = TryFindResource("AddBlueprintDataSourceStyle") as Style ?? new Style();
        style.Setters.Add(
            new Setter(
                UIElement.VisibilityProperty,
                new System.Windows.Data.Binding("IsVisible[0]") { Converter = new Wpf.Assets.ValueConverters.BoolToVisibilityConverter() })
        );
        var menuTemplate = (HierarchicalDataTemplate)TryFindResource("AddBlueprintDataSourceTemplate");

        menuTemplate.VisualTree = UIHelper.GetBlueprintMenuTemplate(null);

        blueprintMenuLoaded = true;
    }

    /// <summary>
    /// InitializeComponent comes first so the XAML-defined parts exist before the properties and
    /// handlers are set.
    /// </summary>
    public DataSourceRibbonTab()
    {
        InitializeComponent();
        // The metadata default is null, because a collection given as a metadata default would be
        // shared by every instance. Each tab therefore gets its own list here.
        CustomPanelItems = [];
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
    {

    }

    /// <summary>
    /// Defaults: the app status, deploy unit and custom panel options start collapsed, and the
    /// blueprint, explicit and run-report groups start visible.
    /// </summary>
    public static readonly DependencyProperty CustomPanelItemsProperty =
        DependencyProperty.Register(nameof(CustomPanelItems), typeof(ObservableCollection<UIElement>), typeof(DataSourceRibbonTab), new PropertyMetadata(null));

    public static readonly DependencyProperty TabHeaderProperty =
        DependencyProperty.Register(nameof(TabHeader), typeof(string), typeof(DataSourceRibbonTab), new PropertyMetadata("Data Source"));

    public static readonly DependencyProperty RunReportLabelProperty =
        DependencyProperty.Register(nameof(RunReportLabel), typeof(string), typeof(DataSourceRibbonTab), new PropertyMetadata("Run Datamining Report"));

    public static readonly DependencyProperty RunReportCommandProperty =
        DependencyProperty.Register(nameof(RunReportCommand), typeof(object), typeof(DataSourceRibbonTab), new PropertyMetadata(null));

    public static readonly DependencyProperty AppStatusOptionVisibilityProperty =
        DependencyProperty.Register(nameof(AppStatusOptionVisibility), typeof(Visibility), typeof(DataSourceRibbonTab), new PropertyMetadata(Visibility.Collapsed));

    public static readonly DependencyProperty DeployUnitOptionVisibilityProperty =
        DependencyProperty.Register(nameof(DeployUnitOptionVisibility), typeof(Visibility), typeof(DataSourceRibbonTab), new PropertyMetadata(Visibility.Collapsed));

    public static readonly DependencyProperty BlueprintOptionVisibilityProperty =
        DependencyProperty.Register(nameof(BlueprintOptionVisibility), typeof(Visibility), typeof(DataSourceRibbonTab), new PropertyMetadata(Visibility.Visible));

    public static readonly DependencyProperty ExplicitOptionVisibilityProperty =
        DependencyProperty.Register(nameof(ExplicitOptionVisibility), typeof(Visibility), typeof(DataSourceRibbonTab), new PropertyMetadata(Visibility.Visible));

    public static readonly DependencyProperty RunReportGroupVisibilityProperty =
        DependencyProperty.Register(nameof(RunReportGroupVisibility), typeof(Visibility), typeof(DataSourceRibbonTab), new PropertyMetadata(Visibility.Visible));

    public static readonly DependencyProperty CustomPanelVisibilityProperty =
        DependencyProperty.Register(nameof(CustomPanelVisibility), typeof(Visibility), typeof(DataSourceRibbonTab), new PropertyMetadata(Visibility.Collapsed));

    public static readonly DependencyProperty CustomPanelHeaderProperty =
        DependencyProperty.Register(nameof(CustomPanelHeader), typeof(string), typeof(DataSourceRibbonTab), new PropertyMetadata("Custom Panel"));

    public static readonly DependencyProperty BlueprintTreeModuleTypeProperty =
        DependencyProperty.Register(
            nameof(BlueprintTreeModuleType),
            typeof(ModuleType),
            typeof(DataSourceRibbonTab),
            new PropertyMetadata(ModuleType.Invalid, BlueprintTreeModuleTypeChangedCallback)
        );

    /// <summary>
    /// Executes the command with a null parameter. A null or non-ICommand value makes the click do
    /// nothing.
    /// </summary>
    private void RunReport_OnClick(object sender, RoutedEventArgs e)
    {
        if (RunReportCommand is ICommand command)
        {
            command.Execute(null);
        }
    }

    /// <summary>
    /// Picks from the project's link tags, as the grids' link tag filter offers them; the names,
    /// comma separated, become the must-include or must-exclude tags (the button's Tag says which).
    /// </summary>
    private void PickLinkTags_OnClick(object sender, RoutedEventArgs e)
    {
        // The sender must be a FrameworkElement because its Tag decides which of the two tag lists
        // is written.
        if (DataContext is not ReportDataSourceManager viewModel || sender is not FrameworkElement button)
        {
            return;
        }

        var window = new ItemSelectorWindow();
        // The main view model is resolved from the service locator on each click, so the list
        // reflects the project's current link tags.
        window.SetupDialog("Link Tags", "Select Link Tag(s)", Ioc.Default.GetService<MainViewModel>().ProjectConfig.Project.CombinedLinkTagsVisible,
            "ItemValue", true, "Select", false);
        // ShowDialog returns a nullable bool. Cancel or close gives false or null and leaves both
        // tag lists unchanged.
        if (window.ShowDialog() != true)
        {
            return;
        }

        // Selecting items with values A and B gives "A, B". Confirming with nothing selected gives
        // an empty string, which overwrites the previous list.
        var tags = string.Join(", ", window.SelectedItems<MenuItemViewDto>().Select(x => x.ItemValue));
        // Equals compares the Tag object with the string "Include". Any other Tag, including null,
        // writes the exclude list.
        if (Equals(button.Tag, "Include"))
            viewModel.MustIncludeLinkTags = tags;
        else
            viewModel.MustExcludeLinkTags = tags;
    }

    /// <summary>
    /// Adds the button's flag bit to the app status selection when its toggle is checked.
    /// </summary>
    private void AppStatusDataSource_OnChecked(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ReportDataSourceManager viewModel)
        {
            return;
        }

        if (sender is not RadRibbonToggleButton radButton)
        {
            return;
        }

        // CommandParameter is a string set in XAML ("2", "4", "8" …), one flag bit per button. A
        // missing or non-numeric parameter leaves the flags untouched. A parameter of 0 also
        // changes nothing, since HasFlag(0) is always true.
        var result = int.TryParse(radButton.CommandParameter?.ToString(), out int val);
        if (!result)
        {
            return;
        }

        var flag = (AppStatusFlags)val;
        if (!viewModel.AppStatusDataSource.HasFlag(flag))
        {
            // OR is idempotent, so the guard only skips writing a value that would not change. For
            // example, a value of 2 with "4" checked becomes 6.
            viewModel.AppStatusDataSource |= flag;
        }
    }

    /// <summary>
    /// Removes the button's flag bit from the app status selection when its toggle is unchecked.
    /// </summary>
    private void AppStatusDataSource_OnUnchecked(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ReportDataSourceManager viewModel)
        {
            return;
        }

        if (sender is not RadRibbonToggleButton radButton)
        {
            return;
        }

        var result = int.TryParse(radButton.CommandParameter?.ToString(), out int val);
        if (!result)
        {
            return;
        }
        var flag = (AppStatusFlags)val;
        // XOR flips bits rather than clearing them, so this guard is required. Without it,
        // unchecking a bit that is not set would turn it on. For example, a value of 6 with "4"
        // unchecked becomes 2. A multi-bit parameter passes only when all its bits are set, and
        // then all of them are cleared.
        if (viewModel.AppStatusDataSource.HasFlag(flag))
        {
            viewModel.AppStatusDataSource ^= flag;
        }
    }

    /// <summary>
    /// Same flow as the app status check handler, applied to the process status flags.
    /// </summary>
    private void ProcessStatusDataSource_OnChecked(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ReportDataSourceManager viewModel)
        {
            return;
        }

        if (sender is not RadRibbonToggleButton radButton)
        {
            return;
        }

        var result = int.TryParse(radButton.CommandParameter?.ToString(), out int val);
        if (!result)
        {
            return;
        }

        // The XAML parameters must match bits defined on ProcessStatusFlags. This group also
        // offers 32, which the App Status group does not.
        var flag = (ProcessStatusFlags)val;
        if (!viewModel.ProcessStatusDataSource.HasFlag(flag))
        {
            viewModel.ProcessStatusDataSource |= flag;
        }
    }

    /// <summary>
    /// Same flow as the app status uncheck handler, applied to the process status flags.
    /// </summary>
    private void ProcessStatusDataSource_OnUnchecked(object sender, RoutedEventArgs e)
    {
        if (DataContext is not ReportDataSourceManager viewModel)
        {
            return;
        }

        if (sender is not RadRibbonToggleButton radButton)
        {
            return;
        }

        var result = int.TryParse(radButton.CommandParameter?.ToString(), out int val);
        if (!result)
        {
            return;
        }
        var flag = (ProcessStatusFlags)val;
        // The guard keeps XOR from setting a bit that was already clear. For example, a value of
        // 34 with "32" unchecked becomes 2, while unchecking "8" on 34 changes nothing.
        if (viewModel.ProcessStatusDataSource.HasFlag(flag))
        {
            viewModel.ProcessStatusDataSource ^= flag;
        }
    }
}
