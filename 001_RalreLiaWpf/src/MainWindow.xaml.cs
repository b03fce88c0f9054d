/*
 * Builds and drives the main application window: its left navigation menu, a lower alert bar, a
 * license alert bar, the taskbar jump list, and the user control shown in MainFrame. The
 * constructor subscribes the window to messenger messages. When a ConfigLoaded message arrives,
 * the window reads the API, the user and the project settings from MainViewModel, builds a menu
 * item for each module the user's roles allow, and navigates to a requested module or to the page
 * restored from preferences. Each menu click goes through GetNavigationPage, which creates each
 * page once and caches it by name, and then through SetMainFrameChild, which swaps the visible
 * page. _lastPage records where the user is, and SaveClientState writes it back per project
 * together with the window placement on logout, project switch and close.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.ModuleSettings;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Settings.Modules.CoreSettings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project;
using RalreLia.Wpf.Project.Messages;
using static RalreLia.Wpf.Project.Messages.Pages;
using RalreLia.Wpf.Project.Messages.SharedMessages;
using RalreLia.Wpf.View.Account;
using RalreLia.Wpf.View.AuxPanel;
using RalreLia.Wpf.View.Dashboard;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel;
using RalreLia.Wpf.ViewModel.Common;
using RalreLia.Wpf.ViewModel.Import;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;

namespace RalreLia.Wpf
{
    public partial class MainWindow
    {
        /// <summary>
        /// Set from the loaded project in ConfigLoaded. It is the key under which the last visited
        /// page is saved and restored, so it must be set before SaveClientState or
        /// NavView_LoadPrevious run.
        /// </summary>
        private int _projectId;

        /// <summary>
        /// Page cache keyed by page name. Each page is created on first use and then reused, so a
        /// page keeps its state and view model between visits for the life of the window.
        /// </summary>
        readonly Dictionary<string, UserControl> _navigationPages = new Dictionary<string, UserControl>();
        /// <summary>
        /// Styles for top-level menu items, nested menu items and menu icons, looked up once in the
        /// constructor and shared by every item the menu builders create.
        /// </summary>
        private readonly Style _navItemStyle;
        private readonly Style _navSubItemStyle;
        private readonly Style _navIconStyle;

        /// <summary>
        /// Button shown as the window icon. Its tooltip is empty until ConfigLoaded fills it with
        /// the project, version, server and user details.
        /// </summary>
        Button windowIconButton;

        /// <summary>
        /// Last page the user navigated to, in one of three forms: "Dashboard_{id}",
        /// "my_{ModuleType}" or "{ModuleType}". NavView_LoadPrevious parses these same forms back
        /// when the window is restored.
        /// </summary>
        string _lastPage;

        /// <summary>
        /// Child windows created on first use and reused afterwards. The module selector is shared
        /// by the survey import and sign-off import paths, and the login window is created in
        /// MainWindow_OnLoaded.
        /// </summary>
        ItemSelectorWindow? _moduleTypeSelector;
        LoginWindow? _loginWindow;
        DebugSettingsWindow? _debugSettingsWindow;
        AnnouncementWindow? _announcementsWindow;

        /// <summary>
        /// The order of setup matters here. The early returns for design mode and for a running
        /// upgrade skip every messenger registration, so in those cases no ConfigLoaded or
        /// navigation message can reach this window.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Inside a designer, no services or messages are available, so the constructor stops
            // after InitializeComponent.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                MessageBox.Show("Design mode");
                return;
            }

            // While an upgrade is in progress, the user is shown a modal warning and the
            // application shuts down before any handlers are wired.
            if (RestartClient.IsUpgradeInProgress())
            {
                new AppExitWarningWindow().ShowDialog();
                Application.Current.Shutdown();
                return;
            }

            // Makes tooltips show on disabled controls throughout the process. WPF allows this
            // metadata override only once per type, so constructing a second MainWindow in the
            // same process would make this call throw.
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(Control), new FrameworkPropertyMetadata(true));
            // FindResource throws if a key is missing. The "as Style" cast yields null only when
            // the resource exists but is not a Style.
            _navItemStyle = this.FindResource("NavItemStyle") as Style;
            _navSubItemStyle = this.FindResource("NavSubItemStyle") as Style;
            _navIconStyle = this.FindResource("NavIconStyle") as Style;


            // A 24 by 24 image from the packaged icon, with no border, so it looks like a plain
            // icon while still hosting a tooltip.
            windowIconButton = new Button
            {
                Content = new Image()
                {
                    Source =
                        new BitmapImage(
                            new Uri(@"/Assets/Images/RalreLia.ico", UriKind.Relative)),
                    Height = 24,
                    Width = 24,
                },
                BorderThickness = new Thickness(0)
            };

            Icon = windowIconButton;

            // A zero delay and a 100000 ms duration make the details tooltip appear at once and
            // stay for about 100 seconds.
            RadToolTipService.SetInitialShowDelay(windowIconButton, 0);
            RadToolTipService.SetShowDuration(windowIconButton, 100000);

            // Each handler receives the window as r instead of capturing this. The weak reference
            // messenger therefore does not keep the window alive, and every message is forwarded
            // to the matching private method.
            WeakReferenceMessenger.Default.Register<MainWindow, LoginEvent>(this, (r, m) =>
            {
                r.LoginEvent(m);
            });

            WeakReferenceMessenger.Default.Register<MainWindow, ConfigLoaded>(this, (r, m) =>
            {
                r.ConfigLoaded(m);
            });

            WeakReferenceMessenger.Default.Register<MainWindow, LicenseCheckResult>(this, (r, m) =>
            {
                r.LicenseCheckResult(m);
            });

            WeakReferenceMessenger.Default.Register<MainWindow, MsMessage>(this, (r, m) =>
            {
                r.ApiMessageResultReceived(m);
            });

            WeakReferenceMessenger.Default.Register<MainWindow, NavigateToPage>(this, (r, m) =>
            {
                r.NavigateToPage(m);
            });

            // Runs last so that a failure in registration cannot stop the window from being set
            // up, since RegisterFileExtensions swallows every exception.
            RegisterFileExtensions();
        }

        /// <summary>
        /// Receives NavigateToPage messages from elsewhere in the app and opens the page by name
        /// through NavTo. It does not update _lastPage.
        /// </summary>
        public void NavigateToPage(NavigateToPage page)
        {
            NavTo(page.Page);
        }


        /// <summary>
        /// Associates the "mgmtstu" file extension with the current executable path. Any exception
        /// is discarded, so the window opens even when registration is not permitted.
        /// </summary>
        private void RegisterFileExtensions()
        {
            try
            {
                string filename = "RalreLia.exe";

                SetFileAssociation.RegisterFileAssociation("mgmtstu", filename, TaskUtilities.GetRalreLiaExePath());
            }
            catch
            {
            }
        }


        /// <summary>
        /// Shows an API result in the lower alert bar. It sets the message text and colours from
        /// UIStyleSettingsViewModel by status, then plays the AlertLowerBarStoryboard animation.
        /// </summary>
        private void ApiMessageResultReceived(MsMessage msg)
        {
            // Messages with a nonzero ClientWindowId are aimed at other windows. Only id 0 is
            // shown in this window's bar.
            if (msg.ClientWindowId != 0) return;

            AlertLowerMessage.Text = msg.Header;
            // Info colours are the default, so a status not handled by the switch below is shown
            // in Info colours.
            SolidColorBrush AlertColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().InfoBackgroundColor.Color);
            SolidColorBrush FontColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().InfoForegroundColor.Color);

            // Success, Warning and Error each have their own foreground and background pair.
            // Exception shares the Error pair.
            switch (msg.Status)
            {
                case MsMessageStatus.Info:
                    FontColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().InfoForegroundColor.Color);
                    AlertColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().InfoBackgroundColor.Color);
                    break;
                case MsMessageStatus.Success:
                    FontColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().SuccessForegroundColor.Color);
                    AlertColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().SuccessBackgroundColor.Color);
                    break;
                case MsMessageStatus.Warning:
                    FontColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().WarningForegroundColor.Color);
                    AlertColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().WarningBackgroundColor.Color);
                    break;
                case MsMessageStatus.Error:
                    FontColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().ErrorForegroundColor.Color);
                    AlertColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().ErrorBackgroundColor.Color);
                    break;
                case MsMessageStatus.Exception:
                    FontColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().ErrorForegroundColor.Color);
                    AlertColour = new SolidColorBrush(Ioc.Default.GetService<UIStyleSettingsViewModel>().ErrorBackgroundColor.Color);
                    break;
            }

            AlertLowerBar.Background = AlertColour;
            AlertLowerMessage.Foreground = FontColour;


            // Begins new storyboard scope  
            Storyboard? storyboard = this.FindResource("AlertLowerBarStoryboard") as Storyboard;
            // If the storyboard resource is missing or is not a Storyboard, the text and colours
            // are still set but no animation plays.
            storyboard?.Begin();
        }

        /// <summary>
        /// Runs once the project configuration is loaded. It sets the title and tooltip, builds the
        /// left menu in a fixed order, restores the pane state and start page, may show
        /// announcements, and sets up the jump list. The order of the Items.Add calls below is the
        /// order in which items appear on screen.
        /// </summary>
        private void ConfigLoaded(ConfigLoaded loginEvent)
        {
            RalreLia.Api.Api api = Ioc.Default.GetService<MainViewModel>()?.Api;
            UserAccount user = Ioc.Default.GetService<MainViewModel>()?.Api.User;
            RalreLia.Shared.Settings.ProjectSettings project = Ioc.Default.GetService<MainViewModel>()?.ProjectConfig;
            // Window title is the project name followed by a fixed application suffix.
            RadWindowInteropHelper.SetTitle(this,
                project.Project.ProjectName +
                " - RalreLia");
            // Stored before navigation so that the page restore below and later saves use this
            // project's key.
            _projectId = project.Project.ProjectId;

            // Tooltip for the window icon. For example, project "Alpha" with id 7 gives the line
            // "Project: Alpha (PId: 7)", followed by the client and server versions, the server
            // URL and the user's display name.
            var tootTipContent =
                $"RalreLia\r\n"
                + $"Project: {project.Project.ProjectName} (PId: {project.Project.ProjectId})\r\n"
                + $"Client Version: {ApiVersion.MsVersion}\r\n"
                + $"Server Version: {api.User.ServerVersion}\r\n"
                + $"Server Url: {api.BaseUrl}\r\n"
                + $"Logged in User: {api.User.DisplayName()}. ";

            RadToolTipService.SetToolTipContent(windowIconButton, tootTipContent);

            // Hidden modules are dropped and the rest are sorted by their configured Order. That
            // order drives both the loop below and the later lookups for Tasks and Contacts.
            var mainModules = project.Project.MainModules()
                .Where(x => x.IsVisible)
                .OrderBy(x => x.Order).ToList();


            foreach (var module in mainModules)
            {
                // Dashboard gets its own nested menu. Contacts and Tasks are skipped here so they
                // can be added later at fixed positions, and every other module is added in Order
                // if the user holds a read role for it.
                switch (module.ModuleId)
                {
                    case (int)ModuleType.Dashboard:
                        NavigationView.Items.Add(CreateDashboardMenuItem(module, project));
                        break;
                    case (int)ModuleType.Contacts:
                        break;
                    case (int)ModuleType.Tasks:
                        break;
                    default:
                        // this only allows users belonging to a role that grants access to this module
                        // to see the left nav menu item
                        if (user.IsInAnyRole(SecurityRoles.GetReadRoles(module.ModuleId)))
                        {
                            // CreateNavigationMenuItem chooses a nested or a single menu item
                            // based on the module id.
                            NavigationView.Items.Add(CreateNavigationMenuItem(user, module.ModuleId, module.PluralName, module.FontIconCode, module.FontIconColour));
                        }
                        break;
                }
            }

            // Tasks is added after all ordered modules, whatever its Order value, and only for
            // users holding a task read role.
            var backGroundTask = mainModules.FirstOrDefault(x => x.ModuleId == (int)ModuleType.Tasks);
            if (backGroundTask != null)
            {
                // this only allows users belonging to a role that grants access to this module
                // to see the left nav menu item
                if (user.IsInAnyRole(SecurityRoles.TaskRoles.CanReadRoles()))
                {
                    NavigationView.Items.Add(CreateNavigationMenuItem(user, backGroundTask.ModuleId, backGroundTask.PluralName,
                        backGroundTask.FontIconCode, backGroundTask.FontIconColour));
                }
            }

            // Non-selectable item with blank content. It separates the module entries above from
            // the Contacts, email queue and import entries below.
            NavigationView.Items.Add(new RadNavigationViewItem
            {
                Content = @" ",
                Style = _navItemStyle,
                IconTemplate = null,
                IsSelectable = false
            });


            // Contacts appears only if the module is visible in the project and the user holds the
            // Manage-Project-Contacts role.
            var contact = mainModules.FirstOrDefault(x => x.ModuleId == (int)ModuleType.Contacts);
            if (contact != null)
            {
                // this only allows users belonging to a role that grants access to this module
                // to see the left nav menu item
                if (user.IsInRole("Manage-Project-Contacts"))
                {
                    NavigationView.Items.Add(CreateNavigationMenuItem(user,
                        contact.ModuleId, contact.PluralName, contact.FontIconCode, contact.FontIconColour));
                }
            }

            // this only allows users belonging to a role that grants read access to email queue view
            // to see the left nav menu item
            if (user.IsInRole("Project-Email-ViewQueue"))
            {
                NavigationView.Items.Add(CreateNavigationMenuItem(user,
                    (int)ModuleType.EmailQueue, "Email Queue", FontIcons.GetIcon("mail-bulk"), ""));
            }

            // this only allows users belonging to any role that grants write access to any module with an import page
            // to see the left nav menu item
            if (user.IsInAnyRole(SecurityRoles.GetAllModuleItemImporterRoles()))
            {
                NavigationView.Items.Add(CreateNavigationMenuItem(user,
                    (int)ModuleType.ImportData, "Import Data", FontIcons.GetIcon("file-import"), ""));
            }

            // this only allows users belonging to a role that grants access to adminui
            // to see the left nav menu item
            if (user.IsInRole("Manage-AdminUI-Access"))
            {
                // Administration goes into the pane footer rather than the item list, so it stays
                // pinned at the bottom. Its automation id is set explicitly because the generic
                // one built by CreateNavigationMenuItem is replaced here.
                var newItem = CreateNavigationMenuItem(user,
                (int)ModuleType.RalreLia, "Administration",
                    FontIcons.GetIcon("cogs"), "#3d85c6");
                newItem.SetValue(AutomationProperties.AutomationIdProperty, "LeftNavAdministrationItem");
                NavigationView.PaneFooter = newItem;
            }

            // The pane open state and last page come from per-user prefs, and the last page is
            // read using this project's id.
            var prefs = UserPrefsFactory.GetUserPrefs();
            NavigationView.IsPaneOpen = prefs.NavBarIsExpanded;
            // A PreNavToModuleId equal to the id used by the Administration item means no module
            // was requested. Any other value opens that module's full list (not My items) instead
            // of the restored page.
            if (loginEvent.PreNavToModuleId != (int)ModuleType.RalreLia)
            {
                NavToPage((ModuleType)loginEvent.PreNavToModuleId, false);
            }
            else
            {
                NavView_LoadPrevious(prefs.GetRestoreLastPage(_projectId));
            }

            // show release notes
            var clientSettings = UserPrefsFactory.ReadPrefs();

            // Announcements show once per client minor version. For example, if the stored value
            // is "13" and the client minor version is 14, "14" is saved first and the popup opens;
            // on the next load the values match and it is skipped.
            if (clientSettings.MiscPrefs.LastAnnouncement != ApiVersion.MsVersion.Minor.ToString())
            {
                clientSettings.MiscPrefs.LastAnnouncement = ApiVersion.MsVersion.Minor.ToString();
                UserPrefsFactory.UpdateAllPrefs(clientSettings);

                ShowAnnouncementPopup();
            }

            // jumplist
            SetupJumpList();
        }


        /// <summary>
        /// Replaces the taskbar jump list with two custom categories. "Modules" has one entry per
        /// core module that is visible and readable by the user, and "Projects" has one entry per
        /// project the user belongs to. Every entry relaunches the executable with arguments from
        /// GetArgString.
        /// </summary>
        private void SetupJumpList()
        {
            RalreLia.Api.Api api = Ioc.Default.GetService<MainViewModel>()?.Api;
            UserAccount user = Ioc.Default.GetService<MainViewModel>()?.Api.User;
            RalreLia.Shared.Settings.ProjectSettings project = Ioc.Default.GetService<MainViewModel>()?.ProjectConfig;

            var jumpList = new JumpList();
            jumpList.ShowRecentCategory = false;
            jumpList.ShowFrequentCategory = false;


            // Iterates CoreSixModuleIds in order and indexes project.Core by each id. Modules
            // hidden in this project or unreadable by this user get no entry.
            foreach (var moduleId in ModuleTypeHelper.CoreSixModuleIds)
            {
                if (project.Core[moduleId].ModuleSettings.IsVisible && user.CanRead((ModuleType)moduleId))
                {
                    var jumpTask = new JumpTask
                    {
                        Title = project.Core[moduleId].ModuleSettings.PluralName,
                        ApplicationPath = TaskUtilities.GetRalreLiaExePath(),
                        Arguments = GetArgString(api, api.ProjectId, moduleId),
                        CustomCategory = "Modules",
                    };
                    jumpList.JumpItems.Add(jumpTask);
                }
            }

            // A project entry passes no module id, so launching it opens that project without
            // choosing a module.
            foreach (var project1 in user.ProjectMembership)
            {
                var jumpTask = new JumpTask
                {
                    Title = project1.ProjectName,
                    ApplicationPath = TaskUtilities.GetRalreLiaExePath(),
                };

                jumpTask.Arguments = GetArgString(api, project1.ProjectId, null);

                jumpTask.CustomCategory = "Projects";
                jumpList.JumpItems.Add(jumpTask);
            }

            //Set the JumpList
            JumpList.SetJumpList(Application.Current, jumpList);

            // Apply writes the list to the taskbar. Without it, the items added above are not
            // shown.
            jumpList.Apply();

        }

        /// <summary>
        /// Builds launch arguments for a jump list entry from the current process arguments. For
        /// example, with startup args ["-IgnoreSslErrors","true"], project 5 and module 3, the
        /// result is ` -IgnoreSslErrors "true"  -ServerUrl {BaseUrl}  -ProjectId 5  -ModuleId 3 `.
        /// </summary>
        private string GetArgString(RalreLia.Api.Api api, int projectId, int? moduleId = null)
        {
            string retString = "";

            try
            {
                // Startup arguments are read from Application.Current.Properties["Args"]. If that
                // entry is absent or is not a string array, the catch below swallows the error,
                // and the result holds only the project and module parts.
                string[] args = (string[])System.Windows.Application.Current.Properties["Args"]!;

                // Arguments are read as key and value pairs, with args[i] as the key and args[i +
                // 1] as its value. The last element is therefore only ever read as a value. Keys
                // are matched after trimming and lowercasing.
                for (int i = 0; i < args.Length - 1; i++)
                {
                    string key = args[i].TrimSafe().ToLower();
                    string val = "";
                    if (i < args.Length - 1)
                    {
                        val = args[i + 1].TrimSafe().ToLower();
                    }

                    if (key == "-ignoresslerrors")
                    {
                        if (val.TrimSafe().Equals("true", StringComparison.OrdinalIgnoreCase))
                        {
                            retString += @" -IgnoreSslErrors ""true"" ";
                        }
                    }
                }

                // Adds the current API base URL as -ServerUrl unless that switch is already
                // present in the text built so far.
                if (!retString.Contains("-ServerUrl", StringComparison.OrdinalIgnoreCase))
                {
                    retString += $" -ServerUrl {api?.BaseUrl} ";
                }
            }
            catch (Exception)
            {
            }

            // Added outside the try, so the project id is present even when reading the startup
            // arguments failed.
            retString += $" -ProjectId {projectId} ";

            // Project entries pass null and get no -ModuleId switch. Module entries pass their id.
            if (moduleId != null)
            {
                retString += $" -ModuleId {moduleId} ";
            }

            return retString;
        }


        /// <summary>
        /// Builds the left menu entry for one module in one of three shapes. Modules passing
        /// IsCoreSevenModule, and Tasks, get a parent with My, All and favourite report children.
        /// ImportData gets a parent with per-module and fixed import children. Any other module
        /// gets a single clickable item whose CommandParameter is the module id.
        /// </summary>
        private RadNavigationViewItem CreateNavigationMenuItem(UserAccount user, int moduleId, string label, string fontIcon, string fontIconColour)
        {
            var brush = ColourHelper.GetBrushFromHex(fontIconColour, "#0099BC");

            // In this branch the parent item has no Click handler, so navigation happens only
            // through its children.
            if (moduleId.IsCoreSevenModule() || moduleId == (int)ModuleType.Tasks)
            {
                RadNavigationViewItem navItem = new RadNavigationViewItem
                {
                    Content = label,
                    Style = _navItemStyle,
                    CommandParameter = moduleId,
                    IconTemplate = null,
                    IsSelectable = false
                };

                // Automation ids embed the enum name of the module, for example
                // "LeftNav{name}TopItem", so UI tests can locate each item.
                navItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNav{(ModuleType)moduleId}TopItem");


                // "My" entry for the module. NavView_MyItemsClick opens the module page filtered
                // to the user's own items.
                var myItems = new RadNavigationViewItem()
                {
                    Content = "My " + label + "  ",
                    Style = _navSubItemStyle,
                    CommandParameter = moduleId,
                    IconTemplate = null,
                    Icon = new TextBlock
                    {
                        Text = "\uF4FC",
                        ToolTip = label,
                        Style = _navIconStyle,
                        Foreground = brush
                    },
                    IsSelectable = false
                };

                myItems.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNav{(ModuleType)moduleId}MyItems");

                // The "All" entry is collapsed for users limited to their own items in this
                // module, leaving only the "My" entry.
                var allItems = new RadNavigationViewItem()
                {
                    Content = "All " + label + "  ",
                    Style = _navSubItemStyle,
                    CommandParameter = moduleId,
                    IconTemplate = null,
                    Icon = new TextBlock
                    {
                        Text = "\uF0C9",
                        ToolTip = label,
                        Style = _navIconStyle,
                        Foreground = brush
                    },
                    IsSelectable = false,
                    Visibility = user.IsInMyItemsOnly((ModuleType)moduleId) ? Visibility.Collapsed : Visibility.Visible,
                };

                allItems.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNav{(ModuleType)moduleId}AllItems");

                // Both children carry the module id as CommandParameter. Only the handler differs,
                // and it decides the myItemsOnly flag passed to NavToPage.
                myItems.Click += NavView_MyItemsClick;
                allItems.Click += NavView_ItemClick;



                var navList = new List<RadNavigationViewItem>
                {
                    myItems,
                    allItems
                };

                // get dmrs
                var dmrReports = Ioc.Default.GetService<MainViewModel>().NavFavDmrReports;
                // Favourite reports come from MainViewModel when this item is built. If the list
                // is null, the module gets only the My and All entries.
                if (dmrReports != null)
                {
                    // Only reports for this module are added, sorted by report name, after the My
                    // and All entries.
                    foreach (var i in dmrReports.Where(x => x.ModuleId == moduleId).OrderBy(x => x.ReportName))
                    {
                        // CommandParameter holds the report id rather than a module id.
                        // NavView_RunDmrClick casts it to int and sends a
                        // RunDataMiningReportMessage instead of navigating.
                        var subItem = new RadNavigationViewItem()
                        {
                            Content = i.ReportName ?? "",
                            Style = _navSubItemStyle,
                            CommandParameter = i.ReportId,
                            IconTemplate = null,
                            Icon =
                                new TextBlock { Text = "\uF00A", Style = _navIconStyle, Foreground = brush },
                            IsSelectable = false,
                            Visibility = Visibility.Visible,
                            ToolTip = new TextBlock
                            {
                                Text = i.ReportName + "\r\n"+i.Description
                            }
                        };

                        subItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNav{(ModuleType)moduleId}DMR{i.ReportId}");

                        subItem.Click += NavView_RunDmrClick;

                        navList.Add(subItem);
                    }
                }

                // Children are supplied through ItemsSource as a list, so the list is fixed once
                // the item is built.
                navItem.ItemsSource = navList;

                navItem.Icon = new TextBlock { Text = fontIcon, ToolTip = label, Style = _navIconStyle, Foreground = brush };
                return navItem;
            }
            else if (moduleId == (int)ModuleType.ImportData)
            {
                // Import Data branch. Its children are added through Items, one per importable
                // module and then the fixed Links, Surveys and Test Sign-Offs entries.
                var project = Ioc.Default.GetService<MainViewModel>().ProjectConfig;

                RadNavigationViewItem navItem = new RadNavigationViewItem
                {
                    Content = label,
                    Style = _navItemStyle,
                    CommandParameter = moduleId,
                    IconTemplate = null,
                    Icon = new TextBlock { Text = fontIcon, ToolTip = label, Style = _navIconStyle, Foreground = brush },
                    IsSelectable = false,
                };

                navItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNav{(ModuleType)moduleId}ImportData");

                // Uses the same visible-and-ordered module list as the main menu, so import
                // entries follow the menu order.
                foreach (var moduleInfo in project.Project.MainModules().Where(x => x.IsVisible)
                             .OrderBy(x => x.Order).ToList())
                {
                    // Dashboard is never offered as an import target.
                    if (moduleInfo.ModuleId == (int)ModuleType.Dashboard)
                    {
                        continue;
                    }

                    // A module gets an import entry only if the user can import into it. Its
                    // module id goes into CommandParameter for NavView_ImportItemsClick to parse.
                    if (user.CanImport((ModuleType)moduleInfo.ModuleId))
                    {
                        var subItem = new RadNavigationViewItem()
                        {
                            Content = moduleInfo.PluralName,
                            Style = _navItemStyle,
                            CommandParameter = moduleInfo.ModuleId,
                            IconTemplate = null,
                            Icon = new TextBlock
                            {
                                Text = moduleInfo.FontIconCode,
                                ToolTip = moduleInfo.PluralName,
                                Style = _navIconStyle,
                                Foreground = brush
                            },
                            IsSelectable = false,
                        };

                        subItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNav{(ModuleType)moduleInfo.ModuleId}ImportData");



                        subItem.Click += NavView_ImportItemsClick;
                        navItem.Items.Add(subItem);
                    }
                }


                // The Links import entry depends on the Link-Importer role and carries no
                // CommandParameter, because its handler needs no module.
                if (user.IsInRole("Link-Importer"))
                {
                    var linkItem = new RadNavigationViewItem()
                    {
                        Content = "Links",
                        Style = _navItemStyle,
                        IconTemplate = null,
                        Icon = new TextBlock
                        {
                            Text = "\uF0C1",
                            ToolTip = label,
                            Style = _navIconStyle,
                            Foreground = brush
                        },
                        IsSelectable = false
                    };

                    linkItem.SetValue(AutomationProperties.AutomationIdProperty, "LeftNavImportLinks");

                    linkItem.Click += NavView_ImportLinksClick;
                    navItem.Items.Add(linkItem);
                }



                // Surveys and Test Sign-Offs are added for every user who can see Import Data. The
                // target module is chosen in a dialog when the entry is clicked.
                var surveyItem = new RadNavigationViewItem()
                {
                    Content = "Surveys",
                    Style = _navItemStyle,
                    IconTemplate = null,
                    Icon = new TextBlock
                    {
                        Text = FontIcons.GetIcon("poll-people"),
                        ToolTip = label,
                        Style = _navIconStyle,
                        Foreground = brush
                    },
                    IsSelectable = false
                };

                surveyItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavImportSurveys");
                surveyItem.Click += NavView_ImportSurveysClick;
                navItem.Items.Add(surveyItem);

                // Test Sign-Offs uses the same import page as Surveys. Its click handler passes a
                // different import mode.
                var sbItem = new RadNavigationViewItem()
                {
                    Content = "Test Sign-Offs",
                    Style = _navItemStyle,
                    IconTemplate = null,
                    Icon = new TextBlock
                    {
                        Text = FontIcons.GetIcon("vials"),
                        ToolTip = label,
                        Style = _navIconStyle,
                        Foreground = brush
                    },
                    IsSelectable = false
                };

                sbItem.Click += NavView_ImportSignOffsClick;

                sbItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavImportSignOffs");
                navItem.Items.Add(sbItem);
                return navItem;
            }

            // Single-level item. NavView_ItemClick turns its CommandParameter back into a
            // ModuleType and opens the full module page.
            RadNavigationViewItem generalNavItem = new RadNavigationViewItem
            {
                Content = label,
                Style = _navItemStyle,
                CommandParameter = moduleId,
                IconTemplate = null,
            };

            generalNavItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNav{(ModuleType)moduleId}Item");

            generalNavItem.Click += NavView_ItemClick;

            generalNavItem.Icon = new TextBlock { Text = fontIcon, ToolTip = label, Style = _navIconStyle, Foreground = brush };
            return generalNavItem;
        }


        /// <summary>
        /// Builds the Dashboard menu as a parent with these children, in order: the default
        /// dashboard, groups of private, shared and public dashboards (each only when non-empty),
        /// and the designer. Every dashboard child carries its DashboardId in CommandParameter for
        /// NavView_DashboardClick.
        /// </summary>
        private object CreateDashboardMenuItem(MainModuleSettings setting, RalreLia.Shared.Settings.ProjectSettings project)
        {
            var navItem = new RadNavigationViewItem()
            {
                Content = setting.PluralName,
                Style = _navItemStyle,
                CommandParameter = setting.ModuleId,
                IconTemplate = null,
                IsSelectable = false,
            };

            navItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavDashboardTop");

            // CommandParameter 0 selects dashboard id 0. NavView_LoadPrevious also falls back to
            // this id when no valid page is stored.
            var dashboard = new RadNavigationViewItem()
            {
                Content = setting.SingularName + "  ",
                Style = _navSubItemStyle,
                CommandParameter = 0,
                IconTemplate = null,
                Icon = new TextBlock
                {
                    Text = FontIcons.DefaultDashboard,
                    ToolTip = setting.SingularName ?? "",
                    Style = _navIconStyle,
                    Foreground = ColourHelper.GetBrushFromHex(setting.FontIconColour, "#0099BC")
                },
                IsSelectable = false
            };

            dashboard.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavDashboardDashboard");

            dashboard.Click += NavView_DashboardClick;

            // Group headers have no Click handler. Only their child items navigate.
            var myDashboards = new RadNavigationViewItem()
            {
                Content = "My " + setting.PluralName + "  ",
                Style = _navSubItemStyle,
                IconTemplate = null,
                Icon = new TextBlock
                {
                    Text = FontIcons.MyDashboard,
                    ToolTip = "My " + setting.PluralName,
                    Style = _navIconStyle,
                    Foreground = ColourHelper.GetBrushFromHex(setting.FontIconColour, "#0099BC")
                },
                IsSelectable = false
            };

            myDashboards.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavDashboardMyDashboard");

            // Dashboards are split into the three groups by their Type, each in the order the
            // project lists them.
            foreach (var myDashboard in project.Dashboard.Dashboards.Where(x => x.Type == ClientDashboard.DashboardType.Private))
            {
                var mdNavItem = new RadNavigationViewItem()
                {
                    Content = myDashboard.Title,
                    IconVisibility = Visibility.Collapsed,
                    CommandParameter = myDashboard.DashboardId,
                    IsSelectable = false
                };

                mdNavItem.Click += NavView_DashboardClick;

                mdNavItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavMyDashboards{myDashboard.DashboardId}");

                myDashboards.Items.Add(mdNavItem);
            }

            var sharedDashboards = new RadNavigationViewItem()
            {
                Content = "Shared " + setting.PluralName + "  ",
                Style = _navSubItemStyle,
                IconTemplate = null,
                Icon = new TextBlock
                {
                    Text = FontIcons.PublicDashboard,
                    ToolTip = "Public " + setting.PluralName,
                    Style = _navIconStyle,
                    Foreground = ColourHelper.GetBrushFromHex(setting.FontIconColour, "#0099BC")
                },
                IsSelectable = false
            };

            sharedDashboards.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavSharedDashboard");

            // Shared dashboards get their own group, with automation ids built from their
            // DashboardId.
            foreach (var sharedDashboard in project.Dashboard.Dashboards.Where(x => x.Type == ClientDashboard.DashboardType.Shared))
            {
                var pdNavItem = new RadNavigationViewItem()
                {
                    Content = sharedDashboard.Title,
                    IconVisibility = Visibility.Collapsed,
                    CommandParameter = sharedDashboard.DashboardId,
                    IsSelectable = false
                };

                pdNavItem.Click += NavView_DashboardClick;
                pdNavItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavSharedDashboards{sharedDashboard.DashboardId}");


                sharedDashboards.Items.Add(pdNavItem);
            }

            var publicDashboards = new RadNavigationViewItem()
            {
                Content = "Public " + setting.PluralName + "  ",
                Style = _navSubItemStyle,
                IconTemplate = null,
                Icon = new TextBlock
                {
                    Text = FontIcons.PublicDashboard,
                    ToolTip = "Public " + setting.PluralName,
                    Style = _navIconStyle,
                    Foreground = ColourHelper.GetBrushFromHex(setting.FontIconColour, "#0099BC")
                },
                IsSelectable = false
            };

            publicDashboards.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavSharedPublicDashboard");


            // Public dashboards form a third group, built the same way as the private and shared
            // groups.
            foreach (var publicDashboard in project.Dashboard.Dashboards.Where(x => x.Type == ClientDashboard.DashboardType.Public))
            {
                var pdNavItem = new RadNavigationViewItem()
                {
                    Content = publicDashboard.Title,
                    IconVisibility = Visibility.Collapsed,
                    CommandParameter = publicDashboard.DashboardId,
                    IsSelectable = false
                };

                pdNavItem.Click += NavView_DashboardClick;

                pdNavItem.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavSharedPublicDashboards{publicDashboard.DashboardId}");

                publicDashboards.Items.Add(pdNavItem);
            }

            // The designer entry opens the DashboardDesigner page by name through NavTo. Its
            // CommandParameter is not read by its handler.
            var designer = new RadNavigationViewItem()
            {
                Content = setting.SingularName + " Designer  ",
                Style = _navSubItemStyle,
                CommandParameter = setting.ModuleId,
                IconTemplate = null,
                Icon = new TextBlock
                {
                    Text = "\uF7D9",
                    ToolTip = setting.SingularName + " Designer",
                    Style = _navIconStyle,
                    Foreground = ColourHelper.GetBrushFromHex(setting.FontIconColour, "#0099BC")
                },
                IsSelectable = false
            };

            designer.SetValue(AutomationProperties.AutomationIdProperty, $"LeftNavDashboardDesigner");

            designer.Click += NavView_DashboardDesignerClick;

            // Dashboard and designer entries are always present. Each group is added only if at
            // least one dashboard of that type exists, so empty headers never appear.
            var navList = new List<RadNavigationViewItem>
            {
                dashboard,
            };

            if (myDashboards.Items.Count > 0)
            {
                navList.Add(myDashboards);
            }

            if (sharedDashboards.Items.Count > 0)
            {
                navList.Add(sharedDashboards);
            }

            if (publicDashboards.Items.Count > 0)
            {
                navList.Add(publicDashboards);
            }

            navList.Add(designer);

            navItem.ItemsSource = navList;

            navItem.Icon = new TextBlock
            {
                Text = setting.FontIconCode,
                ToolTip = setting.PluralName,
                Style = _navIconStyle,
                Foreground = ColourHelper.GetBrushFromHex(setting.FontIconColour, "#0099BC")
            };

            return navItem;

        }


        /// <summary>
        /// Restores a page from the string saved in _lastPage. "Dashboard_12" opens dashboard 12.
        /// "My_Defects" would strip the prefix and open that module with My items only. An empty,
        /// unparsable or non-core value falls back to dashboard 0.
        /// </summary>
        private void NavView_LoadPrevious(string lastPage)
        {
            if (string.IsNullOrWhiteSpace(lastPage)) lastPage = "";

            // Ordinal "_" search plus one gives the start of the id. For "Dashboard_12" the index
            // is 10, leaving "12". A non-numeric id falls through to the module parsing below.
            if (lastPage.StartsWith("Dashboard_", StringComparison.OrdinalIgnoreCase))
            {
                int index = lastPage.IndexOf("_", StringComparison.Ordinal) + 1;
                if (index > 0)
                {
                    if (int.TryParse(lastPage.Substring(index), out int dashboardId))
                    {
                        NavToDashboardId(dashboardId);
                        return;
                    }
                }
            }

            // My_SmApp
            // SmApp
            bool isMyItems = false;
            // The prefix is matched ignoring case because NavToPage stores it as lowercase "my_".
            if (lastPage.StartsWith("My_", StringComparison.OrdinalIgnoreCase))
            {
                lastPage = lastPage.Substring(3);
                isMyItems = true;
            }

            // Enum.TryParse here is case sensitive. It matches because the stored name came from
            // ModuleType.ToString.
            if (!Enum.TryParse(lastPage, out ModuleType module))
            {
                module = ModuleType.Dashboard;
            }

            // Modules that fail IsCoreEightModule are not restored this way and open the default
            // dashboard instead.
            if (!module.IsCoreEightModule())
            {
                module = ModuleType.Dashboard;
            }

            if (module != ModuleType.Dashboard)
            {
                NavToPage(module, isMyItems);
                return;
            }

            NavToDashboardId(0);
        }

        /// <summary>
        /// Handles single-level items and "All" entries by opening the module's full list.
        /// </summary>
        private void NavView_ItemClick(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as RadNavigationViewItem;
            if (button == null) return;
            // CommandParameter is an int, so its text is numeric. Enum.TryParse accepts numeric
            // text, so "3" becomes ModuleType 3. Items without a CommandParameter would fail at
            // ToString.
            if (!Enum.TryParse(button.CommandParameter.ToString(), out ModuleType moduleType)) return;

            NavToPage(moduleType, false);
        }

        /// <summary>
        /// Same as NavView_ItemClick, except the module opens filtered to the user's own items.
        /// </summary>
        private void NavView_MyItemsClick(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as RadNavigationViewItem;
            if (button == null) return;
            if (!Enum.TryParse(button.CommandParameter.ToString(), out ModuleType moduleType)) return;

            NavToPage(moduleType, true);
        }

        /// <summary>
        /// Runs a favourite report. The main frame is not changed and _lastPage is not updated.
        /// </summary>
        private void NavView_RunDmrClick(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as RadNavigationViewItem;
            if (button == null) return;
            // Direct unboxing cast. It works because CreateNavigationMenuItem stores the report id
            // as an int.
            var reportId = (int)button.CommandParameter;


            WeakReferenceMessenger.Default.Send(new RunDataMiningReportMessage(reportId));
        }


        /// <summary>
        /// Opens a page by cache name without changing _lastPage. Pages implementing IOnNavToPage
        /// receive the previous location, for example ("LastPage", "Dashboard_4"), so they can
        /// return to it.
        /// </summary>
        private void NavTo(string pageName)
        {
            var page = GetNavigationPage(pageName);
            if (page == null) return;
            SetMainFrameChild(page);

            (page as IOnNavToPage)?.OnNavTo(new KeyValuePair<string, string>("LastPage", _lastPage));
        }

        /// <summary>
        /// Opens a module page, records it in _lastPage, then sends PrimaryGridNavSetup with the
        /// module and filter flag. If no page maps to the module, nothing changes.
        /// </summary>
        private void NavToPage(ModuleType module, bool myItemsOnly)
        {
            var page = GetNavigationPage(Pages.ModulePage(module));
            if (page == null) return;
            // For example, Defects with My items gives "my_Defects", and without it gives
            // "Defects". This is the format NavView_LoadPrevious parses.
            _lastPage = myItemsOnly ? "my_" + module : module.ToString();
            SetMainFrameChild(page);

            WeakReferenceMessenger.Default.Send(new PrimaryGridNavSetup(module, myItemsOnly));
        }

        private void NavView_DashboardDesignerClick(object sender, RoutedEventArgs e)
        {
            NavTo("DashboardDesigner");
        }

        /// <summary>
        /// Handles the default dashboard, every dashboard listed in a group, and the restored
        /// dashboard path through NavToDashboardId.
        /// </summary>
        private void NavView_DashboardClick(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as RadNavigationViewItem;
            if (button == null) return;
            if (!int.TryParse(button.CommandParameter.ToString(), out int dashboardId)) return;

            NavToDashboardId(dashboardId);
        }

        /// <summary>
        /// Shows the cached dashboard view loaded with the given id and records "Dashboard_{id}" as
        /// the last page.
        /// </summary>
        private void NavToDashboardId(int dashboardId)
        {
            var page = GetNavigationPage("DashboardPage") as DashboardView;
            if (page == null) return;

            _lastPage = $"Dashboard_{dashboardId}";

            // The dashboard is loaded before the view is placed in the main frame, so the frame
            // never shows the previous dashboard under the new entry.
            page.LoadDashboard(dashboardId);
            SetMainFrameChild(page);
        }

        /// <summary>
        /// Opens the shared import page for the clicked module. The page is shown only if its view
        /// model's Init accepts that module.
        /// </summary>
        private void NavView_ImportItemsClick(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as RadNavigationViewItem;
            if (button == null) return;
            if (!Enum.TryParse(button.CommandParameter.ToString(), out ModuleType moduleType)) return;

            var page = GetNavigationPage("ImportDataPage");
            if (page == null) return;
            // A false result from Init leaves the current page in place.
            if (!((ImportDataViewModel)page.DataContext).Init(moduleType)) return;

            SetMainFrameChild(page);
        }

        /// <summary>
        /// Opens the link import page after its view model's Init succeeds.
        /// </summary>
        private void NavView_ImportLinksClick(object sender, RoutedEventArgs e)
        {
            var page = GetNavigationPage("ImportLinksPage");
            if (page == null) return;
            if (!((ImportLinksViewModel)page.DataContext).Init()) return;

            SetMainFrameChild(page);
        }


        /// <summary>
        /// Asks the user to pick a target module, then opens the survey import page in Survey mode
        /// for it. Cancelling, or choosing nothing, leaves the current page shown.
        /// </summary>
        private void NavView_ImportSurveysClick(object sender, RoutedEventArgs e)
        {
            var page = GetNavigationPage("ImportSurveysPage");
            if (page == null) return;

            var mods = Ioc.Default.GetService<MainViewModel>().ProjectConfig
                               .Project.MainModules()
                               .Where(x => x.IsVisible && x.ModuleId.IsCoreSevenModule())
                               .OrderBy(x => x.Order).ToList();


            // One selector window is reused across both import paths, and SetupDialog reconfigures
            // its title, prompt, items and button text each time.
            if (_moduleTypeSelector == null)
            {
                _moduleTypeSelector = new ItemSelectorWindow();
            }

            _moduleTypeSelector.SetupDialog(
                 "Select Module",
                 $"Select Module to import Surveys results to",
                  mods,
                 "PluralName",
                  false,
                 confirmButtonText: "Import Surveys", largeWindow: false);

            // Only an explicit true result proceeds. Both false and null count as cancelled.
            var dialogResult = _moduleTypeSelector.ShowDialog();
            if (dialogResult != true) return;

            var selMod = _moduleTypeSelector.SelectedItem<MainModuleSettings>();
            if (selMod == null) return;

            // The selected module's id is cast to ModuleType, and the import mode decides what the
            // shared page imports.
            if (!((ImportSurveysViewModel)page.DataContext).Init((ModuleType)selMod.ModuleId, ImportSurveysViewModel.ImportMode.Survey))
                return;

            SetMainFrameChild(page);
        }


        /// <summary>
        /// Same flow as NavView_ImportSurveysClick, with different dialog text and TestSignOff mode
        /// on the same cached page.
        /// </summary>
        private void NavView_ImportSignOffsClick(object sender, RoutedEventArgs e)
        {
            var page = GetNavigationPage("ImportSurveysPage");
            if (page == null) return;

            var mods = Ioc.Default.GetService<MainViewModel>().ProjectConfig
                .Project.MainModules()
                .Where(x => x.IsVisible && x.ModuleId.IsCoreSevenModule())
                .OrderBy(x => x.Order).ToList();


            if (_moduleTypeSelector == null)
            {
                _moduleTypeSelector = new ItemSelectorWindow();
            }

            _moduleTypeSelector.SetupDialog(
                "Select Module",
                $"Select Module to import Test Sign-Off results to",
                mods,
                "PluralName",
                false,
                confirmButtonText: "Import Sign-Offs", largeWindow: false);

            var dialogResult = _moduleTypeSelector.ShowDialog();
            if (dialogResult != true) return;

            var selMod = _moduleTypeSelector.SelectedItem<MainModuleSettings>();
            if (selMod == null) return;

            if (!((ImportSurveysViewModel)page.DataContext).Init((ModuleType)selMod.ModuleId, ImportSurveysViewModel.ImportMode.TestSignOff))
                return;

            SetMainFrameChild(page);
        }

        /// <summary>
        /// Every navigation path ends here. It clears the menu's selection and highlight, then
        /// replaces the content of MainFrame.
        /// </summary>
        private void SetMainFrameChild(UserControl page)
        {
            foreach (var item in NavigationView.Items)
            {
                // Items are created with IsSelectable false, and the selection is cleared so no
                // entry remains marked as current after navigating.
                NavigationView.SelectedItem = null;
                var nvi = item as RadNavigationViewItem;
                if (nvi is not null)
                {
                    // Setting IsHighlighted true and then false leaves each top-level item
                    // unhighlighted. Nested items and the pane footer are not in Items and are not
                    // touched.
                    nvi.IsHighlighted = true;
                    nvi.IsHighlighted = false;
                }
            }

            // The cached page instance is placed in the frame as it is, so whatever state it held
            // from its last visit is shown again.
            MainFrame.Child = page;
        }

        /// <summary>
        /// Returns the cached page for a name, creating it on first request. An empty or unknown
        /// name returns null, and every caller returns early in that case.
        /// </summary>
        private UserControl GetNavigationPage(string navPageName)
        {
            // Guards callers that pass the result of Pages.ModulePage for a module that has no
            // page.
            if (string.IsNullOrEmpty(navPageName))
                return null;


            switch (navPageName)
            {
                case "DashboardPage":
                    if (!_navigationPages.ContainsKey("DashboardPage"))
                    {
                        _navigationPages.Add("DashboardPage", new RalreLia.Wpf.View.Dashboard.DashboardView());
                    }
                    break;
                case "DashboardDesigner":
                    if (!_navigationPages.ContainsKey("DashboardDesigner"))
                    {
                        _navigationPages.Add("DashboardDesigner",
                            new RalreLia.Wpf.View.Dashboard.DashboardDesignerView());
                    }

                    break;
                case "ApplicationsPage":
                    if (!_navigationPages.ContainsKey("ApplicationsPage"))
                    {
                        _navigationPages.Add("ApplicationsPage", new RalreLia.Wpf.View.Applications.ApplicationGridView());
                    }
                    break;
                case "UserMigrationsPage":
                    if (!_navigationPages.ContainsKey("UserMigrationsPage"))
                    {
                        _navigationPages.Add("UserMigrationsPage", new RalreLia.Wpf.View.UserMigrations.UserMigrationGridView());
                    }
                    break;
                case "DevicesPage":
                    if (!_navigationPages.ContainsKey("DevicesPage"))
                    {
                        _navigationPages.Add("DevicesPage", new RalreLia.Wpf.View.Devices.DeviceGridView());
                    }
                    break;
                case "MailboxesPage":
                    if (!_navigationPages.ContainsKey("MailboxesPage"))
                    {
                        _navigationPages.Add("MailboxesPage", new RalreLia.Wpf.View.Mailboxes.MailboxGridView());
                    }
                    break;
                case "BespokePage":
                    if (!_navigationPages.ContainsKey("BespokePage"))
                    {
                        _navigationPages.Add("BespokePage", new RalreLia.Wpf.View.Bespoke.BespokeGridView());
                    }
                    break;
                case "DeploymentUnitsPage":
                    if (!_navigationPages.ContainsKey("DeploymentUnitsPage"))
                    {
                        _navigationPages.Add("DeploymentUnitsPage", new RalreLia.Wpf.View.DeploymentUnits.DeploymentUnitGridView());
                    }
                    break;
                case "DefectsPage":
                    if (!_navigationPages.ContainsKey("DefectsPage"))
                    {
                        _navigationPages.Add("DefectsPage", new RalreLia.Wpf.View.Defects.DefectGridView());
                    }
                    break;
                case "ContactsPage":
                    if (!_navigationPages.ContainsKey("ContactsPage"))
                    {
                        _navigationPages.Add("ContactsPage", new RalreLia.Wpf.View.Contacts.ContactManagerView());
                    }
                    break;
                case "MyPreferencesView":
                    if (!_navigationPages.ContainsKey("MyPreferencesView"))
                    {
                        _navigationPages.Add("MyPreferencesView", new RalreLia.Wpf.View.MyPrefs.MyPreferencesView());
                    }
                    break;
                case "AdministrationView":
                    if (!_navigationPages.ContainsKey("AdministrationView"))
                    {
                        _navigationPages.Add("AdministrationView", new RalreLia.Wpf.View.Administration.AdministrationView());
                    }
                    break;
                case "ImportDataPage":
                    if (!_navigationPages.ContainsKey("ImportDataPage"))
                    {
                        _navigationPages.Add("ImportDataPage", new ImportDataView());
                    }
                    break;
                case "ImportLinksPage":
                    if (!_navigationPages.ContainsKey("ImportLinksPage"))
                    {
                        _navigationPages.Add("ImportLinksPage", new ImportLinksView());
                    }
                    break;
                case "ImportSurveysPage":
                    if (!_navigationPages.ContainsKey("ImportSurveysPage"))
                    {
                        _navigationPages.Add("ImportSurveysPage", new ImportSurveysView());
                    }
                    break;
                case "EmailQueuePage":
                    if (!_navigationPages.ContainsKey("EmailQueuePage"))
                    {
                        _navigationPages.Add("EmailQueuePage", new EmailQueueView());
                    }
                    break;
                case "TaskManagerPage":
                    if (!_navigationPages.ContainsKey("TaskManagerPage"))
                    {
                        _navigationPages.Add("TaskManagerPage", new RalreLia.Wpf.View.Tasks.TaskManagerView());
                    }
                    break;
                default:
                    // Page does not exist
                    break;
            }

            // The administration view is sent to its home screen on every request, so reopening it
            // never resumes a sub-page.
            if (navPageName == "AdministrationView")
            {
                NavigationView.SelectedItem = null;
                ((RalreLia.Wpf.View.Administration.AdministrationView)_navigationPages[navPageName]).NavToHome();
            }

            // Unknown names were never added in the switch, so they are not in the cache and
            // return null here.
            if (_navigationPages.ContainsKey(navPageName))
                return _navigationPages[navPageName];
            return null;
        }

        /// <summary>
        /// State is saved before asking for confirmation, so the window placement and last page are
        /// stored even if the user cancels.
        /// </summary>
        private void Logout_Click(object sender, RoutedEventArgs e)
        {
            SaveClientState();

            if (!ConfirmWindow.ShowConfirm("Logout of RalreLia", "Logout of RalreLia", "Logout"))
            {
                return;
            }

            // Relies on _loginWindow, which MainWindow_OnLoaded creates.
            _loginWindow.Logout();

        }

        /// <summary>
        /// On a logged-out event, the login window is placed into MainFrame, replacing the current
        /// page. A logged-in event needs no action here.
        /// </summary>
        private void LoginEvent(LoginEvent loginEvent)
        {
            if (!loginEvent.IsLoggedIn)
            {
                MainFrame.Child = _loginWindow;
            }
        }


        /// <summary>
        /// Saves the current project's state under its own id, then asks the login window to switch
        /// to the chosen project.
        /// </summary>
        private void NewProjectSelected(object sender, MouseButtonEventArgs e)
        {
            SaveClientState();

            var lb = sender as RadListBox;
            if (lb != null)
            {
                if (lb.SelectedItem is ProjectMembership p)
                {
                    _loginWindow.SwitchProject(p.ProjectId);
                }
            }
        }


        /// <summary>
        /// Forwards the search box events to MainViewModel commands. This assumes DataContext is a
        /// MainViewModel, otherwise the cast throws.
        /// </summary>
        private void GlobalSearch_OnTextChanged(object sender, Telerik.Windows.Controls.AutoSuggestBox.TextChangedEventArgs e)
        {
            ((MainViewModel)DataContext).GlobalSearchTextChangedCommand.Execute(e);
        }

        private void GlobalSearch_OnQuerySubmitted(object sender, Telerik.Windows.Controls.AutoSuggestBox.QuerySubmittedEventArgs e)
        {
            ((MainViewModel)DataContext).GlobalSearchQuerySubmittedCommand.Execute(e);
        }


        /// <summary>
        /// The login window is created here rather than in the constructor, so LoginEvent and the
        /// logout and switch handlers depend on Loaded having run.
        /// </summary>
        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            _loginWindow = new LoginWindow();

            // Moves the window back onto a visible screen if the restored position lies off
            // screen.
            ShiftWindowOntoScreenHelper.ShiftWindowOntoScreen(this);
        }

        private void MainWindow_OnInitialized(object sender, EventArgs e)
        {
            // Restores the saved size, position and state. Any failure while reading prefs leaves
            // the default placement unchanged.
            try
            {
                var prefs = UserPrefsFactory.ReadPrefs();
                Top = prefs.Window.WindowTop;
                Left = prefs.Window.WindowLeft;
                Height = prefs.Window.WindowHeight;
                Width = prefs.Window.WindowWidth;
                WindowState = prefs.Window.WindowState;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closing requires confirmation. Declining cancels the close, so the Closed handler and
        /// its save do not run.
        /// </summary>
        private void MainWindow_OnPreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
        {
            if (!ConfirmWindow.ShowConfirm("Close RalreLia", "Close RalreLia", "Close"))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Saves the window placement and last page once the close has been confirmed.
        /// </summary>
        private void MainWindow_OnClosed(object? sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            SaveClientState();
        }

        /// <summary>
        /// Writes two preference stores. The window placement goes to the full prefs, and the
        /// per-project last page and pane state go to the user prefs.
        /// </summary>
        private void SaveClientState()
        {
            var prefs = UserPrefsFactory.ReadPrefs();
            // A maximized window stores position 0,0 and a size of 70% of the primary screen's
            // width and 80% of its height, so restoring out of maximized gives a usable normal
            // size. On a 1920 by 1080 screen this is 1344 by 864. Minimized is saved as Normal.
            prefs.Window.WindowTop = WindowState == WindowState.Maximized ? 0 : Top;
            prefs.Window.WindowLeft = WindowState == WindowState.Maximized ? 0 : Left;
            prefs.Window.WindowHeight = WindowState == WindowState.Maximized ? System.Windows.SystemParameters.PrimaryScreenHeight * 0.8 : Height;
            prefs.Window.WindowWidth = WindowState == WindowState.Maximized ? System.Windows.SystemParameters.PrimaryScreenWidth * 0.7 : Width;
            prefs.Window.WindowState = WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
            UserPrefsFactory.UpdateAllPrefs(prefs);

            // An empty _lastPage is stored as is, and NavView_LoadPrevious turns it into dashboard
            // 0 on the next load.
            var upref = UserPrefsFactory.GetUserPrefs();
            upref.SetRestoreLastPage(_projectId, _lastPage);
            upref.NavBarIsExpanded = NavigationView.IsPaneOpen;
            UserPrefsFactory.UpdateUserPrefs(upref);
        }


        /// <summary>
        /// Shows a single reused, non-modal debug settings window.
        /// </summary>
        private void Debug_Click(object sender, RoutedEventArgs e)
        {
            if (_debugSettingsWindow == null)
            {
                _debugSettingsWindow = new DebugSettingsWindow();
            }

            _debugSettingsWindow.Show();
        }

        /// <summary>
        /// Hides the license bar first, then shows it only for Warning (dark orange text) or Error
        /// (red text). Any other status leaves the bar collapsed, with the text updated.
        /// </summary>
        private void LicenseCheckResult(LicenseCheckResult result)
        {
            LicenseAlertBar.Visibility = Visibility.Collapsed;
            LicenseAlertMessage.Text = result.Result.Header;
            if (result.Result.Status == MsMessageStatus.Warning)
            {
                LicenseAlertMessage.Foreground = new SolidColorBrush(Colors.DarkOrange);
                LicenseAlertBar.Visibility = Visibility.Visible;
            }

            if (result.Result.Status == MsMessageStatus.Error)
            {
                LicenseAlertMessage.Foreground = new SolidColorBrush(Colors.Red);
                LicenseAlertBar.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Dismisses the license bar until the next license result arrives.
        /// </summary>
        private void HideLicenseAlertBar_OnButtonClick(object sender, EventArgs e)
        {
            LicenseAlertBar.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Opens the announcements window when the user asks for it, in addition to the automatic
        /// showing in ConfigLoaded.
        /// </summary>
        private void Announcement_Click(object sender, RoutedEventArgs e)
        {
            ShowAnnouncementPopup();
        }

        /// <summary>
        /// Reuses one announcements window and calls Setup with the current user before every Show,
        /// so its content reflects who is logged in.
        /// </summary>
        private void ShowAnnouncementPopup()
        {
            UserAccount user = Ioc.Default.GetService<MainViewModel>()?.Api.User;

            if (_announcementsWindow == null)
            {
                _announcementsWindow = new AnnouncementWindow();
            }

            _announcementsWindow.Setup(user);
            _announcementsWindow.Show();
        }

        /// <summary>
        /// Hands a fixed forum address to OpenUrlHelper.
        /// </summary>
        private void Forum_Click(object sender, RoutedEventArgs e)
        {
            OpenUrlHelper.OpenUrl("https://forum.example/");
        }
    }
}
