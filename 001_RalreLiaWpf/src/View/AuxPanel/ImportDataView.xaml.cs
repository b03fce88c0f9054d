/*
 * Code-behind for the import data panel: its one constructor builds the controls declared in
 * markup and adds no handlers or state.
 */
using System.Windows.Controls;
using RalreLia.Shared.Project.Notifications;
using Telerik.Windows.Controls;
using RalreLia.Wpf.ViewModel.AuxPanel;

namespace RalreLia.Wpf.View.AuxPanel
{
    /// <summary>
    /// Interaction logic for ImportDataView.xaml
    /// </summary>
    public partial class ImportDataView : UserControl
    {
        public ImportDataView()
        {
            InitializeComponent();
        }
    }
}
