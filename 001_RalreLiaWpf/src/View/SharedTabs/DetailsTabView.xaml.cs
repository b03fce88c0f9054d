/*
 * Builds a details form from a module's field settings and exposes boolean switches that hide its
 * quick-action controls. When the DataContext supplies an IDetailsSettingsCollection, the handler
 * filters and orders the visible fields, records the module id, and passes the fields to
 * BuildLayoutForm. BuildLayoutForm places each field through FormBuilderHelper and then adjusts
 * the blueprint menu resources. It runs once per instance because of _viewInitalised;
 * PreviewLayoutForm clears that flag and the grid children to rebuild from a supplied list. The
 * notes panel's expanded state is read from and written to user preferences keyed by project and
 * by the same module id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Assets.ValueConverters;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows;

namespace RalreLia.Wpf.View.SharedTabs;

public partial class DetailsTabView : UserControl
{
	public DetailsTabView()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Numeric value of the module type taken from the DataContext. It keys the preferences lookup,
	/// the cross-project check, the blueprint menu binding and the helper that builds each field,
	/// so it must be set before BuildLayoutForm runs.
	/// </summary>
	int _moduleId;

	/// <summary>
	/// Set at the end of BuildLayoutForm; while it is true, later DataContext changes do not
	/// rebuild the form.
	/// </summary>
	bool _viewInitalised;

	/// <summary>
	/// Each visibility switch defaults to true, and its callback runs only when the value changes,
	/// so leaving the default keeps whatever Visibility the XAML gives the control.
	/// </summary>
	public static readonly DependencyProperty ShowNewItemQuickButtonProperty =
		DependencyProperty.Register(nameof(ShowNewItemQuickButton),
			typeof(bool),
			typeof(DetailsTabView),
			new PropertyMetadata(true, OnShowNewItemQuickButtonChanged));

	public bool ShowNewItemQuickButton
	{
		get => (bool)GetValue(ShowNewItemQuickButtonProperty);
		set => SetValue(ShowNewItemQuickButtonProperty, value);
	}

	/// <summary>
	/// True shows the button again; false collapses it so it takes no layout space.
	/// </summary>
	private static void OnShowNewItemQuickButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DetailsTabView detailsTabView = (DetailsTabView)d;
		detailsTabView.NewItemQuickButton.Visibility =
			(bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
	}
	
	public static readonly DependencyProperty ShowNewDefectQuickButtonProperty =
		DependencyProperty.Register(nameof(ShowNewDefectQuickButton),
			typeof(bool),
			typeof(DetailsTabView),
			new PropertyMetadata(true, OnShowNewDefectQuickButtonChanged));

	public bool ShowNewDefectQuickButton
	{
		get => (bool)GetValue(ShowNewDefectQuickButtonProperty);
		set => SetValue(ShowNewDefectQuickButtonProperty, value);
	}

	private static void OnShowNewDefectQuickButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DetailsTabView detailsTabView = (DetailsTabView)d;
		detailsTabView.AddDefectButton.Visibility =
			(bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
	}

	public static readonly DependencyProperty ShowNewTaskQuickButtonPropertyProperty =
		DependencyProperty.Register(nameof(ShowNewTaskQuickButtonProperty),
			typeof(bool),
			typeof(DetailsTabView),
			new PropertyMetadata(true, OnShowNewTaskQuickButtonChanged));

	public bool ShowNewTaskQuickButtonProperty
	{
		get => (bool)GetValue(ShowNewTaskQuickButtonPropertyProperty);
		set => SetValue(ShowNewTaskQuickButtonPropertyProperty, value);
	}

	private static void OnShowNewTaskQuickButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DetailsTabView detailsTabView = (DetailsTabView)d;
		detailsTabView.AddTaskButton.Visibility =
			(bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
	}

	public static readonly DependencyProperty ShowBlueprintQuickButtonProperty =
		DependencyProperty.Register(nameof(ShowBlueprintQuickButton),
			typeof(bool),
			typeof(DetailsTabView),
			new PropertyMetadata(true, OnShowBlueprintQuickButtonChanged));

	public bool ShowBlueprintQuickButton
	{
		get => (bool)GetValue(ShowBlueprintQuickButtonProperty);
		set => SetValue(ShowBlueprintQuickButtonProperty, value);
	}

	private static void OnShowBlueprintQuickButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DetailsTabView detailsTabView = (DetailsTabView)d;
		detailsTabView.AddBlueprintButton.Visibility =
			(bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
	}
	
	public static readonly DependencyProperty ShowQuickActionBarProperty =
		DependencyProperty.Register(nameof(ShowQuickActionBar),
			typeof(bool),
			typeof(DetailsTabView),
			new PropertyMetadata(true, OnShowQuickActionBarChanged));

	public bool ShowQuickActionBar
	{
		get => (bool)GetValue(ShowQuickActionBarProperty);
		set => SetValue(ShowQuickActionBarProperty, value);
	}

	private static void OnShowQuickActionBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DetailsTabView detailsTabView = (DetailsTabView)d;
		detailsTabView.QuickToolsBar.Visibility =
			(bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
	}
	
	public static readonly DependencyProperty ShowNotesSideBarProperty =
		DependencyProperty.Register(nameof(ShowNotesSideBar),
			typeof(bool),
			typeof(DetailsTabView),
			new PropertyMetadata(true, OnShowNotesSideBarChanged));

	public bool ShowNotesSideBar
	{
		get => (bool)GetValue(ShowNotesSideBarProperty);
		set => SetValue(ShowNotesSideBarProperty, value);
	}

	private static void OnShowNotesSideBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DetailsTabView detailsTabView = (DetailsTabView)d;
		detailsTabView.NotesSideBar.Visibility =
			(bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
	}
	
	public static readonly DependencyProperty ShowCloneButtonProperty =
		DependencyProperty.Register(nameof(ShowCloneButton),
			typeof(bool),
			typeof(DetailsTabView),
			new PropertyMetadata(true, OnShowCloneButtonChanged));

	public bool ShowCloneButton
	{
		get => (bool)GetValue(ShowCloneButtonProperty);
		set => SetValue(ShowCloneButtonProperty, value);
	}

	private static void OnShowCloneButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DetailsTabView detailsTabView = (DetailsTabView)d;
		detailsTabView.CloneButton.Visibility =
			(bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
	}

	private void DetailsTabView_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		// Any other DataContext, including null, leaves the view untouched.
		if (DataContext is not IDetailsSettingsCollection model)
			return;

		var moduleConfig = model.ModuleConfig;
		_moduleId = (int)moduleConfig.ModuleType;
		// A field appears only when both IsVisible and MsIsVisible are true, and fields are
		// ordered by ascending DisplayOrder.
		List<DetailsFieldSetting> detailsFields =
			moduleConfig.DetailFields.Where(cfg => cfg.IsVisible && cfg.MsIsVisible)
					.OrderBy(cfg => cfg.DisplayOrder)
					.ToList();

		// Deployment units, defects and tasks never show the deployment unit buttons, and nothing
		// in this view makes them visible again.
		if (moduleConfig.ModuleType is ModuleType.DeploymentUnits or ModuleType.Defects or ModuleType.Tasks) {
			AddDeploymentUnitButton.Visibility = Visibility.Collapsed;
			RemoveDeploymentUnitButton.Visibility = Visibility.Collapsed;
			OpenDeploymentUnitButton.Visibility = Visibility.Collapsed;
		}

		BuildLayoutForm(detailsFields);
		// Runs on every qualifying DataContext change, even when the form itself is not rebuilt.
		LoadPreferences();
	}

	/// <summary>
	/// Rebuilds the form from settings supplied by the caller, using the same filter and ordering.
	/// It disables the toolbar and reuses the existing _moduleId, and nothing here enables the
	/// toolbar again.
	/// </summary>
	public void PreviewLayoutForm(List<DetailsFieldSetting> previewDetailsFields)
	{
		ToolBar.IsEnabled = false;
		
		var detailsFields = previewDetailsFields.Where(cfg => cfg.IsVisible && cfg.MsIsVisible)
			.OrderBy(cfg => cfg.DisplayOrder)
			.ToList();
		
		// Clearing the children and the flag lets BuildLayoutForm get past its early return.
		DetailsGrid.Children.Clear();
		_viewInitalised = false;
		BuildLayoutForm(detailsFields);
	}
	
	private void BuildLayoutForm(List<DetailsFieldSetting> detailsFields)
	{
		if (_viewInitalised)
			return;
		
		// Gives the grid its own name scope on each build, replacing any scope from an earlier
		// build.
		NameScope.SetNameScope(DetailsGrid, new NameScope());
		var mainVm = Ioc.Default.GetService<MainViewModel>();
		// The null-forgiving operator assumes MainViewModel is registered. The module counts as a
		// cross-project child when its id is in the project's list.
		var isProjectXModule = mainVm!.ProjectConfig.Project.IsCrossProjectModuleChild.Contains(_moduleId);
		var formBuilderHelper =
			new FormBuilderHelper(this, DetailsGrid, _moduleId, isProjectXModule);
		// Each column holds up to 12 width units. availableWidth is what remains in the current
		// column, and currentRow is the offset of the next field within it; both go to the helper
		// with currentColumn. Example: widths 6, 6, 4 give (row 0, col 0) and (row 6, col 0); the
		// 4 then exceeds the 0 left, so the third field goes to (row 0, col 1).
		int cellWidth = 12;
		int availableWidth = cellWidth;
		int currentColumn = 0;
		int currentRow = 0;
		foreach (var field in detailsFields) {
			// A field flagged OnNewLine always starts a new column, so an OnNewLine first field
			// sits in column 1.
			if (field.OnNewLine) {
				currentColumn++;
                
				currentRow = 0;
				availableWidth = cellWidth;
				
                // A row definition is added only when the column index becomes odd, which gives
                // one Auto row per two columns.
                if (currentColumn % 2 is 1)
                    DetailsGrid.RowDefinitions.Add(new RowDefinition {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });
            }

			// Straight after an OnNewLine reset, this fires only for widths above 12. Such a field
			// still goes at offset 0 of a fresh column and drives availableWidth negative, which
			// pushes the next field into another column.
			if (availableWidth < field.Width) { 
				currentColumn++;
                currentRow = 0;
                availableWidth = cellWidth;
                
                if (currentColumn % 2 is 1)
                    DetailsGrid.RowDefinitions.Add(new RowDefinition {
                        Height = new GridLength(1, GridUnitType.Auto)
                    });
			}
			
			var fieldBorder = formBuilderHelper.GetControl(field, currentRow, currentColumn);
			DetailsGrid.Children.Add(fieldBorder);

			availableWidth -= field.Width;
			currentRow += field.Width;
		}

		// The setter is added to the shared style once, and it binds visibility to the
		// IsVisible indexer keyed by this module id.
		Style? menuStyle = TryFindResource("AddBlueprintMenuStyle") as Style;
		
		// WPF throws when a sealed style is changed, and a style becomes sealed once it is in use.
		// The setter is therefore added only to an unsealed style that has no Visibility setter
		// yet.
		if (menuStyle is { IsSealed: false }
		    && !menuStyle.Setters.OfType<Setter>().Any(s => s.Property == VisibilityProperty))
			menuStyle.Setters.Add(new Setter(VisibilityProperty,
			new Binding($"IsVisible[{_moduleId}]") {
				Converter = new BoolToVisibilityConverter()
			}));
		
		HierarchicalDataTemplate? addBlueprintMenuTemplate = TryFindResource("AddBlueprintMenuTemplate") as HierarchicalDataTemplate;
		
		// The template's visual tree is replaced on every build with one made for the current
		// module id.
		if (addBlueprintMenuTemplate != null)
			addBlueprintMenuTemplate.VisualTree = UIHelper.GetBlueprintMenuTemplate(_moduleId);
		
		// The rationalisation button starts Collapsed in the XAML and is only ever shown for the
		// Applications module.
		if (_moduleId == (int)ModuleType.Applications)
			AppRationalisationButton.Visibility = Visibility.Visible;

		_viewInitalised = true;
	}

	/// <summary>
	/// Closes the dependency context menu once the click has been handled.
	/// </summary>
	private void AddDependency_OnClick(object sender, RadRoutedEventArgs e)
	{
		AddDependencyContextMenu.IsOpen = false;
	}

	/// <summary>
	/// Restores whether the notes side bar is expanded. Any failure is swallowed, leaving the state
	/// the XAML gives the panel.
	/// </summary>
	private void LoadPreferences()
	{
		try {
			UserPrefsStore userPrefsStore = UserPrefsFactory.GetUserPrefs();
			UserGeneralPrefs userModulePreferences =
				userPrefsStore.GetPreferences(Session.ProjectId, _moduleId);

			NotesSideBar.IsExpanded = userModulePreferences.ExpandNotesPanel;
		}
		catch {
			// ignored
		}
	}

	/// <summary>
	/// Fetches this module's preferences from the store, copies the panel's current expanded state
	/// into them and saves the whole store. Unlike LoadPreferences, this method lets exceptions
	/// propagate.
	/// </summary>
	private void Setting_Changed(object sender, RadRoutedEventArgs e)
	{
		UserPrefsStore userPrefsStore = UserPrefsFactory.GetUserPrefs();

		UserGeneralPrefs userModulePreferences =
			userPrefsStore.GetPreferences(Session.ProjectId, _moduleId);

		userModulePreferences.ExpandNotesPanel = NotesSideBar.IsExpanded;
		
		UserPrefsFactory.UpdateUserPrefs(userPrefsStore);
	}
}
