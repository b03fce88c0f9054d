/*
 * Builds the application's shared service container and exposes its view models for binding. The
 * constructor registers each view model type as a singleton in Ioc.Default and builds the
 * provider. Every property then resolves its type from that provider. The first read of a property
 * runs that view model's constructor, and each later read returns the same object.
 */
#region

using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Wpf.ViewModel.Administration;
using RalreLia.Wpf.ViewModel.Applications;
using RalreLia.Wpf.ViewModel.AuxPanel;
using RalreLia.Wpf.ViewModel.Bespoke;
using RalreLia.Wpf.ViewModel.Common;
using RalreLia.Wpf.ViewModel.Contacts;
using RalreLia.Wpf.ViewModel.Dashboard;
using RalreLia.Wpf.ViewModel.Defects;
using RalreLia.Wpf.ViewModel.DeploymentUnits;
using RalreLia.Wpf.ViewModel.Devices;
using RalreLia.Wpf.ViewModel.Import;
using RalreLia.Wpf.ViewModel.Mailboxes;
using RalreLia.Wpf.ViewModel.MyPrefs;
using RalreLia.Wpf.ViewModel.Tasks;
using RalreLia.Wpf.ViewModel.UserMigrations;
using Microsoft.Extensions.DependencyInjection;

#endregion

namespace RalreLia.Wpf.ViewModel;

/// <summary>
/// Holds no instance state, since all view models live in the static Ioc.Default container, so
/// every locator instance sees the same objects.
/// </summary>
public class ViewModelLocator
{
    public ViewModelLocator()
    {
        // Ioc.Default accepts only one configuration, so constructing a second locator throws
        // InvalidOperationException. Singletons are created lazily on first resolution, not when
        // BuildServiceProvider runs.
        Ioc.Default.ConfigureServices(
            new ServiceCollection()
                                .AddSingleton<MainViewModel>()
                                .AddSingleton<AdministrationViewModel>()
                                .AddSingleton<AuxPanelViewModel>()
                                .AddSingleton<ApplicationGridViewModel>()
                                .AddSingleton<UserMigrationGridViewModel>()
                                .AddSingleton<DeviceGridViewModel>()
                                .AddSingleton<MailboxGridViewModel>()
                                .AddSingleton<BespokeGridViewModel>()
                                .AddSingleton<DeploymentUnitGridViewModel>()
                                .AddSingleton<DefectsGridViewModel>()
                                .AddSingleton<TaskManagerViewModel>()
                                .AddSingleton<ContactGridViewModel>()
                                .AddSingleton<ImportDataViewModel>()
                                .AddSingleton<ImportLinksViewModel>()
                                .AddSingleton<ImportSurveysViewModel>()
                                .AddSingleton<MyPreferencesViewModel>()
                                .AddSingleton<DashboardDesignerViewModel>()
                                .AddSingleton<UIStyleSettingsViewModel>()
                                .BuildServiceProvider());
        // Reading UIStyleSettings here resolves that view model, so it is built and initialised
        // while the locator is constructed, before any of this locator's properties can be read.
        UIStyleSettings.InitUIStyleSettingsViewModel();
    }

    /// <summary>
    /// GetService returns null for an unregistered type. Every type exposed by these properties is
    /// registered in the constructor, so each property yields its one shared instance.
    /// </summary>
    public MainViewModel
        Main => Ioc.Default
                   .GetService<
                       MainViewModel>(); //Fires the MainViewModel Constructor Method

    public AdministrationViewModel
        Administration => Ioc.Default.GetService<AdministrationViewModel>(); //Fires the Pane Constructor Method

    public ApplicationGridViewModel
        Applications => Ioc.Default.GetService<
            ApplicationGridViewModel>(); //Fires the ApplicationGridViewModel Constructor Method

    /// <summary>
    /// Resolving the grid also creates its empty UserMigrationDetailsViewModel, except in design
    /// mode, where the grid constructor returns early.
    /// </summary>
    public UserMigrationGridViewModel
        UserMigrations => Ioc.Default.GetService<
            UserMigrationGridViewModel>(); //Fires the UserMigrationGridViewModel Constructor Method

    public DeviceGridViewModel
        Devices => Ioc.Default.GetService<DeviceGridViewModel>(); //Fires the DeviceGridViewModel Constructor Method

    public MailboxGridViewModel
        Mailboxes => Ioc.Default
                        .GetService<
                            MailboxGridViewModel>(); //Fires the MailboxGridViewModel Constructor Method

    public BespokeGridViewModel
        Bespoke => Ioc.Default
                      .GetService<
                          BespokeGridViewModel>(); //Fires the BespokeGridViewModel Constructor Method

    public DeploymentUnitGridViewModel
        DeploymentUnits => Ioc.Default.GetService<
            DeploymentUnitGridViewModel>(); //Fires the DeploymentUnitGridViewModel Constructor Method

    public DefectsGridViewModel
        Defects => Ioc.Default.GetService<
            DefectsGridViewModel>(); //Fires the DefectsGridViewModel Constructor Method

    public TaskManagerViewModel
        TaskManager => Ioc.Default.GetService<
            TaskManagerViewModel>(); //Fires the TaskManagerViewModel Constructor Method

    public ContactGridViewModel
        ContactManager => Ioc.Default.GetService<
            ContactGridViewModel>(); //Fires the ContactGridViewModel Constructor Method

    public ImportDataViewModel
        ImportData => Ioc.Default.GetService<ImportDataViewModel>(); //Fires the ImportDataViewModel Constructor Method

    public ImportLinksViewModel
        ImportLinks => Ioc.Default.GetService<ImportLinksViewModel>(); //Fires the ImportLinksViewModel Constructor Method

    public ImportSurveysViewModel ImportSurveys =>
        Ioc.Default
           .GetService<ImportSurveysViewModel>(); //Fires the ImportSurveysViewModel Constructor Method

    public AuxPanelViewModel AuxPanel =>
        Ioc.Default.GetService<
            AuxPanelViewModel>(); //Fires the AuxPanelViewModel Constructor Method

    public MyPreferencesViewModel
        MyPreferences =>
        Ioc.Default.GetService<MyPreferencesViewModel>(); //Fires the MyPreferencesViewModel Constructor Method

    /// <summary>
    /// This property resolves the same way as the others, so its first read constructs the designer
    /// view model.
    /// </summary>
    public DashboardDesignerViewModel DashboardDesigner =>
        Ioc.Default.GetService<DashboardDesignerViewModel>();

    /// <summary>
    /// The constructor has already resolved this view model, so reads of this property never
    /// construct a new instance.
    /// </summary>
    public UIStyleSettingsViewModel UIStyleSettings =>
        Ioc.Default
           .GetService<UIStyleSettingsViewModel>(); //Fires the UIStyleSettingsViewModel Constructor Method

    /// <summary>
    /// Static with an empty body, so calling it needs no locator and leaves the container's
    /// singletons in place.
    /// </summary>
    public static void Cleanup()
    {
    }
}
