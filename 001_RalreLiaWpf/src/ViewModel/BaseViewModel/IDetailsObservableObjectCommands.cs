using System.Collections;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Project.Account;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

/// <summary>
/// A collection of command implementations that are mapped to the toolbar actions on text-based observable objects.
/// </summary>
public interface IDetailsObservableObjectCommands
{
    /// <summary>
    /// Reloads the instance from the database.
    /// </summary>
    RelayCommand? ReloadInstanceCommand { get; set; }

    /// <summary>
    /// Updates the instance with new values.
    /// </summary>
    RelayCommand? UpdateInstanceCommand { get; set; }

    /// <summary>
    /// Creates a new note for the instance.
    /// </summary>
    RelayCommand? CreateNoteCommand { get; set; }

    /// <summary>
    /// Retrieves the instance history.
    /// </summary>
    RelayCommand GetHistoryCommand { get; }

    /// <summary>
    /// Add a new defect.
    /// </summary>
    RelayCommand NewDefectCommand { get; }

    /// <summary>
    /// Reloads the list of defects.
    /// </summary>
    RelayCommand ReloadDefectsCommand { get; }

    /// <summary>
    /// Reloads the list of people on the projectxrefaccount to which the todoitem belongs. Not acceptable for expert
    /// or general users, only for project contacts and above.
    /// </summary>
    RelayCommand ReloadContactsCommand { get; }

    /// <summary>
    /// Shows the add contact window.
    /// </summary>
    RelayCommand ShowAddContactWindowCommand { get; }

    /// <summary>
    /// Reloads the list of attachments.
    /// </summary>
    RelayCommand ReloadAttachmentsCommand { get; }

    /// <summary>
    /// Add attachments to the todoitem.
    /// </summary>
    RelayCommand AddAttachmentsCommand { get; }

    /// <summary>
    /// Adds a dependency into this project for the project selected in the Other Project dependency dropdown
    /// </summary>
    RelayCommand<ProjectMembership?> AddOtherProjectDependencyCommand { get; }

    /// <summary>
    /// Passes the rows selected on a links grid to the link actions.
    /// </summary>
    RelayCommand<IList> LinksGridSelectionChangedCommand { get; }
}
