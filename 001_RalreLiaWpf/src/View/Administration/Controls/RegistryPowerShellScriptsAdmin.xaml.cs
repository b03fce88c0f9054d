/*
 * Code-behind for an admin grid of PowerShell scripts. Edits are committed when the mouse leaves
 * the grid, and rows whose edit ends are marked changed through IHasUpdates. Script text is edited
 * in a popup that is created on first use and then reused. The text is copied back and flagged
 * only when the dialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Registry;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Administration.Controls
{
    /// <summary>
    /// Interaction logic for RegistryPowerShellScriptsAdmin.xaml
    /// </summary>
    public partial class RegistryPowerShellScriptsAdmin : UserControl
    {
        private RegistryPowerShellScriptsEditorPopup _powerShellEditorWindow;

        public RegistryPowerShellScriptsAdmin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Committing on mouse leave ends any open cell edit, so typed values reach the bound
        /// object.
        /// </summary>
        private void GridView_MouseLeave(Object sender, MouseEventArgs e)
        {
            ((GridViewDataControl)sender).CommitEdit();
        }

        private void GridView_RowEditEnded(Object sender, GridViewRowEditEndedEventArgs e)
        {
            if (e.NewData is IHasUpdates i)
                i.HasUpdates = true;
        }

        private void EditPowerShellButton_OnClick(Object sender, RoutedEventArgs e)
        {
            var script = ((RadButton)sender).CommandParameter as MsScript;
            if (_powerShellEditorWindow == null)
                _powerShellEditorWindow = new RegistryPowerShellScriptsEditorPopup();

            // Loading before each show keeps the reused popup from showing an earlier script, and
            // a cancelled dialog leaves ScriptText and HasUpdates untouched.
            _powerShellEditorWindow.LoadContent(script.ScriptText);
            if(_powerShellEditorWindow.ShowDialog() == true)
            {
                script.ScriptText = _powerShellEditorWindow.GetContent();
                script.HasUpdates = true;
            }
        }
    }
}
