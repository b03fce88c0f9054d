using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Reporting.Support;

/// <summary>
/// Edits the column group and display format of each column of a report result. ColumnLayouts
/// holds the columns given a group or a format once Apply is pressed.
/// </summary>
public partial class DataMiningColumnLayoutWindow : ProjectWindowBase
{
    private List<LayoutColumn> _rows = new();

    public DataMiningColumnLayoutWindow()
    {
        InitializeComponent();
    }

    public List<LayoutColumn> ColumnLayouts { get; private set; } = new();

    /// <summary>
    /// One row per result column in column order, starting from the layout the result was run
    /// with.
    /// </summary>
    public void Init(DataminingReportResult result)
    {
        DialogResult = null;
        _rows = result.Columns.OrderBy(c => c.Key).Select(c =>
        {
            var saved = result.ColumnLayouts.FirstOrDefault(l => l.PrefixedName == c.Value.PrefixedName);
            return saved != null ? new LayoutColumn(saved) : new LayoutColumn { PrefixedName = c.Value.PrefixedName };
        }).ToList();
        LayoutGrid.ItemsSource = _rows;
    }

    private void Apply_Click(object sender, RoutedEventArgs e)
    {
        LayoutGrid.CommitEdit();
        ColumnLayouts = _rows.Where(r => !string.IsNullOrWhiteSpace(r.ColumnGroupName) || !string.IsNullOrWhiteSpace(r.DataFormatString)).ToList();
        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
