/*
 * Code-behind that mirrors the email queue grid's selection into the panel's view model. Each
 * selection change rebuilds the view model's list from the grid's selected rows.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using RalreLia.Wpf.ViewModel.AuxPanel;
using RalreLia.Shared.Project.Registry;

namespace RalreLia.Wpf.View.AuxPanel
{
    /// <summary>
    /// Interaction logic for EmailQueueView.xaml
    /// </summary>
    public partial class EmailQueueView : UserControl
    {
        public EmailQueueView()
        {
            InitializeComponent();
        }

        private void EmailQueueGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            var viewModel = (AuxPanelViewModel)DataContext;

            // A fresh list replaces the old one before any check, so clearing the selection leaves
            // an empty list, not a stale one.
            viewModel.SelectedEmailQueue = new List<EmailQueue>();
            if (EmailQueueGridView.SelectedItems == null)
            {
                return;
            }

            foreach (EmailQueue queue in EmailQueueGridView.SelectedItems)
            {
                viewModel.SelectedEmailQueue.Add(queue);
            }
        }
    }
}
