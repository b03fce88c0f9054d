/*
 * Lets the user pick team members and write a note for sharing a link. The constructor fills the
 * picker from the project's module configs. Save closes with a true result only when at least one
 * user is selected, and the caller then reads the note and the chosen user names through
 * GetWindowData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Interaction logic for ShareToWindow.xaml
/// </summary>
public partial class ShareToWindow : ProjectWindowBase
{
   public ShareToWindow(ProjectSettings projectConfig)
   {
      InitializeComponent();
      NotifyUsers.ItemsSource = TeamMembers(projectConfig);

      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      DialogResult = false;
   }

   /// <summary>
   /// The users to pick from (here and for a note's alerts) are the project's team members, as its
   /// modules' config lists them (user name to display name), each user once.
   /// </summary>
   public static List<KeyValuePair<string, string>> TeamMembers(ProjectSettings projectConfig) =>
      projectConfig.Core.Values.SelectMany(x => x.SetTeamMemberDictionary.Values)
         .SelectMany(users => users).DistinctBy(x => x.Key).ToList();

   public void Reset()
   {
      // Only the note is cleared; the user selection is kept.
      Note.Text = "";
   }

   public ShareToWindowData GetWindowData()
   {
      ShareToWindowData result = new() { MessageToUser = Note.Text };

      foreach (var item in NotifyUsers.SelectedItems)
      {
         // The cast holds because the picker's items come from TeamMembers, and the key, the user
         // name, is what gets collected.
         var user = (KeyValuePair<string, string>)item;
         result.UserNames.Add(user.Key);
      }

      return result;
   }

   #region Event handlers

   private void Cancel_Click(object sender, EventArgs e)
   {
      DialogResult = false;
      Close();
   }

   private void Save_Click(object sender, EventArgs e)
   {
      if (NotifyUsers.SelectedItems.Cast<object>().Count() == 0)
      {
         RadWindow.Alert("Please add some Users to share the link to");
         return;
      }

      DialogResult = true;
      Close();
   }

   private void SpellCheck_Click(object sender, EventArgs e)
   {
      // The add-to-dictionary and edit-dictionary buttons are hidden, and all errors in the note
      // are reviewed in one pass.
      RadSpellChecker.WindowSettings.IsAddToDictionaryButtonVisible = false;
      RadSpellChecker.WindowSettings.IsEditCustomDictionaryButtonVisible = false;
      RadSpellChecker.WindowSettings.StartupLocation = WindowStartupLocation.CenterOwner;
      RadSpellChecker.Check(Note, SpellCheckingMode.AllAtOnce);
   }

   #endregion

   public class ShareToWindowData
   {
      public string MessageToUser { get; set; }
      public List<string> UserNames { get; set; }

      public ShareToWindowData()
      {
         // Starting empty lets GetWindowData add names without a null check.
         UserNames = [];
      }
   }
}
