/*
 * Code-behind for a registry editor holding grids of buttons, email templates and PowerShell
 * scripts. Edits are committed when the mouse leaves a grid, and changed rows are marked through
 * HasUpdates. A button change also marks every top-level button in the view model's
 * RegistryButtons whose nested Items contain the changed one. Email templates open either an email
 * builder window keyed by EmailId or a plain text popup, and scripts open their own popup; each
 * window is created on first use and reused. Selected email templates are marked through
 * DeleteThis rather than removed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Registry;
using RalreLia.Wpf.Project.EmailBuilder;
using RalreLia.Wpf.ViewModel.Administration;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Administration.Controls
{
    /// <summary>
    /// Interaction logic for RegistryTreeViewEditor.xaml
    /// </summary>
    public partial class RegistryTreeViewEditor : UserControl
    {
        private RegistryEmailTemplatesEditorPopup _editorWindow;
        /// <summary>
        /// Used only for templates with IsBuilderEmail set, so each kind of template reuses its own
        /// window.
        /// </summary>
        private EmailBuilderWindow _emailBuilderWindow;
        private RegistryPowerShellScriptsEditorPopup _powerShellEditorWindow;
        public RegistryTreeViewEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One handler serves both tree lists and flat grids, so each type is tested and any other
        /// sender is ignored.
        /// </summary>
        private void GridView_MouseLeave(Object sender, MouseEventArgs e)
        {
            //Must close edit mode, otherwise you can loose data changes
            if (sender is RadTreeListView treeList)
                treeList.CommitEdit();

            if (sender is RadGridView gridView)
                gridView.CommitEdit();
        }

        private void GridView_RowEditEnded(Object sender, GridViewRowEditEndedEventArgs e)
        {
            if (e.NewData is IHasUpdates i)
                i.HasUpdates = true;
            // A child grid shows its template's Items, which are saved with that template.
            if (((FrameworkElement)sender).DataContext is IHasUpdates parent)
                parent.HasUpdates = true;
        }

        private void ButtonGrid_RowEditEnded(Object sender, GridViewRowEditEndedEventArgs e)
        {
            if (e.NewData is MsButton button)
                FlagButton(button);
        }

        /// <summary>
        /// Flags the button and the top-level button carrying it, as only top-level buttons are
        /// sent, each with its Items.
        /// </summary>
        private void FlagButton(MsButton button)
        {
            button.HasUpdates = true;
            // Searches the whole tree under each top-level button. Example: with A holding B
            // holding C, editing C flags C, and Carries(A, C) is true through B, so A is flagged
            // too; B itself is not flagged here.
            foreach (var parent in ((AdministrationViewModel)DataContext).RegistryButtons.Where(x => Carries(x, button)))
                parent.HasUpdates = true;
        }

        /// <summary>
        /// Recurses into every nested Items list and returns false when the parent has no Items.
        /// </summary>
        private static bool Carries(MsButton parent, MsButton button) => parent.Items.Any(x => x == button || Carries(x, button));

        private void AddSubButton_OnClick(Object sender, RoutedEventArgs e)
        {

            if (e.Source is RadButton button && button.CommandParameter is MsButton msButton) //Buttons
            {
                // The child copies the three GrantRoleGroup ids from its parent button, so it
                // starts with the same values.
                var item = new MsButton
                {
                    HasUpdates = true,
                    GrantRoleGroup1Id = msButton.GrantRoleGroup1Id,
                    GrantRoleGroup2Id = msButton.GrantRoleGroup2Id,
                    GrantRoleGroup3Id = msButton.GrantRoleGroup3Id
                };
                msButton.Items.Add(item);
                // Flagging the parent, not only the new child, also reaches the top-level button
                // the child is carried under.
                FlagButton(msButton);

                // Expands the parent row so the new child is visible. This is skipped when the
                // button is not directly in a grid cell or ParentRowValid is false.
                if (button.Parent is GridViewCell { ParentRowValid:true } cell)
                   ButtonGrid.ExpandHierarchyItem(((FrameworkElement)cell.ParentRow).DataContext);
            }
        }

        private void EditTemplateButton_OnClick(Object sender, RoutedEventArgs e)
        { 
            var email = ((RadButton)sender).CommandParameter as MsEmailTemplate;
            if (email.IsBuilderEmail)
            {
                // The builder is set up from EmailId alone, so a template still at 0, which the
                // alert treats as unsaved, is stopped before any window is created.
                if (email.EmailId == 0)
                {
                    RadWindow.Alert("Please save the email before opening it in the builder");
                    return;
                }
                  
                 if (_emailBuilderWindow == null)
                     _emailBuilderWindow = new EmailBuilderWindow();

                _emailBuilderWindow.SetupDialog(email.EmailId);
                // The builder's dialog result is ignored and HasUpdates is not set here, unlike
                // the text editor path below.
                _emailBuilderWindow.ShowDialog();
                return;
            }

            if (_editorWindow == null)
                _editorWindow = new RegistryEmailTemplatesEditorPopup();

            _editorWindow.LoadContent(email.TemplateBodyText);
            if (_editorWindow.ShowDialog() == true)
            {
                email.TemplateBodyText = _editorWindow.GetContent();
                email.HasUpdates = true;
            }
        }

        private void FlagToDelete_OnClick(Object sender, RadRoutedEventArgs e)
        {
            // Works on EmailGrid's current selection, so several templates can be marked in one
            // click.
            foreach (var item in EmailGrid.SelectedItems)
            {
                if (item is MsEmailTemplate email)
                {
                    email.DeleteThis = true;
                }
            }
        }

        private void EditPowerShellButton_OnClick(Object sender, RoutedEventArgs e)
        {
            var script = ((RadButton)sender).CommandParameter as MsScript;
            if (_powerShellEditorWindow == null)
                _powerShellEditorWindow = new RegistryPowerShellScriptsEditorPopup();

            // Script text round-trips through the reused popup the same way as template bodies: it
            // is loaded before showing and copied back only on a true result.
            _powerShellEditorWindow.LoadContent(script.ScriptText);
            if (_powerShellEditorWindow.ShowDialog() == true)
            {
                script.ScriptText = _powerShellEditorWindow.GetContent();
                script.HasUpdates = true;
            }
        }

        private void EmailGrid_OnRowLoaded(Object sender, RowLoadedEventArgs e)
        {
            // Assigned on every row load, both true and false, so the expand control appears only
            // for templates that have child Items.
            if(e.Row is GridViewRow row && e.DataElement is MsEmailTemplate template)
                row.IsExpandable = template.Items.Any();
        }
    }
}
