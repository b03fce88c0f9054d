using System.Windows;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Wpf.ViewModel.Reporting;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Telerik.Windows;

namespace RalreLia.Wpf.View.Reporting.Support
{
    /// <summary>
    /// Interaction logic for DataMiningBlueprintColumnsPanel.xaml
    /// </summary>
    public partial class DataMiningBlueprintColumnsPanel
    {
        public DataMiningBlueprintColumnsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The add command takes the column id paired with the picked tree item; the menu's Tag
        /// holds the column, the clicked item's DataContext the blueprint or folder.
        /// </summary>
        private void AddBlueprintToColumn_ItemClick(object sender, RadRoutedEventArgs e)
        {
            if (sender is FrameworkElement { Tag: BlueprintColumnUI column } &&
                (e.OriginalSource as FrameworkElement)?.DataContext is BlueprintTreeItem item &&
                DataContext is DataMiningReportViewModel viewModel)
            {
                viewModel.AddBlueprintToColumnCommand.Execute(new KeyValuePair<Guid, BlueprintTreeItem>(column.Id, item));
            }
        }

        /// <summary>
        /// The remove command takes the column id paired with the item, a pair that a XAML binding
        /// cannot build. The button's Tag holds the column, its DataContext the item.
        /// </summary>
        private void RemoveBlueprintFromColumn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement { DataContext: BlueprintSimpleItem item, Tag: BlueprintColumnUI column } &&
                DataContext is DataMiningReportViewModel viewModel)
            {
                viewModel.RemoveBlueprintFromColumnCommand.Execute(new KeyValuePair<Guid, BlueprintSimpleItem>(column.Id, item));
            }
        }
    }
}
