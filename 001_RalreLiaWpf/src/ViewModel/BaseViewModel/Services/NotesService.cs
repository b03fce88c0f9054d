/*
 * Manages the notes of one instance in a module: it loads them from the API, opens a shared
 * add/edit dialog, confirms and sends removals, and asks other views to open a linked item. The
 * instance id stored by SetInstanceId or GetInstanceNotes(int) is used by every later load and
 * removal, so one of them must run first. Each completed add, edit or removal ends by reloading
 * the list, which replaces Notes as a whole. Outcomes go out through the default weak-reference
 * messenger.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Notes;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.Properties;
using RalreLia.Wpf.View.Windows;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.ViewModel.BaseViewModel.Services;

public class NotesService : ObservableObject
{
	#region Properties




	/// <summary>
	/// Built lazily by whichever of CreateNote or UpdateNote runs first, then reused; the Closed
	/// handler is attached only at creation, so it runs once per close.
	/// </summary>
	private AddNoteWindow _addEditNoteWindow;
	private readonly ObservableIsBusy _isBusy;
	private readonly SettingsCollection _config;
	private readonly Api.Api _api;
	private int _instanceId;
	/// <summary>
	/// Stamped on add and update result messages before they are sent.
	/// </summary>
	private readonly int _clientWindowId;

	private ObservableCollection<NoteDto> _notes;
	public ObservableCollection<NoteDto> Notes
	{
		get => _notes;
		set => SetProperty(ref _notes, value);
	}


	#endregion




	#region Public Methods




	/// <summary>
	/// Stores the id without loading notes; GetInstanceNotes(int) stores and loads.
	/// </summary>
	public void SetInstanceId(int instanceId)
	{
		_instanceId = instanceId;
	}
	public void GetInstanceNotes(int instanceId)
	{
		_instanceId = instanceId;
		GetInstanceNotes().FireAndForgetAsync(_isBusy, "Getting Notes", false);
	}
	private async Task GetInstanceNotes()
	{
		// Setting the property raises change notification, so bound views receive the new
		// collection rather than edits to the old one.
		Notes = await _api.ServiceLocator.Base(_config.ModuleType).Notes.GetNotesAsync(_instanceId);
	}



	public void CreateNote(NewNote newNote)
	{
		if (_addEditNoteWindow == null)
		{
			_addEditNoteWindow = new AddNoteWindow(_config);
			_addEditNoteWindow.Closed += AddEditNoteWindowOnClosed;
		}

		_addEditNoteWindow.LoadNew(newNote);
		_addEditNoteWindow.ShowDialog();
	}

	public RelayCommand<NoteDto> UpdateNoteCommand { get; set; }

	private void UpdateNote(NoteDto updateItem)
	{
		if (_addEditNoteWindow == null)
		{
			_addEditNoteWindow = new AddNoteWindow(_config);
			_addEditNoteWindow.Closed += AddEditNoteWindowOnClosed;
		}

		_addEditNoteWindow.LoadEdit(updateItem);
		_addEditNoteWindow.ShowDialog();
	}

	/// <summary>
	/// The dialog's Mode picks the API call, so one handler serves both create and edit; a false or
	/// missing dialog result leaves the list untouched.
	/// </summary>
	private async void AddEditNoteWindowOnClosed(object sender, WindowClosedEventArgs e)
	{
		if (!_addEditNoteWindow.DialogResult.GetValueOrDefault())
		{
			return;
		}


		// Raised here and not lowered in this method; the refresh below receives the same busy
		// object.
		_isBusy.IsBusy = true;

		switch (_addEditNoteWindow.Mode)
		{
			case AddNoteWindow.Modes.New:
				var newMsg = await _api.ServiceLocator.Base(_config.ModuleType).Notes.AddAsync(_addEditNoteWindow.NewNote);
				newMsg.ClientWindowId = _clientWindowId;
				// Only failed results are broadcast; a successful add just triggers the reload.
				if (!newMsg.IsSuccess())
				{
					WeakReferenceMessenger.Default.Send(newMsg);
				}

				break;
			case AddNoteWindow.Modes.Edit:
				var updateMsg = await _api.ServiceLocator.Base(_config.ModuleType).Notes.UpdateAsync(_addEditNoteWindow.EditNote);
				updateMsg.ClientWindowId = _clientWindowId;
				if (!updateMsg.IsSuccess())
				{
					WeakReferenceMessenger.Default.Send(updateMsg);
				}

				break;
		}

		GetInstanceNotes().FireAndForgetAsync(_isBusy, "Getting Notes", false);
	}

	public RelayCommand<NoteDto> RemoveNoteCommand { get; set; }
	private void RemoveNote(NoteDto note)
	{
		RadWindow.Confirm(new DialogParameters
		{
			Header = $"{Resources.Delete} {Resources.Note}",
			Content = $"{Resources.Delete} {Resources.Note}. {Resources.AreYouSure}",
			Closed = async (o, args) =>
			{
				if (!args.DialogResult.GetValueOrDefault())
				{
					return;
				}


				_isBusy.IsBusy = true;
				// Removal uses the stored instance id, not one taken from the note.
				var message = await _api.ServiceLocator.Base(_config.ModuleType).Notes.RemoveAsync(_instanceId, note.NoteId);
				// Unlike add and update, the result is sent whether or not it succeeded, and
				// without a ClientWindowId.
				WeakReferenceMessenger.Default.Send(message);

				GetInstanceNotes().FireAndForgetAsync(_isBusy, "Getting Notes", false);
			}
		});
	}



	public RelayCommand<NoteDto.ItemLink> DisplayLinkedNoteItemCommand { get; set; }

	private void DisplayLinkedNoteItem(NoteDto.ItemLink itemLink)
	{
		WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(itemLink.ModuleId, itemLink.InstanceId));
	}



	#endregion



	public NotesService(SettingsCollection config, Api.Api api, ObservableIsBusy isBusy, int clientWindowId)
	{
		_config = config;
		_api = api;
		_isBusy = isBusy;
		_clientWindowId = clientWindowId;


		WireCommands();
	}



	private void WireCommands()
	{
		// Editing and removal are enabled only when the user can write to the configured module
		// type; showing a linked item has no such check.
		UpdateNoteCommand = new(UpdateNote, _ => _api.User.CanWrite(_config.ModuleType));
		RemoveNoteCommand = new(RemoveNote, _ => _api.User.CanWrite(_config.ModuleType));
		DisplayLinkedNoteItemCommand = new(DisplayLinkedNoteItem);
	}
}
