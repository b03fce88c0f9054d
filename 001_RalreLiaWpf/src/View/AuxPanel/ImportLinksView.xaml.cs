/*
 * Code-behind for the import links panel: its one constructor builds the controls declared in
 * markup and adds no handlers or state.
 */
using System.Windows.Controls;
using RalreLia.Shared.Project.Notifications;
using Telerik.Windows.Controls;
using RalreLia.Wpf.ViewModel.AuxPanel;

namespace RalreLia.Wpf.View.AuxPanel
{
    /// <summary>
    /// Interaction logic for ImportLinksView.xaml
    /// </summary>
    public partial class ImportLinksView : UserControl
    {
        public ImportLinksView()
        {
            InitializeComponent();
        }
    }
}
