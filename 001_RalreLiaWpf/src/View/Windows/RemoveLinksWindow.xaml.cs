/*
 * Confirms a link removal: the user must type the word remove, then chooses Delete or Reject, and
 * the caller reads WholeLink and RejectLink once the dialog result is true. Cancel or a failed
 * confirmation leaves the result false, and a failed confirmation also keeps the window open and
 * posts a warning message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Interaction logic for RemoveLinksWindow.xaml
/// </summary>
public partial class RemoveLinksWindow : ProjectWindowBase
{
   public RemoveLinksWindow()
   {
      InitializeComponent();

      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      DialogResult = false;
      ConfirmRemoveTxtbx.Text = "";
   }

   public bool WholeLink = true;
   public bool RejectLink = true;

   private void Delete_Click(object sender, EventArgs e)
   {
      // The text is trimmed and lower-cased, so ' Remove ' passes but 'removed' does not.
      if (ConfirmRemoveTxtbx.Text.TrimSafe().ToLower() != "remove")
      {
         WeakReferenceMessenger.Default.Send(new MsMessage("Delete aborted, 'Remove' instruction was not typed correctly.", MsMessageStatus.Warning));
         return;
      }

      // An unset radio button (null) counts as false, so only a checked Whole option yields true.
      WholeLink = WholeRadioButton.IsChecked.GetValueOrDefault();
      RejectLink = false;

      DialogResult = true;
      Close();
   }
   private void Reject_Click(object sender, EventArgs e)
   {
      if (ConfirmRemoveTxtbx.Text.TrimSafe().ToLower() != "remove")
      {
         WeakReferenceMessenger.Default.Send(new MsMessage("Reject aborted, 'Remove' instruction was not typed correctly.", MsMessageStatus.Warning));
         return;
      }

      WholeLink = WholeRadioButton.IsChecked.GetValueOrDefault();
      RejectLink = true;

      DialogResult = true;
      Close();
   }

   private void Cancel_Click(object sender, EventArgs e)
   {
      DialogResult = false;
      Close();
   }
}
