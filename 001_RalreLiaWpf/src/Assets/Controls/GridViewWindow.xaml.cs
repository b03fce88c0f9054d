/*
 * Hosts a grid window that shows an arbitrary sequence of objects under a header, with columns
 * generated from the items' public properties.
 */
using System.Collections.Generic;
using System.Windows;

namespace RalreLia.Wpf.Assets.Controls
{
    /// <summary>
    /// Interaction logic for GridViewWindow.xaml.
    /// </summary>
    public partial class GridViewWindow
    {
        public GridViewWindow()
        {
            InitializeComponent();
        }

        public void LoadData(string header, IEnumerable<object> items)
        {
            Header = header;
            // Columns are rebuilt from the bound items' properties each time ItemsSource changes.
            LocalGridView.AutoGenerateColumns = true;
            LocalGridView.ItemsSource = items;
        }

        public void LoadData(string header, IEnumerable<object> items, List<string> columns)
        {
            Header = header;
        }
    }
}
