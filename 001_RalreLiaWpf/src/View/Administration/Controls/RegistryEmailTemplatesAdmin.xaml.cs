/*
 * Code-behind for an admin control that edits email templates in a grid. Grid edits are committed
 * when the mouse leaves the grid. Any row whose edit ends, that gains a sub-template, or that gets
 * new body text is marked through HasUpdates, and selected rows are marked through DeleteThis.
 * Body text is edited in one popup window, created on first use and kept for later edits. Text is
 * written back only when that dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Registry;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Administration.Controls
{
    /// <summary>
    /// Interaction logic for RegistryEmailTemplatesAdmin.xaml
    /// </summary>
    public partial class RegistryEmailTemplatesAdmin : UserControl
    {
        /// <summary>
        /// Created on the first edit click and reused for each later one.
        /// </summary>
        private RegistryEmailTemplatesEditorPopup _editorWindow;
        public RegistryEmailTemplatesAdmin()
        {
            InitializeComponent();
        }

        private void GridView_MouseLeave(Object sender, MouseEventArgs e)
        {
            //Must close edit mode, otherwise you can loose data changes
            ((RadGridView)sender).CommitEdit();
        }

        private void GridView_RowEditEnded(Object sender, GridViewRowEditEndedEventArgs e)
        {
            // Only objects implementing IHasUpdates are flagged; other row types pass through
            // unchanged.
            if (e.NewData is IHasUpdates i)
                i.HasUpdates = true;
        }

        private void AddSubButton_OnClick(Object sender, RoutedEventArgs e)
        {
            // The parent template comes from the clicked button's CommandParameter, and the new
            // child is flagged from creation so it counts as changed before any edit.
            if (e.Source is RadButton button && button.CommandParameter is MsEmailTemplate mrRule)
                mrRule.Items.Add(new MsEmailTemplate { HasUpdates = true});
        }

        private void EditTemplateButton_OnClick(Object sender, RoutedEventArgs e)
        {
            var email = ((RadButton)sender).CommandParameter as MsEmailTemplate;
            if (_editorWindow == null)
                _editorWindow = new RegistryEmailTemplatesEditorPopup();

            // The popup is loaded before each show, so a reused instance never shows the previous
            // template's body.
            _editorWindow.LoadContent(email.TemplateBodyText);
            if(_editorWindow.ShowDialog() == true)
            {
                email.TemplateBodyText = _editorWindow.GetContent();
                email.HasUpdates = true;
            }
        }

        private void FlagToDelete_OnClick(Object sender, RadRoutedEventArgs e)
        {
            // Selected templates are only flagged here; none are removed from the collection.
            foreach (var item in EmailTemplateTreeList.SelectedItems)
            {
                if (item is MsEmailTemplate mrRule)
                {
                    mrRule.DeleteThis = true;
                }
            }
        }
    }
}
