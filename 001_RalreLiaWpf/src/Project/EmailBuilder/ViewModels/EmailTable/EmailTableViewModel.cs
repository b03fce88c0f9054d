using System.Collections.ObjectModel;
using System.ComponentModel;
using RalreLia.Shared.Project.EmailBuilder.EmailElements;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable;

/// <summary>
/// Class that represents an Email Table.  An email table is made up of TableRows.
/// TableRows in turn are made up of TableCells.
/// </summary>
public class EmailTableViewModel : ElementViewModelBase<Table>
{
    private bool _isReadOnly;
    private TableRowViewModel _selectedRow;
    
    #region Bindable Properties

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set => SetProperty(ref _isReadOnly, value);
    }
    
    public TableRowViewModel SelectedRow
    {
        get => _selectedRow;
        set => SetProperty(ref _selectedRow, value);
    }
    
    /// <summary>
    /// Collection of TableRows.  Each TableRow is an Observable Collection because rows can be added or removed from the table.
    /// </summary>
    public ObservableCollection<TableRowViewModel> Rows { get; } = new();

    public TableStyleViewModel Style { get; } = new TableStyleViewModel();

    #endregion
    
    public EmailTableViewModel()
    {

    }
    
    /// <summary>
    /// Style is assigned here so the get-only property holds the loaded style rather than the
    /// default from its initialiser.
    /// </summary>
    public EmailTableViewModel(Table model)
    {
        Style = new TableStyleViewModel(model.Style);

        // Rows are built with ToList before being added, so all row view models exist before the
        // observable collection raises its first change.
        model.Rows
            .Select(r => new TableRowViewModel(r))
            .ToList()
            .ForEach(AddRow);
    }
    
    /// <summary>
    /// Removes a row from the observable collection of Rows
    /// </summary>
    /// <param name="row">row to be removed</param>
    public void RemoveRow(TableRowViewModel row)
    {
        // A row that is not in the collection is ignored, because Remove then returns false.
        Rows.Remove(row);
    }

    /// <summary>
    /// Appends a TableRow to the observable collection of 'Rows' List
    /// </summary>
    public void AddRow(TableRowViewModel row)
    {
        Rows.Add(row);
    }
    
    /// <summary>
    /// Returns the Model (serializable class) that has been constructed from the ViewModel.
    /// </summary>
    public virtual Table GetModel()
    {
        var table = new Table()
        {
            Style = Style.GetModel(),
            Rows = new RowCollection()
        };

        // Rows are exported in their on-screen order.
        foreach (var row in Rows)
            table.Rows.Add(row.GetModel());

        return table;
    }
}
