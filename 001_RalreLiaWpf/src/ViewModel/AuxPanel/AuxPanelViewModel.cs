/*
 * Runs the auxiliary panel's two areas: the project email send queue and the project contacts list
 * with a shared contact details view. At construction it takes ProjectConfig and the Api from the
 * MainViewModel in the default Ioc container, so that view model must already be registered. It
 * listens for PrimaryGridNavSetup messages and reloads the email queue or the contacts when the
 * primary grid moves to those modules. Email actions drop already sent emails from the selection,
 * ask for confirmation or new times in dialogs, call the API, then refetch the queue. All work
 * shares one busy indicator, and each command is gated by a user role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.Common;
using RalreLia.Wpf.ViewModel.Contacts;

namespace RalreLia.Wpf.ViewModel.AuxPanel;

public class AuxPanelViewModel : ObservableObject, IAlertUI
{
	/// <summary>
	/// Borrowed from MainViewModel at construction and used for every API call and role check here.
	/// </summary>
	private readonly Api.Api _api;

    /// <summary>
    /// A single busy indicator shared by contacts loading, queue fetching, rescheduling and
    /// removal.
    /// </summary>
    public ObservableIsBusy IsBusy { get => _isBusy; set => SetProperty(ref _isBusy, value); }
    ObservableIsBusy _isBusy = new();
    public Shared.Settings.ProjectSettings ProjectConfig { get => _projectConfig; set => SetProperty(ref _projectConfig, value); }
    ProjectSettings _projectConfig;

    public AuxPanelViewModel()
    {
		// GetService returns null when nothing is registered, and the lines below dereference the
		// result without checking it.
		var main = Ioc.Default.GetService<MainViewModel>();

        // WeakReferenceMessenger does not keep this view model alive. The handler receives the
        // recipient as r, so the lambda does not capture this.
        WeakReferenceMessenger.Default.Register<AuxPanelViewModel, PrimaryGridNavSetup>(this, (r,m) =>r.GridNavSetup(m));

		ProjectConfig = main.ProjectConfig;
		_api = main.Api;
		
		SetupEmailQueue();
		SetupContactsViewModel();
    }
    protected void GridNavSetup(PrimaryGridNavSetup navSetup)
    {
		// Only EmailQueue and Contacts trigger a reload; navigation to any other module is
		// ignored.
		if(navSetup.ModuleType == ModuleType.EmailQueue)
			GetEmailQueue();

		if (navSetup.ModuleType == ModuleType.Contacts)
			GetAllContacts();
	}

	public ContactDetailsViewModel ContactDetailsViewModel { get => _contactDetailsViewModel; set => SetProperty(ref _contactDetailsViewModel, value); }
	private ContactDetailsViewModel _contactDetailsViewModel;

	private void SetupContactsViewModel()
	{
		ContactDetailsViewModel = new();
		// Loading contacts requires the "Manage-Project-Contacts" role.
		GetAllContactsCommand = new RelayCommand(GetAllContacts, () => _api.User.IsInRole("Manage-Project-Contacts"));
    }

	public RelayCommand GetAllContactsCommand { get; set; }
	private void GetAllContacts() => TaskUtilities.FireAndForgetAsync(GetAllContactsTask(), IsBusy, "Getting Contacts");

	private async Task GetAllContactsTask()
	{
		// The whole contacts list is replaced, which raises a single change notification for the
		// grid.
		AllGridContacts = await _api.Contacts.Crud.GetAllAsync(false);
	}

	public ContactsList SelectedGridContact 
	{ 
		get => _selectedGridContact;
		// A non-null selection loads that contact into the shared details view model. Setting null
		// leaves the last loaded details shown.
		set 
		{ 
			SetProperty(ref _selectedGridContact, value);
			if (SelectedGridContact != null)
			{
				ContactDetailsViewModel.GetInstance(SelectedGridContact.ContactId);
			}
		} 
	}
	ContactsList _selectedGridContact;
	public List<ContactsList> AllGridContacts { get => _allGridContacts; set => SetProperty(ref _allGridContacts, value); }
	List<ContactsList> _allGridContacts;

	public DateTime EmailQueueApproxServerTime { get => _emailQueueApproxServerTime; set => SetProperty(ref _emailQueueApproxServerTime, value); }
    DateTime _emailQueueApproxServerTime;

    private void SetupEmailQueue()
	{
		// The default window uses local time. For example, at 10:00 it runs from 02:00 the same
		// day to 10:00 fourteen days later.
		EmailQueueStartTime = DateTime.Now.AddHours(-8);
		EmailQueueEndTime = DateTime.Now.AddDays(14);
		GetEmailQueueCommand = new RelayCommand(GetEmailQueue, () => _api.User.IsInRole("Project-Email-ViewQueue"));
		RescheduleEmailsCommand = new RelayCommand(RescheduleEmails, () => _api.User.IsInRole("Project-Email-EditQueue"));
		RemoveEmailsFromQueueCommand = new RelayCommand(RemoveEmailsFromQueue, () => _api.User.IsInRole("Project-Email-EditQueue"));
    }
    public RelayCommand GetEmailQueueCommand { get; set; }
	private void GetEmailQueue() => TaskUtilities.FireAndForgetAsync(GetEmailQueueTask(), IsBusy, "Getting Email Queue");
	protected async Task GetEmailQueueTask()
	{
		EmailQueue = await _api.Common.GetEmailQueueAsync(EmailQueueStartTime, EmailQueueEndTime);
		// The server clock is read after the fetch, so the panel can show the queue against an
		// approximate server time rather than the local clock.
		EmailQueueApproxServerTime = _api.Time.GetServerTimeNow();
	}

	private ScheduleSendEmailWindow _scheduleSendEmailWindow;
	public RelayCommand RescheduleEmailsCommand { get; set; }
	private void RescheduleEmails()
	{
		if (SelectedEmailQueue == null)
		{
			this.AlertUI("No Emails selected.", MsMessageStatus.Warning);
			return;
		}
		
		// Only unsent emails are kept. Selecting three emails where one is already sent yields two
		// ids, and an empty selection falls through to the warning below.
		List<int> emailQueueIdList = SelectedEmailQueue.Where(email => !email.IsSent).Select(email => email.EmailCentreId).ToList();

		if (emailQueueIdList.Count == 0)
		{
			this.AlertUI("No valid Emails selected. Note: Already sent emails can not be  rescheduled.", MsMessageStatus.Warning);
			return;
		}

		// The dialog is reused across calls, and Reset clears its previous values and sets the
		// title before it is shown again.
		_scheduleSendEmailWindow ??= new ScheduleSendEmailWindow();
		_scheduleSendEmailWindow.Reset("Reschedule Email");

		if (_scheduleSendEmailWindow.ShowDialog() != true)
			return;

		DateTime? scheduleSendAt = _scheduleSendEmailWindow.GetScheduleEmailDateTime();
		int spreadOverMinutes = _scheduleSendEmailWindow.GetSpreadEmailsHours();

		// The value from GetSpreadEmailsHours is passed as the spreadOverHours argument of
		// RescheduleEmailsTask.
		TaskUtilities.FireAndForgetAsync(RescheduleEmailsTask(emailQueueIdList, scheduleSendAt, spreadOverMinutes), IsBusy, "Rescheduling Emails");
	}
	/// <summary>
	/// The queue is refetched inside the same busy task, so the grid shows the new send times once
	/// the indicator clears.
	/// </summary>
	protected async Task RescheduleEmailsTask(List<int> emailIds, DateTime? scheduleSendAt, int spreadOverHours)
	{
		var result = await _api.Common.RescheduleEmailsAsync(emailIds, scheduleSendAt, spreadOverHours);
		this.AlertUI(result);
		await GetEmailQueueTask();
	}
	public RelayCommand RemoveEmailsFromQueueCommand { get; set; }
	private void RemoveEmailsFromQueue()
	{
		if (SelectedEmailQueue == null)
		{
			this.AlertUI("No Emails selected.", MsMessageStatus.Warning);
			return;
		}

		List<int> emailQueueIdList = SelectedEmailQueue.Where(email => !email.IsSent).Select(email => email.EmailCentreId).ToList();

		if (emailQueueIdList.Count == 0)
		{
			this.AlertUI("No valid Emails selected. Note: Already sent emails can not be removed.", MsMessageStatus.Warning);
			return;
		}

		// The confirmation states the number of unsent emails to be removed. Declining leaves the
		// queue untouched.
		if (!ConfirmWindow.ShowDelete("Remove Emails from Queue", $"This will remove {emailQueueIdList.Count} email(s) from the send queue. Note: Already sent emails can not be removed.", "Remove Emails"))
			return;

		TaskUtilities.FireAndForgetAsync(RemoveEmailsFromQueueTask(emailQueueIdList), IsBusy, "Removing Emails from Queue");
	}
	protected async Task RemoveEmailsFromQueueTask(List<int> emailIds)
	{
		var result = await _api.Common.RemoveEmailsFromQueueAsync(emailIds);
		this.AlertUI(result);
		await GetEmailQueueTask();
	}

	/// <summary>
	/// The window bounds are bindable, but changing them does not refetch; the queue reloads only
	/// when GetEmailQueue runs.
	/// </summary>
	public DateTime EmailQueueStartTime { get => _emailQueueStartTime; set => SetProperty(ref _emailQueueStartTime, value); }
	DateTime _emailQueueStartTime;
	public DateTime EmailQueueEndTime { get => _emailQueueEndTime; set => SetProperty(ref _emailQueueEndTime, value); }
	DateTime _emailQueueEndTime;
	public List<EmailQueue> EmailQueue { get => _emailQueue; set => SetProperty(ref _emailQueue, value); }
	List<EmailQueue> _emailQueue;
	/// <summary>
	/// Set by the view from the grid selection; it stays null until a selection is made, which the
	/// edit commands check first.
	/// </summary>
	public List<EmailQueue> SelectedEmailQueue { get => _selectedEmailQueue; set => SetProperty(ref _selectedEmailQueue, value); }
	List<EmailQueue> _selectedEmailQueue;
}
