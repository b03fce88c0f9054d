/*
 * Backs a task details screen: it loads one task by id through the API, loads data for whichever
 * tab gains focus (details, history, surveys, related items or a custom form), and saves, creates,
 * locks, archives or deletes the task. Init must run first. It takes the API and project settings
 * from the MainViewModel in the IoC container, then builds the busy flags, the tab titles and the
 * survey service, and wires the commands. The commands' can-execute checks read the user's rights
 * and the loaded task's lock and delete flags, so each load ends with UpdateCanExecute. Writes
 * send a BroadcastItemSaveMsg or reload the task.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.History;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.BaseViewModel.Services;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.ViewModel.Tasks
{
    public class TaskDetailsViewModel : ObservableObject, IDetailsSettingsCollection
    {
        /// <summary>
        /// Keyed by "Details", "History", "Links" and "Surveys", plus one entry per custom form
        /// name added in Init; the custom form methods index it by form name, so a name not added
        /// there raises KeyNotFoundException.
        /// </summary>
        public Dictionary<string, ObservableIsBusy> IsBusy { get; set; }

        /// <summary>
        /// Id of the window to close after UpdateInstanceTask saves; when null, the task is
        /// reloaded instead.
        /// </summary>
        private int? _closeWindowIdOnSave;
        public SettingsCollection ModuleConfig { get; set; }
        public SurveyService SurveyService { get; set; }

        Api.Api _api;
        /// <summary>
        /// Fixed to Tasks; used for permission checks, the settings index, the custom form list and
        /// the service locator.
        /// </summary>
        public ModuleType Module = ModuleType.Tasks;
        public ProjectSettings ProjectConfig;

        #region Details
        private int _instanceId;
        public int InstanceId
        {
            get => _instanceId;
            set { SetProperty(ref _instanceId, value); }
        }

        TaskDetails _instanceDetails;
        public TaskDetails InstanceDetails
        {
            get { return _instanceDetails; }
            set { SetProperty(ref _instanceDetails, value);
                // Clears the unsaved-changes flag on every newly assigned task, so freshly loaded
                // data starts unmodified; the value must not be null, because the flag is read
                // right after storing it.
                InstanceDetails.HasUpdates = false;
            }
        }

        private bool _showDeploymentUnitToolbar;
        public bool ShowDeploymentUnitToolbar
        {
            get => _showDeploymentUnitToolbar;
            set => SetProperty(ref _showDeploymentUnitToolbar, value);
        }

        /// <summary>
        /// Same keys as ModuleConfig.TabDictionary; GetInstanceTask rewrites each ObservableString
        /// in place rather than replacing the dictionary.
        /// </summary>
        Dictionary<string, ObservableString> _tabDictionary;
        public Dictionary<string, ObservableString> TabDictionary
        {
            get { return _tabDictionary; }
            set { SetProperty(ref _tabDictionary, value); }
        }
        #endregion

        #region History
        public Dictionary<HistoryReportType, string> HistoryTypes { get; set; }
        HistoryReportType _activeHistory;
        /// <summary>
        /// Hides both history panels, then shows only the one matching the new type; history is
        /// refetched only while the history tab has focus.
        /// </summary>
        public HistoryReportType ActiveHistory
        {
            get => _activeHistory;
            set
            {
                SetProperty(ref _activeHistory, value);
                DetailsHistoryVisibility = Visibility.Hidden;
                CustomFormsHistoryVisibility = Visibility.Hidden;

                // Case-insensitive match, because the comparison lowercases the focused tab name.
                if (InFocusTab != null && InFocusTab.ToLower() == "tabhistory")
                {
                    GetHistory();
                }

                if (_activeHistory == HistoryReportType.Details)
                {
                    DetailsHistoryVisibility = Visibility.Visible;
                }

                if (_activeHistory == HistoryReportType.CustomForm)
                {
                    CustomFormsHistoryVisibility = Visibility.Visible;
                }
            }
        }

        Visibility _detailsHistoryVisibility;
        public Visibility DetailsHistoryVisibility
        {
            get { return _detailsHistoryVisibility; }
            set { SetProperty(ref _detailsHistoryVisibility, value); }
        }

        List<DetailsHistoryView> _detailsHistory;
        public List<DetailsHistoryView> DetailsHistory
        {
            get => _detailsHistory;
            set => SetProperty(ref _detailsHistory, value);
        }

        Visibility _customFormsHistoryVisibility;
        public Visibility CustomFormsHistoryVisibility
        {
            get { return _customFormsHistoryVisibility; }
            set { SetProperty(ref _customFormsHistoryVisibility, value); }
        }

        List<CustomFormsHistoryView> _customFormsHistory;
        public List<CustomFormsHistoryView> CustomFormsHistory
        {
            get => _customFormsHistory;
            set => SetProperty(ref _customFormsHistory, value);
        }

        NewItemWindow _newItemWindow;
        /// <summary>
        /// Default range runs from midnight seven days back to midnight tomorrow, so entries made
        /// today are included: on day D it covers D-7 00:00 up to D+1 00:00.
        /// </summary>
        DateTime? _historyStartTime = DateTime.Now.Date.AddDays(-7);
        DateTime? _historyEndTime = DateTime.Now.Date.AddDays(1);
        bool _verboseHistory;
        #endregion

        /// <summary>
        /// Prepares commands and state only; nothing loads until GetInstance(int) is called or
        /// InstanceId is set and the get command runs.
        /// </summary>
        public TaskDetailsViewModel(int? closeWindowIdOnSave = null)
        {
            Init(closeWindowIdOnSave);
        }

        /// <summary>
        /// Loads the given task right after setup, through the public GetInstance overload.
        /// </summary>
        public TaskDetailsViewModel(int taskId, int? closeWindowIdOnSave = null)
        {
            Init(closeWindowIdOnSave);
            GetInstance(taskId);
        }

        public Dictionary<string, ObservableCustomForm> CustomForms { get; set; }


        /// <summary>
        /// Pulls everything from the registered MainViewModel; the null-forgiving operator means a
        /// missing registration fails on the next line with a NullReferenceException.
        /// </summary>
        private void Init(int? closeWindowIdOnSave = null)
        {
            MainViewModel mvm = Ioc.Default.GetService<MainViewModel>()!;
            _api = mvm.Api;
            ProjectConfig = mvm.ProjectConfig;
            // Core is indexed by the enum's integer value, so the settings list must hold the
            // Tasks entry at that position.
            ModuleConfig = mvm.ProjectConfig.Core[(int)Module];
            _closeWindowIdOnSave = closeWindowIdOnSave;

            IsBusy = new Dictionary<string, ObservableIsBusy>
            {
                { "Details", new() },
                { "History", new() },
                { "Links", new() },
                { "Surveys", new() }
            };

            CustomForms = new Dictionary<string, ObservableCustomForm>();
            // Each custom form gets a form holder and a busy flag under the same name; a repeated
            // name would make Add throw ArgumentException.
            foreach (CustomFormType customForm in CustomFormTypes.GetCustomFormsByModule(Module))
            {
                CustomForms.Add(customForm.Name, new ObservableCustomForm());
                IsBusy.Add(customForm.Name, new ObservableIsBusy());
            }

            // Titles start as the configured display names; item counts are appended after each
            // load.
            TabDictionary = new Dictionary<string, ObservableString>();
            foreach (string key in ModuleConfig.TabDictionary.Keys)
            {
                TabDictionary.Add(key, new ObservableString(ModuleConfig.TabDictionary[key].DisplayName));
            }

            SurveyService = new SurveyService(_api, Module, IsBusy["Surveys"]);
            WireCommands();
        }


        /// <summary>
        /// True only when a task is loaded and it is neither locked nor deleted; the property
        /// pattern yields false for null.
        /// </summary>
        private bool IsNotLad()
        {
            return InstanceDetails is { IsLocked: false, IsDeleted: false };
        }


        private void WireCommands()
        {
            HistoryTypes = new Dictionary<HistoryReportType, string>
            {
                {HistoryReportType.Details, "Details"},
                {HistoryReportType.CustomForm, "Custom Forms"},
            };
            // Assigning through the property runs its setter, which makes the details history
            // panel visible from the start.
            ActiveHistory = HistoryReportType.Details;


            GetInstanceCommand = new RelayCommand(GetInstance, () => _api.User.CanRead(Module));
            ReloadInstanceCommand = new RelayCommand(ReloadInstance, () => _api.User.CanRead(Module));
            NewInstanceCommand = new RelayCommand(NewInstance, () => _api.User.CanCreate(Module));
            UpdateInstanceCommand = new RelayCommand(UpdateInstance, () => _api.User.CanWrite(Module) && IsNotLad());
            GetCustomFormCommand = new RelayCommand<string>(GetCustomForm, (x) => _api.User.CanRead(Module));
            ReloadCustomFormCommand = new RelayCommand<string>(ReloadCustomForm, (x) => _api.User.CanRead(Module));
            SaveCustomFormCommand = new RelayCommand<CustomFormClientUpdater>(SaveCustomForm, (x) => _api.User.CanWrite(Module) && IsNotLad());

            PopOutRelatedItemDetailsCommand = new RelayCommand<TaskLinkedItems>(PopOutLinkedItemDetails, (x) => _api.User.CanRead(Module));

            // All three commands share one handler, and the string parameter picks the action.
            // Lock is allowed unless the task is deleted. Archive needs it neither locked nor
            // deleted. Delete needs it only unlocked.
            LockInstanceCommand = new RelayCommand<string>(LockArchiveDeleteItem,
                (x) => _api.User.IsInRole(SecurityRoles.GetLockRole(Module)) &&
                       InstanceDetails != null && !InstanceDetails.IsDeleted);
            ArchiveInstanceCommand = new RelayCommand<string>(LockArchiveDeleteItem,
                (x) => _api.User.IsInRole(SecurityRoles.GetArchiveRole(Module)) && InstanceDetails != null &&
                       !InstanceDetails.IsLocked && !InstanceDetails.IsDeleted);
            DeleteInstanceCommand = new RelayCommand<string>(LockArchiveDeleteItem,
                (x) => _api.User.IsInRole(SecurityRoles.GetDeleteRole(Module)) && InstanceDetails != null &&
                       !InstanceDetails.IsLocked);

            GetTaskRelatedItemsCommand = new RelayCommand(GetTaskRelatedItems, () => _api.User.CanRead(Module));

            GetHistoryCommand = new RelayCommand(GetHistory, () => _api.User.CanRead(Module));
        }

        /// <summary>
        /// The predicates depend on InstanceDetails, which changes outside the commands, so bound
        /// buttons refresh only when this is raised.
        /// </summary>
        private void UpdateCanExecute()
        {
            UpdateInstanceCommand.NotifyCanExecuteChanged();
            LockInstanceCommand.NotifyCanExecuteChanged();
            ArchiveInstanceCommand.NotifyCanExecuteChanged();
            DeleteInstanceCommand.NotifyCanExecuteChanged();
            SaveCustomFormCommand.NotifyCanExecuteChanged();
        }


        /// <summary>
        /// Before user quits an item details page, this method
        /// is called. It will work within settings for save.
        /// </summary>
        public bool LastChanceSaveCheck()
        {
            // Leaving is allowed at once when no task is loaded or it has no pending edits.
            if (InstanceDetails is not { HasUpdates: true })
                return true;

            // The result is tri-state: null is Cancel, false is Don't Save, and true is Save, as
            // the branches below read it.
            bool? shouldContinue = ConfirmWindow.ShowWarningCancel("Unsaved Changes"
                , $"{InstanceDetails.GetTitle(ProjectConfig.Project)} has unsaved changes that will be lost."
                , "Save", "Don't Save", "Cancel", false);


            //if cancel, return false to tell UI not to complete the save action.
            if (!shouldContinue.HasValue)
            {
                return false;
            }

            // if No, return true to tell UI it is fine to leave
            if (!shouldContinue.Value)
            {
                return true;
            }

            //if wants to save, then do the save and return true
            try
            {
                // Runs the async update on the thread pool and blocks until it finishes, so the
                // bool result reflects whether the save actually succeeded.
                Task.Run(() => _api.Tasks.Crud.UpdateAsync(InstanceDetails)).GetAwaiter().GetResult();
                WeakReferenceMessenger.Default.Send(new BroadcastItemSaveMsg(ModuleType.Tasks, InstanceDetails.Id));
            }
            catch (Exception ex)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage(ex.Message, MsMessageStatus.Error));
                // On failure, the error message is shown and false keeps the user on the page with
                // the edits intact.
                return false;
            }
            return true;
        }


        #region Instance
        public RelayCommand ReloadInstanceCommand { get; set; }
        private void ReloadInstance()
        {
            // Reload and Get both run GetInstanceTask under the Details busy flag; only the label
            // passed differs.
            GetInstanceTask(true).FireAndForgetAsync(IsBusy["Details"],"Reloading Details");
        }

        public RelayCommand GetInstanceCommand { get; set; }
        private void GetInstance()
        {
            GetInstanceTask(false).FireAndForgetAsync(IsBusy["Details"],"Getting Details");
        }

        /// <summary>
        /// this method is a public method for you to use to get a instance,
        /// you can manually call this method when all necessary
        /// variables are set.
        /// It will get the Instance History if the user highlights the history tab.
        /// </summary>
        public void GetInstance(int newTaskId)
        {
            InstanceId = newTaskId;
            GetInstanceTask(false).FireAndForgetAsync(IsBusy["Details"],"Getting Details");
            // Passing true also reloads details when the details tab already has focus; other
            // focused tabs refresh their data for the new id.
            InFocusTabChangedBase(true);
        }

        protected async Task GetInstanceTask(bool isReload)
        {
            // Zero means no task is chosen; nothing is fetched and the current details stay.
            if (InstanceId == 0) return;

            InstanceDetails = await _api.Tasks.Crud.GetByIdAsync(InstanceId);

            // Each title is rebuilt from the configured name, so counts never stack across
            // reloads. For example, a tab named "Files" with three ExtraInfo entries becomes
            // "Files (3)".
            foreach (string key in ModuleConfig.TabDictionary.Keys)
            {
                string tabName = ModuleConfig.TabDictionary[key].DisplayName;
                if (InstanceDetails.ExtraInfo.ContainsKey(key))
                {
                    tabName += $" ({InstanceDetails.ExtraInfo[key].Count})";
                }

                TabDictionary[key].String = tabName;
            }
            
            // The survey service is told to be read-only when the task is locked, deleted or
            // missing.
            SurveyService.SetInstanceId(InstanceId,!IsNotLad());
            UpdateCanExecute();
        }
        #endregion

        #region TaskRelatedItems

        public RelayCommand GetTaskRelatedItemsCommand { get; set; }

        public void GetTaskRelatedItems()
        {
            GetTaskRelatedItemsTask().FireAndForgetAsync(IsBusy["Links"],"Getting Related Items");
        }

        public async Task GetTaskRelatedItemsTask()
        {
            // Fetched on demand when the related items tab gains focus or the command runs, using
            // the current InstanceId.
            TaskRelatedItems =  await _api.Tasks.Crud.GetLinkedItemsAsync(InstanceId);
        }

        List<TaskLinkedItems> _taskRelatedItems;
        public List<TaskLinkedItems> TaskRelatedItems
        {
            get => _taskRelatedItems;
            set => SetProperty(ref _taskRelatedItems, value);
        }

        public RelayCommand<TaskLinkedItems> PopOutRelatedItemDetailsCommand { get; set; } 
        public void PopOutLinkedItemDetails(TaskLinkedItems item)
        {
            // Asks a message recipient to open the linked item's window; this view model opens no
            // window itself.
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(item.ModuleId, item.InstanceId));
        }

        #endregion


        #region Updates

        /// <summary>
        /// Binding to a update Button command
        /// </summary>
        public RelayCommand UpdateInstanceCommand { get; set; }
        private void UpdateInstance()
        {
            UpdateInstanceTask().FireAndForgetAsync(IsBusy["Details"],"Updating Details");
        }

        /// <summary>
        /// alertUI only controls the success toast. Afterwards the owning window is closed by id,
        /// or the task is reloaded so the assigned details reset HasUpdates.
        /// </summary>
        protected async Task UpdateInstanceTask(bool alertUI = true)
        {
            await _api.Tasks.Crud.UpdateAsync(InstanceDetails);
            WeakReferenceMessenger.Default.Send(new BroadcastItemSaveMsg(ModuleType.Tasks, InstanceDetails.Id));

            if(alertUI)
                WeakReferenceMessenger.Default.Send(new MsMessage("Task Saved",MsMessageStatus.Success));

            //if window should close, close window, else get instance again
            if (_closeWindowIdOnSave != null)
            {
                WeakReferenceMessenger.Default.Send(new CloseWindowsMsg((int)_closeWindowIdOnSave));
            }
            else
            {
                GetInstance();
            }
        }

        /// <summary>
        /// Binding to a new item button command
        /// </summary>
        public RelayCommand NewInstanceCommand { get; set; }
        private void NewInstance()
        {
            // The dialog is created once and reused, so the Closed handler is subscribed only once
            // and fires once per close.
            if (_newItemWindow == null)
            {
                _newItemWindow = new NewItemWindow(ProjectConfig, Module);
                _newItemWindow.Closed += NewItemWindowOnClosed;
                _newItemWindow.HideOpenDetailsInNewWindowOption();
            }

            _newItemWindow.Reset(null);
            // Shown only if the window stays enabled after Reset.
            if (_newItemWindow.IsEnabled)
            {
                _newItemWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Runs when the new-item dialog closes. Exceptions from create are caught here, because an
        /// async void handler has no caller to observe them.
        /// </summary>
        private async void NewItemWindowOnClosed(object? sender, WindowClosedEventArgs e)
        {
            //If no new item, exit
            if (!_newItemWindow.DialogResult.HasValue || !_newItemWindow.DialogResult.Value)
            {
                IsBusy["Details"].IsBusy = false;
                return;
            }            

            IsBusy["Details"].IsBusy = true;

            try
            {
                NewTask dto = _newItemWindow.GetItemItemDto(new NewTask());
                TaskDetails created = await _api.Tasks.Crud.CreateAsync(dto);
                // The created task becomes this view model's instance; GetInstance(int) sets the
                // id and loads it.
                GetInstance(created.Id);
            }
            catch (Exception ex)
            {
                IsBusy["Details"].IsBusy = false;
                WeakReferenceMessenger.Default.Send(new MsMessage(ex.Message, MsMessageStatus.Error));
            }
        }

        public RelayCommand<string> LockInstanceCommand { get; set; }
        public RelayCommand<string> ArchiveInstanceCommand { get; set; }
        public RelayCommand<string> DeleteInstanceCommand { get; set; }
        
        private void LockArchiveDeleteItem(string cmd)
        {
            // Empty or unknown command strings are ignored. Parsing ignores case, so "lock" and
            // "Lock" both map to Lock.
            if (string.IsNullOrWhiteSpace(cmd))
                return;

            if (!Enum.TryParse(cmd, true, out LockArchiveDelete x))
                return;

            // Delete uses the delete-styled confirmation; every other action uses a warning,
            // titled for instance "Confirm Archive".
            bool shouldContinue = x == LockArchiveDelete.Delete
                ? ConfirmWindow.ShowDelete($"Confirm {x}"
                    , $"{x} {InstanceDetails.GetTitle(ProjectConfig.Project)}?"
                    , $"{x}")
                : ConfirmWindow.ShowWarning($"Confirm {x}"
                    , $"{x} {InstanceDetails.GetTitle(ProjectConfig.Project)}?"
                    , $"{x}");

            if (shouldContinue)
            {
                LockArchiveDeleteItems(new List<int>{InstanceId},x).FireAndForgetAsync(IsBusy["Details"],"Updating Status");
            }
        }

        /// <summary>
        /// Maps each action to the module's update service with a true or false flag. Whatever the
        /// outcome, the task is reloaded afterwards so its flags and the can-execute states match
        /// the server.
        /// </summary>
        private async Task LockArchiveDeleteItems(List<int> ids, LockArchiveDelete cmd)
        {
            switch (cmd)
            {
                case LockArchiveDelete.Lock:
                    await _api.ServiceLocator.Base(Module).Update.LockAsync(ids, true);
                    break;
                case LockArchiveDelete.Unlock:
                    await _api.ServiceLocator.Base(Module).Update.LockAsync(ids, false);
                    break;
                case LockArchiveDelete.Archive:
                    await _api.ServiceLocator.Base(Module).Update.ArchiveAsync(ids, true);
                    break;
                case LockArchiveDelete.Unarchive:
                    await _api.ServiceLocator.Base(Module).Update.ArchiveAsync(ids, false);
                    break;
                case LockArchiveDelete.Delete:
                    await _api.ServiceLocator.Base(Module).Update.DeleteAsync(ids, true,true);
                    break;
                case LockArchiveDelete.Undelete:
                    await _api.ServiceLocator.Base(Module).Update.DeleteAsync(ids, false,false);
                    break;
            }

            GetInstance();
        }

        #endregion

        #region Get History
        public RelayCommand GetHistoryCommand { get; private set; }
        private void GetHistory()
        {
            GetHistoryTask().FireAndForgetAsync(IsBusy["History"], "Getting History");
        }

        private async Task GetHistoryTask()
        {
            // Fetches only the selected history type; only the details query passes
            // VerboseHistory.
            switch (ActiveHistory)
            {
                case HistoryReportType.Details:
                    DetailsHistory = await _api.Tasks.History.GetDetailsHistoryAsync(
                        InstanceId,
                        HistoryStartTime, HistoryEndTime, VerboseHistory);
                    break;
                case HistoryReportType.CustomForm:
                    CustomFormsHistory = await _api.Tasks.History.GetCustomFormHistoryAsync(
                        InstanceId,
                        HistoryStartTime, HistoryEndTime);
                    break;
            }
        }

        /// <summary>
        /// Changing the range or the verbose flag does not refetch by itself; GetHistoryCommand or
        /// a change of tab or history type does.
        /// </summary>
        public DateTime? HistoryStartTime
        {
            get => _historyStartTime;
            set => SetProperty(ref _historyStartTime, value);
        }

        public DateTime? HistoryEndTime
        {
            get => _historyEndTime;
            set => SetProperty(ref _historyEndTime, value);
        }

        public bool VerboseHistory
        {
            get => _verboseHistory;
            set => SetProperty(ref _verboseHistory, value);
        }
        #endregion

        #region Tabs & Infocus

        string _inFocusTab;

        /// <summary>
        /// a field to see which tab is in focus
        /// </summary>
        public string InFocusTab
        {
            get => _inFocusTab;
            set
            {
                SetProperty(ref _inFocusTab, value);
                InFocusTabChangedBase();
            }
        }

        

        /// <summary>
        /// Called on every tab change. With the default false, focusing the details tab loads
        /// nothing; passing true makes the details tab reload too.
        /// </summary>
        private void InFocusTabChangedBase( bool ignoreIfIsDetailsTab = false)
        {
            if (string.IsNullOrEmpty(InFocusTab))
                return;

            switch (InFocusTab.ToLower())
            {
                case "tabdetails":
                    if(!ignoreIfIsDetailsTab) {break;}
                    GetInstance();
                    break;
                case "tabhistory":
                    GetHistory();
                    break;
                case "tabsurveys":
                    SurveyService.OnNavToSurveys();
                    break;
                case "tabrelateditems":
                    GetTaskRelatedItems();
                    break;
            }

            // After the switch, any tab name that maps to a custom form loads that form; the
            // completed name must match a key made in Init.
            if (CustomFormTypes.TryCompleteFormName(Module, InFocusTab, out string completeName))
            {
                GetCustomForm(completeName);
            }
        }
        #endregion

        #region CustomForms
        public RelayCommand<string> GetCustomFormCommand { get; set; }
        private void GetCustomForm(string customFormName)
        {
            GetCustomFormTask(customFormName).FireAndForgetAsync(IsBusy[customFormName],"Get Data");
        }

        /// <summary>
        /// Replaces the form held under this name with a fresh copy from the server for the current
        /// task.
        /// </summary>
        private async Task GetCustomFormTask(string customFormName)
        {
            CustomFormClientFull cf = await _api.ServiceLocator.Base(Module).CustomForms.GetAsync(InstanceId, customFormName);
            CustomForms[customFormName].CustomForm = cf;
        }

        public RelayCommand<string> ReloadCustomFormCommand { get; set; }
        private void ReloadCustomForm(string customFormName)
        {
            ReloadCustomFormTask(customFormName).FireAndForgetAsync(IsBusy[customFormName],"Reload Data");
        }

        /// <summary>
        /// Same fetch as GetCustomFormTask; the two differ only in the busy label their callers
        /// pass.
        /// </summary>
        private async Task ReloadCustomFormTask(string customFormName)
        {
            CustomFormClientFull cf = await _api.ServiceLocator.Base(Module).CustomForms.GetAsync(InstanceId, customFormName);
            CustomForms[customFormName].CustomForm = cf;
        }

        public RelayCommand<CustomFormClientUpdater> SaveCustomFormCommand { get; set; }

        private void SaveCustomForm(CustomFormClientUpdater clientUpdater)
        {
            SaveCustomFormTask(clientUpdater).FireAndForgetAsync(IsBusy[clientUpdater.CustomFormName],"Saving");
        }

        /// <summary>
        /// Saves the changed fields, then re-fetches the form so the UI shows the stored values. If
        /// a button field was pressed, its action runs and the form is fetched once more to show
        /// the button's effects.
        /// </summary>
        private async Task SaveCustomFormTask(CustomFormClientUpdater clientUpdater)
        {
            await _api.ServiceLocator.Base(Module).CustomForms.UpdateManyAsync(clientUpdater.Fields);
            CustomFormClientFull cf = await _api.ServiceLocator.Base(Module).CustomForms.GetAsync(InstanceId, clientUpdater.CustomFormName);
            CustomForms[clientUpdater.CustomFormName].CustomForm = cf;

            if (clientUpdater.ExecuteButtonField is not null)
            {
                await CustomFormHelper.ExecuteCustomFormButton(Module, clientUpdater.ExecuteButtonField,IsBusy[clientUpdater.CustomFormName]);
                await ReloadCustomFormTask(clientUpdater.CustomFormName);
            }
        }
        #endregion
    }
}
