/*
 * Loads the survey results of one instance for a WPF view and exposes commands to reload them,
 * lock or unlock a survey, reset its email stats and send survey emails. The constructor builds
 * every command. SetInstanceId then sets the instance and its locked/archived/deleted flag and
 * makes the buttons re-check whether they are enabled. OnNavToSurveys or the reload command
 * fetches results through the module's Surveys service, drops new-item surveys and rebuilds both
 * Surveys and SurveyCollectionView. Lock, unlock and reset calls the API first and then fetches
 * again, so the view reflects what the server now holds.
 */
using CommunityToolkit.Mvvm.Input;
using RalreLia.Api;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Providers;
using RalreLia.Wpf.View.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.ViewModel.BaseViewModel.Services
{
    /// <summary>
    /// Implements INotifyPropertyChanged so the view can bind to Surveys, SurveyCollectionView and
    /// the tab index. The warnings and email responses are shown through the AlertUI calls made on
    /// this instance.
    /// </summary>
    public class SurveyService : INotifyPropertyChanged, IAlertUI
    {
        /// <summary>
        /// Main API reference
        /// </summary>
        protected readonly Api.Api Api;

        /// <summary>
        /// Module of the instance currently loaded
        /// </summary>
        protected ModuleType Module;

        /// <summary>
        /// Global IsBusy reference
        /// </summary>
        protected ObservableIsBusy IsBusy;

        /// <summary>
        /// Singleton instance of the ScheduleSendEmailWindow
        /// </summary>
        private ScheduleSendEmailWindow _scheduleSendEmailWindow;

        /// <summary>
        /// Instance whose surveys are fetched and emailed. It stays 0 until SetInstanceId is
        /// called, so a fetch made before that asks for instance 0.
        /// </summary>
        private int _instanceId;
        /// <summary>
        /// When true, every command except reload reports that it cannot execute.
        /// </summary>
        private bool _isLockedArchivedDeleted;
        /// <summary>
        /// Backing field for the selected survey tab, kept across reloads by GetSurveysTask.
        /// </summary>
        private int _lastSelectedSurveyTabIdx;
        private ObservableCollection<SurveyResult> _surveys;
        private QueryableCollectionView _surveyCollectionView;

        public SurveyService(Api.Api api, ModuleType module, ObservableIsBusy isBusy)
        {
            Api = api;
            Module = module;
            IsBusy = isBusy;

            // Builds the commands here so the command properties are set before any view binds to
            // them.
            WireSurveysCommands();
        }

        /// <summary>
        /// Set the State of the Service
        /// </summary>
        public void SetInstanceId(int instanceId, bool isLad)
        {
            _instanceId = instanceId;
            _isLockedArchivedDeleted = isLad;
            // Does not fetch anything; surveys for the new instance appear only after
            // OnNavToSurveys or the reload command.
            CanExecuteChangedSurveysCommands();
        }

        /// <summary>
        /// Navigating to the view triggered a get surveys
        /// </summary>
        public void OnNavToSurveys()
        {
            GetSurveysTask().FireAndForgetAsync(IsBusy, "Getting Surveys");
        }

        #region Member Commands

        private void WireSurveysCommands()
        {
            // Member Commands
            ReloadSurveysCommand = new RelayCommand(ReloadSurveys, () => Api.User.CanRead(Module));
            // The CanExecute lambdas ignore their parameter; they depend only on user permission
            // and the instance flag. The ! on the method group silences the nullable mismatch with
            // RelayCommand<T>.
            ToggleSurveyLockedStatusCommand = new RelayCommand<SurveyResult>(ToggleSurveyLockedStatus!, (x) => Api.User.CanWrite(Module) && !_isLockedArchivedDeleted);
            ResetSurveyEmailStatsCommand = new RelayCommand<SurveyResult>(ResetSurveyEmailStats!, (x) => Api.User.CanWrite(Module) && !_isLockedArchivedDeleted);

            // Email Commands
            SendRequestSurveyEmailCommand = new RelayCommand<int>(SendRequestSurveyEmail, x => Api.User.CanEmail(Module) && !_isLockedArchivedDeleted);
            SendReminderSurveyEmailCommand = new RelayCommand<int>(SendReminderSurveyEmail, x => Api.User.CanEmail(Module) && !_isLockedArchivedDeleted);
            SendCompleteSurveyEmailCommand = new RelayCommand<int>(SendCompleteSurveyEmail, x => Api.User.CanEmail(Module) && !_isLockedArchivedDeleted);
            SendUpdateSurveyEmailCommand = new RelayCommand<int>(SendUpdateSurveyEmail, x => Api.User.CanEmail(Module) && !_isLockedArchivedDeleted);
            SendCancelSurveyEmailCommand = new RelayCommand<int>(SendCancelSurveyEmail, x => Api.User.CanEmail(Module) && !_isLockedArchivedDeleted);
        }

        /// <summary>
        /// Called after the instance state changes so the lock, reset and email buttons re-evaluate
        /// the permission and flag checks.
        /// </summary>
        private void CanExecuteChangedSurveysCommands()
        {
            // Reload is not notified because its check does not depend on the instance flag.
            ToggleSurveyLockedStatusCommand.NotifyCanExecuteChanged();
            ResetSurveyEmailStatsCommand.NotifyCanExecuteChanged();
            SendRequestSurveyEmailCommand.NotifyCanExecuteChanged();
            SendReminderSurveyEmailCommand.NotifyCanExecuteChanged();
            SendCompleteSurveyEmailCommand.NotifyCanExecuteChanged();
            SendUpdateSurveyEmailCommand.NotifyCanExecuteChanged();
            SendCancelSurveyEmailCommand.NotifyCanExecuteChanged();
        }

        public RelayCommand ReloadSurveysCommand { get; private set; }
        void ReloadSurveys()
        {
            GetSurveysTask().FireAndForgetAsync(IsBusy, " Getting Surveys");
        }

        public RelayCommand<SurveyResult> ToggleSurveyLockedStatusCommand { get; private set; }
        void ToggleSurveyLockedStatus(SurveyResult survey)
        {
            // Asks for the opposite of the current state. A locked survey (IsLocked true) gives
            // setLocked false, which goes down the unlock path for just this survey's own
            // instance.
            LockUnlockSurveyTask(survey.SurveyId, [survey.InstanceId], !survey.IsLocked).FireAndForgetAsync(IsBusy, "Updating Lock Status");
        }

        public RelayCommand<SurveyResult> ResetSurveyEmailStatsCommand { get; private set; }
        void ResetSurveyEmailStats(SurveyResult survey)
        {
            // Returns without any API call if the user declines the confirmation.
            if (!ConfirmWindow.ShowConfirm("Confirm Reset Email Stats", "Reset Email Stats? This can be used to prevent a reminder email being sent out.", "Reset"))
            {
                return;
            }
            ResetSurveyEmailStatsTask(survey.SurveyId, [survey.InstanceId]).FireAndForgetAsync(IsBusy, "Resetting Email Stats");
        }
        async Task ResetSurveyEmailStatsTask(int surveyId, List<int> instanceIds)
        {
            await Api.ServiceLocator.Base(Module).Surveys.ResetSurveyEmailStatsInstancesAsync(surveyId, instanceIds);
            // Fetches again so the view shows the reset stats.
            await GetSurveysTask();
        }

        async Task GetSurveysTask()
        {
            // The index is saved before Surveys and the view are replaced and written back
            // afterwards. If the binding moved it from 2 to 0, writing 2 raises a change; if it
            // stayed 2, SetField raises nothing.
            int prev = LastSelectedSurveyTabIdx;
            List<SurveyResult> surveyResults = await Api.ServiceLocator.Base(Module).Surveys.GetSurveyResultsByInstanceAsync(_instanceId);
            // Surveys flagged IsNewItemSurvey are excluded from both the collection and the view.
            Surveys = new ObservableCollection<SurveyResult>(surveyResults.Where(x => !x.IsNewItemSurvey));

            // A new view is built over each new collection rather than refreshing the old one.
            SurveyCollectionView = new QueryableCollectionView(Surveys);

            LastSelectedSurveyTabIdx = prev;
        }

        async Task LockUnlockSurveyTask(int surveyId, List<int> instanceIds, bool setLocked)
        {
            // Sets the shared busy flag directly before the lock or unlock call.
            IsBusy.IsBusy = true;

            if (setLocked)
            {
                await Api.ServiceLocator.Base(Module).Surveys.LockSurveyInstancesAsync(surveyId, instanceIds);
            }
            else
            {
                await Api.ServiceLocator.Base(Module).Surveys.UnlockSurveyInstancesAsync(surveyId, instanceIds);
            }
            // Fetches again so the lock icon reflects the server state.
            await GetSurveysTask();
        }

        async Task SendSurveyEmailTask(int surveyId, Std5EmailTypes emailType)
        {
            var survey = Surveys.FirstOrDefault(x => x.SurveyId == surveyId);
            // The lock check applies only when the id is found in the loaded list; an unknown id
            // goes straight on to the schedule dialog.
            if (survey != null && survey.IsLocked)
            {
                this.AlertUI("The Survey is locked, please unlock it before sending emails.", MsMessageStatus.Warning);
                return;
            }

            // The dialog window is created once and reused; Reset re-titles it for the chosen
            // email type on every send.
            if (_scheduleSendEmailWindow == null)
            {
                _scheduleSendEmailWindow = new ScheduleSendEmailWindow();
            }
            _scheduleSendEmailWindow.Reset($"Portal Form (Survey) Email: {emailType.ToString()}");

            var result = _scheduleSendEmailWindow.ShowDialog();
            // ShowDialog returns a nullable bool, so both false and null abort the send.
            if (result != true)
                return;

            // The schedule, spread, parsing and look-back options are read from the dialog after
            // it closes and bundled into EmailOptions.
            DateTime? scheduledDateTime = _scheduleSendEmailWindow.GetScheduleEmailDateTime();
            int spreadEmailsHours = _scheduleSendEmailWindow.GetSpreadEmailsHours();
            bool jit = _scheduleSendEmailWindow.IsJitParsing();
            int duplicationLookBack = _scheduleSendEmailWindow.GetDuplicationLookBack();

            // Sends only to the current instance and passes the email type by its enum name.
            MsMessage? response = await Api.Emails.SendSurveyEmailsAsync(Module, [_instanceId], surveyId, emailType.ToString(), new EmailOptions(scheduledDateTime, spreadEmailsHours, jit, duplicationLookBack));
            // A null response shows no alert.
            if (response != null)
            {
                this.AlertUI(response);
            }
        }

        public RelayCommand<int> SendRequestSurveyEmailCommand { get; private set; }
        private void SendRequestSurveyEmail(int surveyId)
        {
            SendSurveyEmailTask(surveyId, Std5EmailTypes.Request).FireAndForgetAsync(IsBusy, "Sending Emails");
        }

        public RelayCommand<int> SendReminderSurveyEmailCommand { get; private set; }
        private void SendReminderSurveyEmail(int surveyId)
        {
            SendSurveyEmailTask(surveyId, Std5EmailTypes.Reminder).FireAndForgetAsync(IsBusy, "Sending Emails");
        }

        public RelayCommand<int> SendCompleteSurveyEmailCommand { get; private set; }
        private void SendCompleteSurveyEmail(int surveyId)
        {
            SendSurveyEmailTask(surveyId, Std5EmailTypes.Complete).FireAndForgetAsync(IsBusy, "Sending Emails");
        }

        public RelayCommand<int> SendUpdateSurveyEmailCommand { get; private set; }
        private void SendUpdateSurveyEmail(int surveyId)
        {
            SendSurveyEmailTask(surveyId, Std5EmailTypes.Update).FireAndForgetAsync(IsBusy, "Sending Emails");
        }

        public RelayCommand<int> SendCancelSurveyEmailCommand { get; private set; }
        private void SendCancelSurveyEmail(int surveyId)
        {
            SendSurveyEmailTask(surveyId, Std5EmailTypes.Cancel).FireAndForgetAsync(IsBusy, "Sending Emails");
        }

        #endregion Member Commands

        #region Members

        // Surveys Tab
        public int LastSelectedSurveyTabIdx
        {
            get => _lastSelectedSurveyTabIdx;
            // Goes through SetField, so PropertyChanged is raised only when the value actually
            // changes.
            set => SetField(ref _lastSelectedSurveyTabIdx, value);
        }

        public ObservableCollection<SurveyResult> Surveys
        {
            get => _surveys;
            // Replacing the collection raises PropertyChanged for Surveys. ObservableCollection
            // compares by reference, so every fetch counts as a change.
            set => SetField(ref _surveys, value);
        }

        public QueryableCollectionView SurveyCollectionView
        {
            get => _surveyCollectionView;
            set => SetField(ref _surveyCollectionView, value);
        }

        #endregion Members

        #region Notify Helpers

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // Uses the default equality comparer for T. An equal value leaves the field alone,
            // raises nothing and returns false.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion Notify Helpers
    }
}
