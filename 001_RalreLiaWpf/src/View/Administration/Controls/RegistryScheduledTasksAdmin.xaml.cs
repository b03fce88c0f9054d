using System;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Administration.Controls
{
    /// <summary>
    /// Interaction logic for RegistryScheduledTasksAdmin.xaml
    /// </summary>
    public partial class RegistryScheduledTasksAdmin : UserControl
    {
        public RegistryScheduledTasksAdmin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast assumes the sender is a Telerik grid, since only PrimaryGrid's MouseLeave is
        /// wired here.
        /// </summary>
        private void GridView_MouseLeave(Object sender, MouseEventArgs e)
        {
            //Must close edit mode, otherwise you can loose data changes
            ((GridViewDataControl)sender).CommitEdit();
        }
    }
}
