using System.Windows;
using System.Windows.Controls;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Wpf.ViewModel.Reporting.Support;

namespace RalreLia.Wpf.View.Reporting.Support
{
    /// <summary>
    /// Interaction logic for DataMiningExpressionColumnsPanel.xaml
    /// </summary>
    public partial class DataMiningExpressionColumnsPanel
    {
        public DataMiningExpressionColumnsPanel()
        {
            InitializeComponent();
        }

        private void AddColorStyleRuleColumn_Click(object sender, RoutedEventArgs e)
        {
            ((ExpressionColumnViewModel)DataContext).ColorStyleRuleColumns.Add(new ColorStyleRuleColumn());
        }

        /// <summary>
        /// The picker's DataContext is the colour rule column; a name already listed is not added
        /// again. The picker is cleared after each pick, so the same name can be picked again once
        /// removed.
        /// </summary>
        private void AddTargetColumn_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not ComboBox { DataContext: ColorStyleRuleColumn column, SelectedValue: string name } picker)
                return;

            if (!column.TargetColumns.Contains(name))
                column.TargetColumns.Add(name);

            picker.SelectedIndex = -1;
        }

        /// <summary>
        /// The button's DataContext is the target column's name, its Tag the colour rule column.
        /// </summary>
        private void RemoveTargetColumn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement { DataContext: string name, Tag: ColorStyleRuleColumn column })
            {
                column.TargetColumns.Remove(name);
            }
        }
    }
}
