/*
 * Main window view model that owns the API client and reacts to application-wide messages sent
 * through the weak-reference messenger. The constructor builds the API client, starts logging from
 * the user's preferences and registers handlers and commands; a later login message then loads the
 * project configuration, checks for updates and starts the update and message-polling timers.
 * Details windows for any supported module can be opened from several places: messenger requests,
 * global search, notification clicks and shortcut files, all of which end in one
 * OpenGlobalDetailsWindow overload. Polled server messages are de-duplicated by server id, added
 * to a side-bar list and shown as desktop alerts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Api.Exceptions;
using RalreLia.Api.Helpers;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Administration;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.Modules;
using RalreLia.Wpf.Assets;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.Messages;
using static RalreLia.Wpf.Project.Messages.Pages;
using RalreLia.Wpf.Project.Messages.SharedMessages;
using RalreLia.Wpf.View.Administration.Controls;
using RalreLia.Wpf.View.Applications;
using RalreLia.Wpf.View.Bespoke;
using RalreLia.Wpf.View.Contacts;
using RalreLia.Wpf.View.Defects;
using RalreLia.Wpf.View.DeploymentUnits;
using RalreLia.Wpf.View.Devices;
using RalreLia.Wpf.View.Mailboxes;
using RalreLia.Wpf.View.Reporting;
using RalreLia.Wpf.View.Tasks;
using RalreLia.Wpf.View.UserMigrations;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.Applications;
using RalreLia.Wpf.ViewModel.Bespoke;
using RalreLia.Wpf.ViewModel.Contacts;
using RalreLia.Wpf.ViewModel.Defects;
using RalreLia.Wpf.ViewModel.DeploymentUnits;
using RalreLia.Wpf.ViewModel.Devices;
using RalreLia.Wpf.ViewModel.Mailboxes;
using RalreLia.Wpf.ViewModel.Tasks;
using RalreLia.Wpf.ViewModel.UserMigrations;
using Newtonsoft.Json;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.AutoSuggestBox;
using Application = System.Windows.Application;
using TextBlock = System.Windows.Controls.TextBlock;

namespace RalreLia.Wpf.ViewModel
{
    public class MainViewModel : ObservableObject
    {
        private bool _isLoggedIn;
        private ProjectSettings _projectConfig;
        private List<DataminingReportDescription> _navFavDmrReports;
        private List<ProjectMembership> _projectMemberships;
        private string _mainWindowTitle = "RalreLia";
        private NewItemWindow _newTaskWindow;
        private GlobalSearchWindow _globalSearchWindow;
        /// <summary>
        /// Static, so it is shared by every instance, and each constructor adds its own Tick
        /// handler. It works as a debounce: every user keystroke stops and restarts it, so a search
        /// runs only after one second with no typing.
        /// </summary>
        private static DispatcherTimer _globalSearchTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
        private ICollectionView _globalSearchResult;
        private string _globalSearchText;
        /// <summary>
        /// GlobalSearchResult is a view built over this exact list instance in WireCommands.
        /// RunGlobalSearchTask therefore clears and refills it in place rather than assigning a new
        /// list.
        /// </summary>
        private List<GlobalSearchViewDto> _realGlobalSearchResults = new List<GlobalSearchViewDto>();
        private bool _isGlobalSearchOpen;
        private Style _toastIconStyle;

        /// <summary>
        /// Busy flags keyed by area name. Only "Main" is created here, and LoginEventAsync indexes
        /// it directly.
        /// </summary>
        public Dictionary<string, ObservableIsBusy> IsBusy { get; set; }

        public Api.Api Api { get; set; }

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set { SetProperty(ref _isLoggedIn, value); }
        }

        public ProjectSettings ProjectConfig
        {
            get { return _projectConfig; }
            // Besides notifying, the setter copies the configuration and its project id into the
            // static Session. The value must not be null, because its Project is read straight
            // away.
            set
            {
                SetProperty(ref _projectConfig, value);
                Session.Config = _projectConfig;
                Session.ProjectId = _projectConfig.Project.ProjectId;
            }
        }

        public List<DataminingReportDescription> NavFavDmrReports
        {
            get { return _navFavDmrReports; }
            set { SetProperty(ref _navFavDmrReports, value); }
        }

        public List<ProjectMembership> ProjectMemberships { get => _projectMemberships; set => SetProperty(ref _projectMemberships, value); }

        public string MainWindowTitle
        {
            get => _mainWindowTitle;
            set => SetProperty(ref _mainWindowTitle, value);
        }

        public MainViewModel()
        {
            IsBusy = new Dictionary<string, ObservableIsBusy>() {
                { "Main", new ObservableIsBusy { IsBusy = false } }
            };


            // In the designer nothing below runs, so Api, logging, the search timer handler and
            // all commands stay unset.
            if (DesignMode.IsInDesignMode)
                return;

            Api = new Api.Api();
            Api.BadRequestReceived += Api_BadRequestReceived;


            var logFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // One log file per month, named by the full month name and four-digit year, under the
            // roaming RalreLia folder.
            var logPath = $@"{logFolderPath}\RalreLia\Logs\{DateTime.Now:MMMM-yyyy}.log";


            // If the preferences cannot be read, for any reason, logging falls back to exceptions
            // only, with request and call logging off.
            try
            {
                var prefs = UserPrefsFactory.ReadPrefs();
                Api.StartLogging(logPath, prefs.Logging.LogException, prefs.Logging.LogRequest, prefs.Logging.LogRequestContent, prefs.Logging.LogFunctionCall);
            }
            catch
            {
                Api.StartLogging(logPath, true, false, false, false);
            }





            _globalSearchTimer.Tick += GlobalSearchTimer_Tick;
            WireCommands();
        }

        /// <summary>
        /// Bad-request notices from the API are sent through the messenger as ordinary messages.
        /// They reach NotificationReceived through the MsMessage registration in WireCommands.
        /// </summary>
        private void Api_BadRequestReceived(object sender, BadRequestMsMessageArgs e)
        {
            WeakReferenceMessenger.Default.Send(e.MsMessage);
        }

        /// <summary>
        /// Registrations use the weak messenger, which passes the recipient in as r. The handlers
        /// therefore call through r and never capture this.
        /// </summary>
        private void WireCommands()
        {
            WeakReferenceMessenger.Default.Register<MainViewModel, MsMessage>(this, (r, m) => r.NotificationReceived(m));

            WeakReferenceMessenger.Default.Register<MainViewModel, LoginEvent>(this, (r, m) => r.LoginEventAsync(m));
            WeakReferenceMessenger.Default.Register<MainViewModel, OpenDetailsWindowMsg>(this, (r, m) => r.OpenGlobalDetailsWindow(m));
            WeakReferenceMessenger.Default.Register<MainViewModel, OpenDetailsWindowsMsg>(this, (r, m) => r.OpenGlobalDetailsWindow(m));

            WeakReferenceMessenger.Default.Register<MainViewModel, NewLinkedTaskMsg>(this, (r, m) => r.NewLinkedTaskWindow(m));

            WeakReferenceMessenger.Default.Register<MainViewModel, CmdLineArgMsg>(this, (r, m) => r.NewCmdLineArgMsg(m));

            WeakReferenceMessenger.Default.Register<MainViewModel, RunDataMiningReportMessage>(this, (r, m) => r.RunDataminingReport(m));


            NavToUserAccountPageCommand = new RelayCommand(NavToUserAccountPage);
            GlobalSearchPopupCommand = new RelayCommand(GlobalSearchPopup);



            ToggleNotificationsAreaCommand = new RelayCommand(ToggleNotificationsArea);
            ClearNotificationsAreaCommand = new RelayCommand(ClearNotificationsArea);
            ViewNotificationDetailsCommand = new RelayCommand<MsMessage>(ViewNotificationDetails);

            PopOutInstanceDetailsCommand = new RelayCommand<IInstanceModuleProjectId>(PopOutInstanceDetails);

            GlobalSearchTextChangedCommand = new RelayCommand<object>(GlobalSearchTextChanged);
            GlobalSearchQuerySubmittedCommand = new RelayCommand<object>(GlobalSearchQuerySubmitted);
            // The search view is grouped by module, so suggestions show under one heading per
            // module.
            GlobalSearchResult = CollectionViewSource.GetDefaultView(RealGlobalSearchResults);
            GlobalSearchResult.GroupDescriptions.Add(new PropertyGroupDescription(nameof(GlobalSearchViewDto.Module)));
        }




        /// <summary>
        /// Runs as async void from the messenger. On logout only IsLoggedIn changes. On login the
        /// steps run in order: update check first, then the project configuration, which sets
        /// Session, before anything that depends on it, then the pending shortcut, then the
        /// background jobs.
        /// </summary>
        private async void LoginEventAsync(LoginEvent loginEvent)
        {
            IsLoggedIn = loginEvent.IsLoggedIn;
            if (loginEvent.IsLoggedIn == false)
                return;



            IsBusy["Main"].IsBusy = true;

            // The first update check is awaited before the periodic timer starts. _checkForUpdates
            // is 3, so later checks run every three minutes.
            await OnCheckForUpdatesTickTask();

            CheckForUpdatesTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(_checkForUpdates) };
            CheckForUpdatesTimer.Tick += OnCheckForUpdatesTick;
            CheckForUpdatesTimer.Start();

            ProjectConfig = await Api.Project.GetProjectConfigAsync();

            // A failure to load favourite reports is ignored, and NavFavDmrReports keeps its
            // earlier value, which is null on first login.
            try
            {
                NavFavDmrReports = await Api.Reporting.ListFavoriteDataminingReportsAsync();
            }
            catch
            {

            }


            ProjectMemberships = Api.User.ProjectMembership;


            MainWindowTitle = $"{ProjectConfig.Project.ProjectName} - RalreLia v{ApiVersion.MsVersion}";
            // When the client and server versions differ, the title is replaced with a mismatch
            // warning that shows both versions.
            if (ApiVersion.MsVersion != Api.User.ServerVersion)
            {
                MainWindowTitle = $"{ProjectConfig.Project.ProjectName} - WARNING - RalreLia Client / Server Version mismatch. Client Ver: v{ApiVersion.MsVersion}. Server Ver: {Api.User.ServerVersion}";
            }

            // With no shortcut, module 0 is sent in ConfigLoaded.
            var moduleType = loginEvent.ShortcutProvided?.ModuleId ?? 0; ;
            WeakReferenceMessenger.Default.Send(new ConfigLoaded(true, moduleType));



            // A waiting command-line file, if one is set, takes precedence over this shortcut
            // inside ParseCmdLineArgFile.
            ParseCmdLineArgFile(loginEvent.ShortcutProvided);

            IsBusy["Main"].IsBusy = false;

            // The first message check passes false for includeDelivered; timer ticks pass true.
            _ = OnCheckForMessagesTickTask(false).FireAndForgetSafeAsync();

            var random = new Random();
            // Random.Next excludes its upper bound, so the interval is 60 to 89 seconds.
            var randomSeconds = random.Next(60, 90); //between 1min and 1.5 mins
            CheckMessagesTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(randomSeconds) };
            CheckMessagesTimer.Tick += OnCheckForMessagesTick;
            CheckMessagesTimer.Start();


            _ = LicenseChecks().FireAndForgetSafeAsync();

            _ = AceSync().FireAndForgetSafeAsync();
        }


        #region PopOutInstanceDetails
        public RelayCommand<IInstanceModuleProjectId> PopOutInstanceDetailsCommand { get; set; }

        /// <summary>
        /// Instances from another project are refused with an error message. Otherwise the window
        /// opens at offset 0 with no callback.
        /// </summary>
        private void PopOutInstanceDetails(IInstanceModuleProjectId instance)
        {
            if (instance.ProjectId != Api.ProjectId)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("Can't launch details of item in a different project", "Can't launch details of item in a different project", MsMessageStatus.Error));
                return;
            }

            OpenGlobalDetailsWindow(instance.ModuleId, instance.Id, 0, null);
        }

        #endregion

        private void RunDataminingReport(RunDataMiningReportMessage reportMsg)
        {
            _ = RunDataminingReportTask(reportMsg.ReportId).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// The report is fetched by id, and its description's module id picks the report window
        /// type. The window is shown before the report is loaded into it.
        /// </summary>
        private async Task RunDataminingReportTask(int reportId)
        {
            var report = await Api.Reporting.GetDataminingReportAsync(reportId);
            var reportWindow = new DataMiningReportWindow((ModuleType)report.ReportDescription.ModuleId);
            reportWindow.Show();
            reportWindow.LoadReport(report);
        }



        #region NavToUserAccountPage
        public RelayCommand NavToUserAccountPageCommand { get; private set; }

        private void NavToUserAccountPage()
        {
            WeakReferenceMessenger.Default.Send(new NavigateToPage("MyPreferencesView"));
        }
        #endregion

        #region GlobalDetailsWindow



        private void OpenGlobalDetailsWindow(OpenDetailsWindowMsg msg)
        {
            OpenGlobalDetailsWindow(msg.ModuleId, msg.InstanceId, 0, msg.CallBackId);
        }

        /// <summary>
        /// Windows cascade 25 pixels right and down per instance. For three ids the offsets are 0,
        /// 25 and 50.
        /// </summary>
        private void OpenGlobalDetailsWindow(OpenDetailsWindowsMsg msg)
        {
            var windowOffset = 0;
            foreach (var instance in msg.InstanceIds)
            {
                OpenGlobalDetailsWindow(msg.ModuleId, instance, windowOffset, msg.CallBackId);
                windowOffset += 25;
            }
        }


        /// <summary>
        /// Builds a details window for one module instance. The header binds InstanceId and
        /// InstanceDetails.ItemName on the window's DataContext, which is the details view model
        /// set below. The doubled braces survive as {0} and {1}, so project "Alpha", plural
        /// "Devices", id 12 and name "PC1" give "Alpha - Devices - #12: PC1". The same
        /// multi-binding is handed to ProjectWindowBase.
        /// </summary>
        private void OpenGlobalDetailsWindow(int moduleId, int instanceId, int offsetloc, Guid? callbackId)
        {
            var header = new DetailsWindowHeader(moduleId, instanceId)
            {
                Foreground = new SolidColorBrush(Colors.White),
                Background = new SolidColorBrush(Colors.Transparent)
            };
            var headerIdBinding = new Binding("InstanceId");
            var headerNameBinding = new Binding("InstanceDetails.ItemName");
            var moduleSettings = ProjectConfig.Project.GetModuleSettings((ModuleType)moduleId);
            var headerMultiBinding = new MultiBinding();
            headerMultiBinding.Bindings.Add(headerIdBinding);
            headerMultiBinding.Bindings.Add(headerNameBinding);
            headerMultiBinding.StringFormat = $"{ProjectConfig.Project.ProjectName} - {moduleSettings.PluralName} - #{{0}}: {{1}}";
            header.SetBinding(DetailsWindowHeader.HeaderTextProperty, headerMultiBinding);


            var detailsWindow = new ProjectWindowBase(headerMultiBinding, callbackId);


            // Each module gets its own view and view model, linked back to the window through its
            // WindowId. Tasks and Contacts take the id through their constructors; the others take
            // it through ClientWindowId. A module without a case throws ArgumentException.
            switch ((ModuleType)moduleId)
            {
                case ModuleType.Applications:
                    detailsWindow.Content = new ApplicationDetailsView();
                    detailsWindow.DataContext = new ApplicationDetailsViewModel(instanceId) { ClientWindowId = detailsWindow.WindowId };
                    break;
                case ModuleType.UserMigrations:
                    detailsWindow.Content = new UserMigrationDetailsView();
                    detailsWindow.DataContext = new UserMigrationDetailsViewModel(instanceId) { ClientWindowId = detailsWindow.WindowId };
                    break;
                case ModuleType.Devices:
                    detailsWindow.Content = new DeviceDetailsView();
                    detailsWindow.DataContext = new DeviceDetailsViewModel(instanceId) { ClientWindowId = detailsWindow.WindowId };
                    break;
                case ModuleType.Mailboxes:
                    detailsWindow.Content = new MailboxDetailsView();
                    detailsWindow.DataContext = new MailboxDetailsViewModel(instanceId) { ClientWindowId = detailsWindow.WindowId };
                    break;
                case ModuleType.BespokeModule:
                    detailsWindow.Content = new BespokeDetailsView();
                    detailsWindow.DataContext = new BespokeDetailsViewModel(instanceId) { ClientWindowId = detailsWindow.WindowId };
                    break;
                case ModuleType.DeploymentUnits:
                    detailsWindow.Content = new DeploymentUnitDetailsView();
                    detailsWindow.DataContext = new DeploymentUnitDetailsViewModel(instanceId) { ClientWindowId = detailsWindow.WindowId };
                    break;
                case ModuleType.Defects:
                    detailsWindow.Content = new DefectDetailsView();
                    detailsWindow.DataContext = new DefectDetailsViewModel(instanceId) { ClientWindowId = detailsWindow.WindowId };
                    break;
                case ModuleType.Tasks:
                    detailsWindow.Content = new TaskDetailsView();
                    detailsWindow.DataContext = new TaskDetailsViewModel(instanceId, detailsWindow.WindowId);
                    break;
                case ModuleType.Contacts:
                    detailsWindow.Content = new ContactDetailsView();
                    detailsWindow.DataContext = new ContactDetailsViewModel(instanceId, true, detailsWindow.WindowId);
                    break;
                default:
                    throw new ArgumentException($"No Details window found for Module Type: {moduleId}");
            }

            // The window is sized to 80% of the main window, with a 500 by 500 minimum. This is
            // skipped when there is no main window.
            if (Application.Current.MainWindow != null)
            {
                detailsWindow.Height = Application.Current.MainWindow.ActualHeight * 0.8;
                detailsWindow.Width = Application.Current.MainWindow.ActualWidth * 0.8;
                detailsWindow.MinHeight = 500;
                detailsWindow.MinWidth = 500;
            }



            detailsWindow.Header = header;
            detailsWindow.Show();



            // The offset is added after Show, so it shifts the window from wherever it was placed
            // when shown.
            detailsWindow.Left += offsetloc;
            detailsWindow.Top += offsetloc;

        }

        #endregion



        /// <summary>
        /// One new-task window is created on first use and reused afterwards, so the Closed handler
        /// is attached only once. Reset clears the previous entry, and StateObj carries the request
        /// through to NewTaskWindowOnClosed.
        /// </summary>
        private void NewLinkedTaskWindow(NewLinkedTaskMsg msg)
        {
            if (_newTaskWindow == null)
            {
                _newTaskWindow = new NewItemWindow(ProjectConfig, ModuleType.Tasks);
                _newTaskWindow.Closed += NewTaskWindowOnClosed;
            }

            _newTaskWindow.Reset();
            _newTaskWindow.StateObj = msg;
            if (_newTaskWindow.IsEnabled)
                _newTaskWindow.ShowDialog();
        }

        /// <summary>
        /// Runs only when the dialog result is true. The typed values are read into a new task, and
        /// the linked module and instance ids are taken from the request stored in StateObj. A
        /// create failure sends its exception text as an error message, and no success message
        /// follows.
        /// </summary>
        private async void NewTaskWindowOnClosed(object sender, WindowClosedEventArgs e)
        {
            if (!_newTaskWindow.DialogResult.HasValue || !_newTaskWindow.DialogResult.Value)
                return;



            var newAppFromView = _newTaskWindow.GetItemItemDto<RalreLia.Shared.Modules.Tasks.NewTask>(new RalreLia.Shared.Modules.Tasks.NewTask());
            var taskView = _newTaskWindow.StateObj as NewLinkedTaskMsg;
            if (taskView != null)
            {
                newAppFromView.LinkedModuleId = taskView.ModuleId;
                newAppFromView.LinkedInstanceIds = taskView.InstanceIds;
                try
                {
                    await Api.Tasks.Crud.CreateAsync(newAppFromView);
                }
                catch (Exception ex)
                {
                    WeakReferenceMessenger.Default.Send(new MsMessage(ex.Message, MsMessageStatus.Error));
                    return;
                }
                WeakReferenceMessenger.Default.Send(new MsMessage("New Task Created", MsMessageStatus.Success));
            }
            else
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("New Task Failed: #52498", MsMessageStatus.Error));
            }
        }

        #region GlobalSearchPopup


        public RelayCommand GlobalSearchPopupCommand { get; set; }
        /// <summary>
        /// The search window is created once and reused. A details window opens only when the
        /// dialog returns true, using the module and id of the selected item.
        /// </summary>
        public void GlobalSearchPopup()
        {
            if (_globalSearchWindow == null)
            {
                _globalSearchWindow = new GlobalSearchWindow();
            }

            _globalSearchWindow.Reset();
            if (_globalSearchWindow.ShowDialog() != true)
            {
                return;
            }

            OpenGlobalDetailsWindow(_globalSearchWindow.GetSelectedItem().ModuleId, _globalSearchWindow.GetSelectedItem().Id, 0, null);

        }

        #endregion

        #region GlobalSearch

        /// <summary>
        /// Stopping first makes the debounce timer fire only once for each burst of typing.
        /// </summary>
        private void GlobalSearchTimer_Tick(object sender, EventArgs e)
        {
            _globalSearchTimer.Stop();
            RunGlobalSearchTask();
        }

        public List<GlobalSearchViewDto> RealGlobalSearchResults
        {
            get => _realGlobalSearchResults;
            set => SetProperty(ref _realGlobalSearchResults, value);
        }

        public ICollectionView GlobalSearchResult
        {
            get { return _globalSearchResult; }
            set { SetProperty(ref _globalSearchResult, value); }
        }



        public string GlobalSearchText
        {
            get { return _globalSearchText; }
            set { SetProperty(ref _globalSearchText, value); }
        }

        public bool IsGlobalSearchOpen
        {
            get => _isGlobalSearchOpen;
            set => SetProperty(ref _isGlobalSearchOpen, value);
        }

        #region GlobalSearchTextChanged


        public RelayCommand<object> GlobalSearchTextChangedCommand { get; private set; }

        /// <summary>
        /// Only typed input restarts the debounce. Text changes made for any other reason start no
        /// search. The argument must be Telerik's AutoSuggestBox TextChangedEventArgs, or the cast
        /// throws.
        /// </summary>
        public void GlobalSearchTextChanged(object eventArgs)
        {
            var textChanged = (Telerik.Windows.Controls.AutoSuggestBox.TextChangedEventArgs)eventArgs;
            if (textChanged.Reason == TextChangeReason.UserInput)
            {
                _globalSearchTimer.Stop();
                _globalSearchTimer.Start();
            }
        }

        /// <summary>
        /// Text that is null or shorter than three characters skips the API call, leaving an empty
        /// result list. For example, "ab" reopens the popup with nothing in it.
        /// </summary>
        private async void RunGlobalSearchTask()
        {
            RealGlobalSearchResults.Clear();
            if (_globalSearchText?.Length >= 3)
            {
                var results = await Api.Common.GlobalSearchAsync(_globalSearchText);
                //did user type in AutoSuggest more since
                if (_globalSearchText != results.SearchText)
                    return;


                // Cleared again because another search run may have filled the list while this one
                // awaited.
                RealGlobalSearchResults.Clear();
                RealGlobalSearchResults.AddRange(results.Results);
            }


            // The underlying List raises no change events, so the view must be refreshed by hand.
            // Setting the flag to false and then true forces a change notification, which reopens
            // the popup even when it was already open.
            GlobalSearchResult.Refresh();
            IsGlobalSearchOpen = false;
            IsGlobalSearchOpen = true;
        }



        #endregion

        #region GlobalSearchQuerySubmitted
        public RelayCommand<object> GlobalSearchQuerySubmittedCommand { get; private set; }

        /// <summary>
        /// Only a chosen suggestion opens details. Submitting plain text does nothing.
        /// </summary>
        public void GlobalSearchQuerySubmitted(object eventArgs)
        {
            var querySubmitted = (QuerySubmittedEventArgs)eventArgs;
            if (querySubmitted.Suggestion is GlobalSearchViewDto gsvd)
            {
                OpenGlobalDetailsWindow(gsvd.ModuleId, gsvd.Id, 0, null);
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Path to a shortcut file received before or after login. It is kept, not cleared, after
        /// parsing.
        /// </summary>
        public string WaitingCmdLineArgFile { get; set; }

        /// <summary>
        /// Before login only the path is stored; LoginEventAsync parses it once the project is
        /// loaded.
        /// </summary>
        private void NewCmdLineArgMsg(CmdLineArgMsg msg)
        {
            WaitingCmdLineArgFile = msg.FileName;
            if (IsLoggedIn == false)
                return;

            ParseCmdLineArgFile(null);

        }


        /// <summary>
        /// Whole-body try: any failure here is logged and ignored, whether from reading the file,
        /// parsing the JSON or building the server URI.
        /// </summary>
        public void ParseCmdLineArgFile(MsShortcutFileFormat shortcutFile)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(WaitingCmdLineArgFile))
                {
                    // When a waiting file exists and deserialises, it replaces the shortcut that
                    // was passed in.
                    var file = JsonConvert.DeserializeObject<MsShortcutFileFormat>(File.ReadAllText(WaitingCmdLineArgFile));
                    if (file != null)
                        shortcutFile = file;
                }



                if (shortcutFile == null)
                    return;

                var clientServerUri = new Uri(Api.BaseUrl);
                var linkServerUri = new Uri(shortcutFile.ServerUrl);

                // Compares host and port only, ignoring case, with default ports filled in. So
                // "https" URLs differing only in host letter case, or in an explicit 443, compare
                // as 0, meaning the same server.
                var compareUriResult = Uri.Compare(clientServerUri, linkServerUri, UriComponents.HostAndPort, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase);
                // A shortcut with no project but for another server is handed to a new client
                // process through the -Shortcut argument.
                if (shortcutFile.ProjectId == 0 && compareUriResult != 0)
                {
                    var processStart = new ProcessStartInfo
                    {
                        FileName = TaskUtilities.GetRalreLiaExePath(),
                        UseShellExecute = true,
                        Verb = "open",
                        Arguments = $"-Shortcut \"{WaitingCmdLineArgFile}\""
                    };
                    Process.Start(processStart);
                    return;
                }

                // A shortcut with a project also goes to a new process when either the server or
                // the current project differs. Only links for this server and this project fall
                // through to be opened here.
                if (shortcutFile.ProjectId != 0)
                {
                    if (compareUriResult != 0 || Api.ProjectId.Equals(shortcutFile.ProjectId) == false)
                    {
                        //open in new window
                        var processStart = new ProcessStartInfo
                        {
                            FileName = TaskUtilities.GetRalreLiaExePath(),
                            UseShellExecute = true,
                            Verb = "open",
                            Arguments = $"-Shortcut \"{WaitingCmdLineArgFile}\""
                        };
                        Process.Start(processStart);
                        return;
                    }
                }




                // An embedded report takes precedence over a module and instance pair, and both
                // ids must be positive. Window creation is marshalled onto the UI thread with
                // Dispatcher.Invoke.
                if (shortcutFile.DataMiningReport != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var reportWindow = new DataMiningReportWindow((ModuleType)shortcutFile.DataMiningReport.TopTier.ModuleId, shortcutFile.DataMiningReport.DataSource.ExplicitIds);
                        reportWindow.Show();
                        reportWindow.LoadReport(shortcutFile.DataMiningReport);//if given a predetermined mining report. Dont load from server. Use the provided report.
                    });

                }
                else if (shortcutFile.ModuleId > 0 && shortcutFile.InstanceId > 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        OpenGlobalDetailsWindow(shortcutFile.ModuleId, shortcutFile.InstanceId, 0, null);
                    });

                }
            }
            catch (Exception ex)
            {
                Api.LogException(ex, "ParseCmdLineArgFile");
            }
        }


        /// <summary>
        /// Side-bar notifications, newest first, because NotificationReceived inserts at index 0.
        /// </summary>
        public ObservableCollection<MsMessage> Notifications { get => _notifications; set => SetProperty(ref _notifications, value); }
        private ObservableCollection<MsMessage> _notifications = new ObservableCollection<MsMessage>();

        public bool HasNotifications { get => _hasNotifications; set => SetProperty(ref _hasNotifications, value); }
        private bool _hasNotifications;

        /// <summary>
        /// Any assignment, opening or closing, clears the unread flag.
        /// </summary>
        public bool ShowNotificationsArea
        {
            get => _showNotificationsArea;
            set
            {
                SetProperty(ref _showNotificationsArea, value);
                HasNotifications = false;
            }
        }
        private bool _showNotificationsArea;


        /// <summary>
        /// One alert manager is used for every desktop alert this view model shows.
        /// </summary>
        private readonly RadDesktopAlertManager _desktopAlertManager = new RadDesktopAlertManager();
        /// <summary>
        /// Server message ids already handled. It only grows, so a repeated server message is never
        /// shown twice in a session.
        /// </summary>
        private readonly HashSet<int> _previousMessages = new HashSet<int>();

        public DispatcherTimer CheckMessagesTimer;
        /// <summary>
        /// The first check looks back seven days.
        /// </summary>
        private DateTime _lastMessageCheckTime = DateTime.Now.AddDays(-7);


        private void OnCheckForMessagesTick(object sender, EventArgs e)
        {
            _ = OnCheckForMessagesTickTask(true).FireAndForgetSafeAsync();
        }

        /// <summary>
        /// The check time advances to the server's current time only after a successful call. A
        /// failure is ignored and leaves the time unchanged, so the next tick asks for the same
        /// period again.
        /// </summary>
        private async Task OnCheckForMessagesTickTask(bool includeDelivered)
        {
            try
            {
                NotificationsReceived(await Api.Project.Accounts.CheckMessagesAsync(includeDelivered, _lastMessageCheckTime));
                _lastMessageCheckTime = Api.Time.GetServerTimeNow();
            }
            catch
            {

            }
        }



        #region ClearNotifications


        /// <summary>
        /// Clears the side-bar list only. The seen-id set is kept, so cleared messages do not come
        /// back.
        /// </summary>
        public RelayCommand ClearNotificationsAreaCommand { get; private set; }

        private void ClearNotificationsArea()
        {
            Notifications.Clear();
        }
        #endregion

        #region ToggleNotifications


        public RelayCommand ToggleNotificationsAreaCommand { get; private set; }

        private void ToggleNotificationsArea()
        {
            ShowNotificationsArea = !ShowNotificationsArea;
        }
        #endregion

        #region ViewNotificationDetails


        public RelayCommand<MsMessage> ViewNotificationDetailsCommand { get; private set; }

        private void ViewNotificationDetails(RalreLia.Shared.Project.MsMessage msg)
        {
            if (msg.ProjectId != Api.ProjectId)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("Can't launch details of item in a different project", "Can't launch details of item in a different project", MsMessageStatus.Error));
                return;
            }

            if (msg.ModuleId == null)
                return;

            OpenGlobalDetailsWindow(msg.ModuleId.Value, msg.InstanceId, 0, null);
        }

        #endregion

        /// <summary>
        /// Up to three messages are each highlighted and sent through the messenger, arriving at
        /// NotificationReceived via the registration. Larger batches are sorted oldest first and
        /// handled directly, so the newest ends up on top of the side bar. These keep their own
        /// Highlight setting, and one summary toast replaces individual ones. For example, five
        /// messages with two already seen give "3 New Notifications Received".
        /// </summary>
        private void NotificationsReceived(List<MsMessage> msgs)
        {
            if (msgs == null || msgs.Count == 0)
                return;

            if (msgs.Count <= 3)
            {
                foreach (var m in msgs)
                {
                    m.Highlight = true;
                    WeakReferenceMessenger.Default.Send(m);
                }
                return;
            }


            msgs = msgs.OrderBy(x => x.TimeStamp).ToList();

            var newCount = 0;
            foreach (var m in msgs)
            {
                // Messages without a server id are never treated as seen, and are always counted.
                if (m.ServerMessageId != null)
                {
                    if (_previousMessages.Contains(m.ServerMessageId.Value))
                    {
                        continue;//exists, so skip
                    }
                }
                NotificationReceived(m);
                newCount++;
            }


            if (newCount > 0)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage($"{newCount} New Notifications Received", MsMessageStatus.Success) { Highlight = true, AddToSideBar = false });
            }
        }

        /// <summary>
        /// Messages with a server id are recorded on first sight and ignored afterwards. Messages
        /// without one always pass.
        /// </summary>
        private void NotificationReceived(MsMessage msg)
        {
            if (msg.ServerMessageId != null)
            {
                if (_previousMessages.Contains(msg.ServerMessageId.Value))
                    return;

                _previousMessages.Add(msg.ServerMessageId.Value);
            }

            if (msg.AddToSideBar)
            {
                Notifications.Insert(0, msg);
            }

            if (msg.Highlight)
            {
                HasNotifications = true;

                // The icon style is looked up in application resources once and cached.
                if (_toastIconStyle == null)
                {
                    _toastIconStyle = Application.Current.Resources["ToastIconStyle"] as Style;
                }


                // Two-row toast body: the wrapped message text fills the first row, and the small
                // footer sits in the auto-height second row.
                var rootGrid = new Grid();
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var contentText = new TextBlock()
                {
                    Text = msg.Content,
                    TextWrapping = TextWrapping.WrapWithOverflow,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    FontSize = 12
                };
                Grid.SetRow(contentText, 0);

                var poweredByText = new TextBlock()
                {
                    Text = "Powered By RalreLia",
                    HorizontalAlignment = HorizontalAlignment.Right,
                    FontStyle = FontStyles.Italic,
                    FontWeight = FontWeights.SemiBold,
                    FontSize = 8,
                };
                Grid.SetRow(poweredByText, 1);

                rootGrid.Children.Add(contentText);
                rootGrid.Children.Add(poweredByText);


                // The icon is a text glyph coloured from the message's hex colour. The alert stays
                // for 7000 ms, can be closed by hand and is kept out of the task switcher.
                var alert = new RadDesktopAlert
                {
                    Header = msg.Header,
                    Content = rootGrid,
                    Icon = new TextBlock
                    {
                        Text = msg.FontIcon,
                        Style = _toastIconStyle,
                        Foreground = (Brush)new BrushConverter().ConvertFrom(msg.GetColorHex())
                    },
                    IconColumnWidth = 48,
                    IconMargin = new Thickness(5),
                    ShowDuration = 7000,
                    ShowCloseButton = true,
                    ShowInTaskSwitcher = false
                };
                alert.Click += Alert_Click;
                alert.Closed += Alert_Closed;


                _desktopAlertManager.ShowAlert(alert, true);
            }


            // At 51 entries the item at index 40 is removed, bringing the count back to 50. One
            // item goes per call, and entries at indexes 41 to 50 are kept.
            if (Notifications.Count > 50)
            {
                Notifications.RemoveAt(40);
            }
        }

        /// <summary>
        /// Clicking a toast brings the main window forward and opens the notifications area.
        /// </summary>
        private void Alert_Click(object sender, RadRoutedEventArgs e)
        {
            Application.Current.MainWindow?.Activate();
            ShowNotificationsArea = true;
        }

        /// <summary>
        /// Unhooks both handlers once the alert closes, so the alert no longer references this view
        /// model.
        /// </summary>
        private void Alert_Closed(object sender, RadRoutedEventArgs e)
        {
            ((RadDesktopAlert)sender).Click -= Alert_Click;
            ((RadDesktopAlert)sender).Closed -= Alert_Closed;
        }


        public DispatcherTimer CheckForUpdatesTimer;
        private readonly int _checkForUpdates = 3;

        private void OnCheckForUpdatesTick(object sender, EventArgs e)
        {
            _ = OnCheckForUpdatesTickTask().FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Skipped entirely when the client policy turns update checks off. The restart warning and
        /// restart run only after CheckForUpdates reports an update that was downloaded and
        /// applied.
        /// </summary>
        private async Task OnCheckForUpdatesTickTask()
        {
            if (ClientPolicy.UpdateCheck == false)
                return;

            var newVersionDetected = await CheckForUpdates();
            if (newVersionDetected == false)
                return;


            ConfirmWindow.ShowRestartWarning();
            RestartClient.Restart();
        }

        /// <summary>
        /// The update feed is the API base URL followed by "/0/Update". Velopack returns null when
        /// no newer version exists. Otherwise the user is told, the update is downloaded and it is
        /// applied with a restart. Any exception is logged and gives false, so a failed check never
        /// leads to a restart.
        /// </summary>
        private async Task<bool> CheckForUpdates()
        {
            var updateUrl = $"{Api.BaseUrl}/0/Update";
            try
            {
                var mgr = new Velopack.UpdateManager(updateUrl);
                var newVersion = await mgr.CheckForUpdatesAsync();
                if (newVersion == null) 
                    return false;

                WeakReferenceMessenger.Default.Send(new MsMessage("An update to RalreLia is available and will install automatically", MsMessageStatus.Success));

                await mgr.DownloadUpdatesAsync(newVersion, cancelToken: default);
                mgr.ApplyUpdatesAndRestart(newVersion);
                return true;

            }
            catch (Exception ee)
            {
                Api.LogException(ee, $"CheckForUpdates - {updateUrl}");
            }

            return false;
        }


        /// <summary>
        /// Random.Next(1, 5) returns 1 to 4, so the licence-server sync runs on about one login in
        /// four, and its failures are ignored. The licence check after it has no try, so its errors
        /// reach the fire-and-forget wrapper.
        /// </summary>
        private async Task LicenseChecks()
        {
            try
            {
                if (new Random().Next(1, 5) == 3)
                {
                    await Api.Project.Admin.SyncWithLicenseServer();
                }
            }
            catch (Exception)
            {

            }




            var result = await Api.Project.Admin.CheckLicenseAsync();


            // The account named RalreLia is never asked to accept the licence.
            if (!Api.User.UserName.Equals("RalreLia", StringComparison.OrdinalIgnoreCase))
            {
                // The licence counts as accepted only when Tag is a boolean true. Otherwise a
                // modal prompt appears: accepting records it on the server, and any other result
                // ends the process with exit code 0.
                if ((result.Tag is bool licenseAccepted) == false || licenseAccepted == false)
                {
                    var licenseAcceptanceWindow = new LicenseAcceptPopup();
                    var windowResult = licenseAcceptanceWindow.ShowDialog();
                    if (windowResult == true)
                    {
                        await Api.Project.Admin.AcceptLicenseAsync();
                    }
                    else
                    {
                        Environment.Exit(0);
                    }
                }
            }

            // The check result is broadcast for other listeners after any acceptance step.
            WeakReferenceMessenger.Default.Send(new LicenseCheckResult(result));
        }




        /// <summary>
        /// Random.Next(1, 10) returns 1 to 9, so this sync runs on about one login in nine, with
        /// false passed in. Any error is ignored.
        /// </summary>
        private async Task AceSync()
        {
            try
            {
                if (new Random().Next(1, 10) == 5)
                {
                    await Api.Applications.Rationalisation.SyncWithAppConfidenceEngineServerAsync(false);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
