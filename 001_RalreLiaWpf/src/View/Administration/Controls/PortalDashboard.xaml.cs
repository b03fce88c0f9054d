/*
 * Code-behind for a portal dashboard control, whose only logic copies a button's command parameter
 * text to the clipboard.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Administration.Controls
{
    public partial class PortalDashboard : UserControl
    {
        public PortalDashboard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Treats the sender as a FontIconOnlyButton, copies its CommandParameter text (empty when
        /// ToString gives null) and posts an MsMessage. Any failure, such as the clipboard being
        /// held elsewhere, shows an information box instead.
        /// </summary>
        private void CopyToClipBoard_OnButtonClick(object sender, EventArgs e)
        {
            try
            {
                var control = ((FontIconOnlyButton)sender);
                var str = control.CommandParameter.ToString();
                Clipboard.SetText(str ?? "");
                WeakReferenceMessenger.Default.Send(new MsMessage("Copied to clipboard", str));
            }
            catch (Exception)
            {
                MessageBox.Show("Clipboard access was unavailable, please try again.", "Clipboard Access", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

    }
}
