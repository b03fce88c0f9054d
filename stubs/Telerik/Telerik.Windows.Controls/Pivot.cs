// Stand-in for Telerik UI for WPF, written from this program's calls: the pivot data provider,
// field list and pivot grid. The stand-in has no aggregation engine: the pivot grid lists the
// provider's rows as they are, and its export holds that table.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Pivot.Core;
using Telerik.Windows.Controls.Pivot.Export;

namespace Telerik.Pivot.Core
{
    /// <summary>The rows a pivot works on, and how they are grouped and summed.</summary>
    public class LocalDataSourceProvider : INotifyPropertyChanged
    {
        private object _itemsSource;

        public event PropertyChangedEventHandler PropertyChanged;

        public object ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ItemsSource)));
            }
        }

        /// <summary>The names of the fields of the source rows.</summary>
        internal IEnumerable<string> FieldNames => ItemsSource switch
        {
            DataTable table => table.Columns.Cast<DataColumn>().Select(c => c.ColumnName),
            DataView view => view.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName),
            IEnumerable items => items.Cast<object>().FirstOrDefault() is { } first
                ? TypeDescriptor.GetProperties(first).Cast<PropertyDescriptor>().Select(p => p.Name)
                : Enumerable.Empty<string>(),
            _ => Enumerable.Empty<string>(),
        };

        /// <summary>The source rows as a list the grid can show.</summary>
        internal IEnumerable Rows => ItemsSource switch
        {
            DataTable table => table.DefaultView,
            IEnumerable items => items,
            _ => null,
        };

        /// <summary>Moves a control's handler from the old provider of a change to the new one, and runs it once.</summary>
        internal static void Follow(DependencyPropertyChangedEventArgs e, PropertyChangedEventHandler handler)
        {
            if (e.OldValue is LocalDataSourceProvider oldProvider)
            {
                oldProvider.PropertyChanged -= handler;
            }

            if (e.NewValue is LocalDataSourceProvider provider)
            {
                provider.PropertyChanged += handler;
            }

            handler(null, null);
        }
    }

    /// <summary>The series of a pivot chart, drawn from a pivot data provider.</summary>
    public class PivotChartViewModel : DependencyObject
    {
        public static readonly DependencyProperty DataProviderProperty =
            DependencyProperty.Register(nameof(DataProvider), typeof(LocalDataSourceProvider), typeof(PivotChartViewModel), new PropertyMetadata(null));

        public LocalDataSourceProvider DataProvider
        {
            get => (LocalDataSourceProvider)GetValue(DataProviderProperty);
            set => SetValue(DataProviderProperty, value);
        }

        public string PivotAxis { get; set; } = "Rows";

        public IEnumerable SeriesSource { get; } = new ObservableCollection<object>();
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>Lists the fields of a pivot data provider.</summary>
    public class RadPivotFieldList : ListBox
    {
        public static readonly DependencyProperty DataProviderProperty =
            DependencyProperty.Register(nameof(DataProvider), typeof(LocalDataSourceProvider), typeof(RadPivotFieldList),
                new PropertyMetadata(null, (d, e) => LocalDataSourceProvider.Follow(e, ((RadPivotFieldList)d).OnProviderChanged)));

        public LocalDataSourceProvider DataProvider
        {
            get => (LocalDataSourceProvider)GetValue(DataProviderProperty);
            set => SetValue(DataProviderProperty, value);
        }

        private void OnProviderChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemsSource = DataProvider?.FieldNames.ToList();
        }
    }

    /// <summary>Shows the rows of its data provider in a table.</summary>
    public class RadPivotGrid : DataGrid
    {
        public static readonly DependencyProperty DataProviderProperty =
            DependencyProperty.Register(nameof(DataProvider), typeof(LocalDataSourceProvider), typeof(RadPivotGrid),
                new PropertyMetadata(null, (d, e) => LocalDataSourceProvider.Follow(e, ((RadPivotGrid)d).OnProviderChanged)));

        public RadPivotGrid()
        {
            IsReadOnly = true;
            AutoGenerateColumns = true;
        }

        public LocalDataSourceProvider DataProvider
        {
            get => (LocalDataSourceProvider)GetValue(DataProviderProperty);
            set => SetValue(DataProviderProperty, value);
        }

        private void OnProviderChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemsSource = DataProvider?.Rows;
        }
    }
}

namespace Telerik.Windows.Controls.Pivot.Export
{
    /// <summary>One cell of an exported pivot.</summary>
    public class PivotExportCellInfo
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public int RowSpan { get; set; } = 1;

        public int ColumnSpan { get; set; } = 1;

        public object Value { get; set; }

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;

        public int Indent { get; set; }

        public Brush Background { get; set; }

        public Brush Foreground { get; set; }

        public Brush BorderBrush { get; set; }

        public Thickness? BorderThickness { get; set; }

        public FontWeight? FontWeight { get; set; }
    }

    /// <summary>The cells of an exported pivot.</summary>
    public class PivotExportModel
    {
        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        public List<PivotExportCellInfo> Cells { get; } = new();
    }

    public static class PivotExportExtensions
    {
        /// <summary>The table the pivot grid shows: a header row of field names, then the rows.</summary>
        public static PivotExportModel GenerateExport(this RadPivotGrid pivot)
        {
            var model = new PivotExportModel();
            var fields = pivot.DataProvider?.FieldNames.ToList() ?? new List<string>();
            var rows = pivot.DataProvider?.Rows?.Cast<object>().ToList() ?? new List<object>();
            if (fields.Count == 0)
            {
                return model;
            }

            for (var c = 0; c < fields.Count; c++)
            {
                model.Cells.Add(new PivotExportCellInfo { Row = 0, Column = c, Value = fields[c], FontWeight = FontWeights.Bold });
            }

            for (var r = 0; r < rows.Count; r++)
            {
                for (var c = 0; c < fields.Count; c++)
                {
                    var value = rows[r] is DataRowView view ? view[fields[c]] : TypeDescriptor.GetProperties(rows[r])[fields[c]]?.GetValue(rows[r]);
                    model.Cells.Add(new PivotExportCellInfo { Row = r + 1, Column = c, Value = value is System.DBNull ? null : value });
                }
            }

            model.RowCount = rows.Count + 1;
            model.ColumnCount = fields.Count;
            return model;
        }
    }
}
