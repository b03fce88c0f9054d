/*
 * Drives the contacts grid. Outside the designer it takes the Api and project settings from the
 * MainViewModel in Ioc.Default and registers for PrimaryGridNavSetup messages. A Contacts nav
 * message starts a background load into AllGridContacts. Choosing a row loads that contact into
 * ContactDetailsViewModel. NewContact opens a reused dialog, and when that dialog closes the
 * contact is created and the list is reloaded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.Common;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.ViewModel.Contacts
{
	public class ContactGridViewModel : ObservableObject
	{
		#region Properties

		public Shared.Enum.ModuleType Module { get; set; }

		private Api.Api Api { get; set; }

		private ObservableIsBusy _isBusy = new ObservableIsBusy();
		public ObservableIsBusy IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}

		private Shared.Settings.ProjectSettings _projectConfig;
		public Shared.Settings.ProjectSettings ProjectConfig
		{
			get => _projectConfig;
			set => SetProperty(ref _projectConfig, value);
		}

		private Shared.Settings.ModuleParts.SettingsCollection _moduleConfig;
		public Shared.Settings.ModuleParts.SettingsCollection ModuleConfig
		{
			get => _moduleConfig;
			set => SetProperty(ref _moduleConfig, value);
		}

		private ContactDetailsViewModel _contactDetailsViewModel;
		public ContactDetailsViewModel ContactDetailsViewModel
		{
			get => _contactDetailsViewModel;
			set => SetProperty(ref _contactDetailsViewModel, value);
		}

		private bool _addRelatedCountToGridView;
		public bool AddRelatedCountToGridView
		{
			get => _addRelatedCountToGridView;
			// SetProperty's result is ignored, so every assignment reloads the list, even one that
			// leaves the value unchanged; the flag is passed on to GetAllAsync.
			set
			{
				SetProperty(ref _addRelatedCountToGridView, value);
				GetAllContacts();
			}
		}

		private NewItemWindow _newContactWindow;

		private ContactsList _selectedGridContact;
		public ContactsList SelectedGridContact
		{
			get => _selectedGridContact;
			set
			{
				SetProperty(ref _selectedGridContact, value);
				// A cleared selection is null and loads nothing. ContactDetailsViewModel is
				// created in WireCommands during construction.
				if(SelectedGridContact is not null)
				{
					ContactDetailsViewModel.GetInstance(SelectedGridContact.ContactId);
				}

			}
		}

		private List<ContactsList> _allGridContacts;
		public List<ContactsList> AllGridContacts
		{
			get => _allGridContacts;
			set => SetProperty(ref _allGridContacts, value);
		}

		#endregion
		public ContactGridViewModel()
		{
			if(Extensions.DesignMode.IsInDesignMode)
			{
				return;
			}

			// MainViewModel must be registered in Ioc.Default, because its Api and ProjectConfig
			// are read right away.
			MainViewModel main = Ioc.Default.GetService<MainViewModel>();

			// The handler gets the recipient as r rather than capturing this, so the weak
			// registration does not keep this view model alive.
			WeakReferenceMessenger.Default.Register<ContactGridViewModel, PrimaryGridNavSetup>(this, (r, m) => { r.GridNavSetup(m); });

			Api = main.Api;
			Module = Shared.Enum.ModuleType.Contacts;
			ProjectConfig = main.ProjectConfig;
			// Core is indexed by the enum's integer value, so Core's order must line up with
			// ModuleType.
			ModuleConfig = ProjectConfig.Core[(int)Module];

			WireCommands();
		}

		protected void GridNavSetup(PrimaryGridNavSetup navSetup)
		{
			// Every grid receives the same message type, so messages meant for other modules are
			// ignored.
			if(navSetup.ModuleType != Shared.Enum.ModuleType.Contacts)
			{
				return;
			}

			GetAllContacts();
		}

		#region CommandWiring
		private void WireCommands()
		{
			ContactDetailsViewModel = new ContactDetailsViewModel();

			// RelayCommand checks the role each time CanExecute is queried, so both commands are
			// disabled for users without Manage-Project-Contacts.
			NewContactCommand = new RelayCommand(NewContact, () => Api.User.IsInRole("Manage-Project-Contacts"));
			GetAllContactsCommand = new RelayCommand(GetAllContacts, () => Api.User.IsInRole("Manage-Project-Contacts"));


		}
		#endregion

		#region WiredCommands
		public RelayCommand GetAllContactsCommand { get; set; }
		private void GetAllContacts()
		{
			// The load starts without being awaited; TaskUtilities gets the busy tracker and a
			// status text.
			Extensions.TaskUtilities.FireAndForgetAsync(GetAllContactsTask(), IsBusy, "Getting Contacts", false);
		}

		private async Task GetAllContactsTask()
		{
			AllGridContacts = await Api.Contacts.Crud.GetAllAsync(AddRelatedCountToGridView);
		}

		public RelayCommand NewContactCommand { get; set; }
		private void NewContact()
		{
			// Busy is set before the dialog and is cleared in the Closed handler on cancel or
			// error.
			IsBusy.IsBusy = true;
			// The window is built once and reused, so the Closed handler is attached only once and
			// never fires twice per close.
			if(_newContactWindow is null)
			{
				_newContactWindow = new NewItemWindow(ProjectConfig, Shared.Enum.ModuleType.Contacts);
				_newContactWindow.HideOpenDetailsInNewWindowOption();
				_newContactWindow.Closed += NewContactWindowOnClosed;
			}

			_newContactWindow.Reset(null);
			if(_newContactWindow.IsEnabled)
			{
				_newContactWindow.ShowDialog();
			}
		}

		private async void NewContactWindowOnClosed(object sender, WindowClosedEventArgs e)
		{
			// DialogResult is a nullable bool, so both null and false count as cancelled.
			if(_newContactWindow.DialogResult is null || !_newContactWindow.DialogResult.Value)
			{
				IsBusy.IsBusy = false;
				return;
			}
			NewContact newContact = _newContactWindow.GetItemItemDto(new NewContact());
			// If creation throws, the error is shown and the busy flag is cleared.
			try
			{
				// If creation throws, the catch clears the busy flag, shows the message as an
				// error and skips the reload.
				await Api.Contacts.Crud.CreateAsync(newContact);
			}
			catch(System.Exception ex)
			{
				IsBusy.IsBusy = false;
				WeakReferenceMessenger.Default.Send(new Shared.Project.MsMessage(ex.Message, Shared.Enum.MsMessageStatus.Error));
				return;
			}
			// After a successful create, busy is set again and the list reloads so the new contact
			// appears.
			IsBusy.IsBusy = true;
			GetAllContacts();
		}


		#endregion

	}
}
