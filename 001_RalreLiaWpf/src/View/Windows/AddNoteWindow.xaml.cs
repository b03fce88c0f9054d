/*
 * Shows a dialog that edits one note, either a new one or an existing one. The constructor fills
 * the process list and the team-member list. The caller then calls LoadNew or LoadEdit, which sets
 * Mode and copies the given object's fields into the controls. Save copies the control values back
 * into that same object through CopyDataBck and sets DialogResult to true. Cancel leaves the
 * object untouched and the result false, so the caller reads the edited values from the object it
 * passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Project.Notes;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Properties;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
///     Interaction logic for AddNoteWindow.xaml
/// </summary>
public partial class AddNoteWindow : ProjectWindowBase
{
    /// <summary>
    /// The value set by LoadNew or LoadEdit decides which object CopyDataBck writes to.
    /// </summary>
    public enum Modes
    {
        New,
        Edit
    }

    public Modes Mode;
    public NewNote NewNote { get; set; }
    public NoteDto EditNote { get; set; }

    public AddNoteWindow(SettingsCollection config)
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        Process.ItemsSource = config.ProcessMenu;
        NotifyUsers.ItemsSource = ShareToWindow.TeamMembers(Ioc.Default.GetService<MainViewModel>().ProjectConfig);

        // Starts false so the dialog reports no save unless Save_Click runs.
        DialogResult = false;
    }

    public void LoadNew(NewNote newNote)
    {
        // Reset on every load so a true result left by an earlier Save does not carry over.
        DialogResult = false;
        Owner = (ContentControl)Application.Current.MainWindow;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Header = $"{Properties.Resources.New} {Properties.Resources.Note}";
        NewNote = newNote;
        Mode = Modes.New;
        Note.Text = NewNote.NoteText;
        // Both the single and the multiple selection are cleared, so no user starts out chosen for
        // notification.
        NotifyUsers.SelectedItem = null;
        NotifyUsers.SelectedItems = null;
        Process.SelectedValue = NewNote.ProcessId;
        SubProcess.SelectedValue = NewNote.SubProcessId;
        IsPublic.IsChecked = NewNote.IsPublic;
        Note.Focus();
    }

    public void LoadEdit(NoteDto editNote)
    {
        // Reset on every load so a true result left by an earlier Save does not carry over.
        DialogResult = false;
        Owner = (ContentControl)Application.Current.MainWindow;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        Header = $"{Properties.Resources.Edit} {Properties.Resources.Note}";
        EditNote = editNote;
        Mode = Modes.Edit;
        Note.Text = EditNote.Note;
        NotifyUsers.SelectedItem = null;
        NotifyUsers.SelectedItems = null;
        Process.SelectedValue = EditNote.ProcessId;
        SubProcess.SelectedValue = EditNote.SubProcessId;
        IsPublic.IsChecked = EditNote.IsPublic;
        Note.Focus();
    }

    /// <summary>
    /// Writes the control values back into the object given to LoadNew or LoadEdit, chosen by Mode.
    /// A null SelectedValue unboxes to 0, and an unchecked or indeterminate box gives false.
    /// AlertUserNames is rebuilt from the keys of the selected pairs, each followed by ", ". For
    /// example, keys a and b give "a, b, ".
    /// </summary>
    private void CopyDataBck()
    {
        switch (Mode)
        {
            case Modes.New:
                NewNote.NoteText = Note.Text;
                NewNote.ProcessId = (int?)Process.SelectedValue ?? 0;
                NewNote.SubProcessId = (int?)SubProcess.SelectedValue ?? 0;
                NewNote.IsPublic = IsPublic.IsChecked ?? false;
                NewNote.AlertUserNames = "";
                foreach (KeyValuePair<string, string> item in NotifyUsers.SelectedItems)
                    NewNote.AlertUserNames += item.Key + ", ";
                break;
            case Modes.Edit:
                EditNote.Note = Note.Text;
                EditNote.ProcessId = (int?)Process.SelectedValue ?? 0;
                EditNote.SubProcessId = (int?)SubProcess.SelectedValue ?? 0;
                EditNote.IsPublic = IsPublic.IsChecked ?? false;
                EditNote.AlertUserNames = "";
                foreach (KeyValuePair<string, string> item in NotifyUsers.SelectedItems)
                    EditNote.AlertUserNames += item.Key + ", ";
                break;
        }
    }

    #region Event Methods

    private void Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void Save_Click(object sender, EventArgs e)
    {
        // The values must be copied before closing so the caller finds them in the object once the
        // dialog returns true.
        CopyDataBck();
        DialogResult = true;
        Close();
    }

    private void SpellCheck_Click(object sender, EventArgs e)
    {
        // Hides the dictionary-editing buttons, then checks the whole Note text in one pass.
        RadSpellChecker.WindowSettings.IsAddToDictionaryButtonVisible = false;
        RadSpellChecker.WindowSettings.IsEditCustomDictionaryButtonVisible = false;
        RadSpellChecker.WindowSettings.StartupLocation = WindowStartupLocation.CenterOwner;

        RadSpellChecker.Check(Note, SpellCheckingMode.AllAtOnce);
    }

    #endregion
}
