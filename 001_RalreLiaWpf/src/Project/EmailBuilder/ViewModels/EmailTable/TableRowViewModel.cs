using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Project.EmailBuilder.EmailElements;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable;

/// <summary>
/// ViewModel that represents a row within an Email table.
/// A row is constructed from a list of individual cells.
/// </summary>
public class TableRowViewModel : ElementViewModelBase<TableRow>
{
    /// <summary>
    /// Every row always holds this many cells; rows with fewer columns hide the extra cells instead
    /// of removing them.
    /// </summary>
    private const int MaxCells = 6; //this is the maximum allowable cell for a row as defined here: https://github.com/wix/wix-email-editor

    /// <summary>
    /// Initialize the Cells and the commands, then set the number of visible cells
    /// </summary>
    /// <param name="numOfVisibleCells">number of visible cells in this row</param>
    public TableRowViewModel(int numOfVisibleCells)
    {
        // Builds all six cells before the visible count is set, because the setter resizes cells
        // by index.
        InitTableRowViewModel();

        NumOfVisibleCells = numOfVisibleCells;
        
        Style = new RowStyleViewModel();
    }

    /// <summary>
    /// Takes an instance of model and creates ViewModels with it.
    /// </summary>
    /// <param name="model">the row model to load</param>
    public TableRowViewModel(TableRow model)
    {
        InitTableRowViewModel();

        Style = new RowStyleViewModel(model.Style);
        // The model holds only visible cells, so its count becomes the visible count; counts above
        // six are clamped by the setter, and only the first six cells are loaded.
        NumOfVisibleCells = model.Cells.Count;        
        
        int cellIndex = 0;
        foreach (var modelCell in model.Cells)
        {
            Cells[cellIndex].Load(
                modelCell.Style,
                modelCell.Content);
            cellIndex++;
        }
    }

    /// <summary>
    /// Creates a new TableRowViewModel
    /// </summary>
    public static TableRowViewModel NewTableRowViewModel(int numOfVisibleCells)
    {
        return new TableRowViewModel(numOfVisibleCells);
    }
    
    /// <summary>
    /// Creates a new TableRowViewModel configured with 2 cells with width specified
    /// </summary>
    public static TableRowViewModel NewTableRowViewModel(int cell1, int cell2)
    {
        // Arguments are half-widths: each is doubled, so (3, 3) gives 6 and 6. Any sum other than
        // 12 is corrected by the smoothing pass.
        var tableRowViewModel = new TableRowViewModel(2);
        tableRowViewModel.Cells[0].CellStyle.Width = cell1 * 2;
        tableRowViewModel.Cells[1].CellStyle.Width = cell2 * 2;
        tableRowViewModel.SmoothCellWidths(null);
        return tableRowViewModel;
    }

    /// <summary>
    /// Creates a new TableRowViewModel configured with 3 cells with width specified
    /// </summary>
    public static TableRowViewModel NewTableRowViewModel(int cell1, int cell2, int cell3)
    {
        var tableRowViewModel = new TableRowViewModel(3);
        tableRowViewModel.Cells[0].CellStyle.Width = cell1 * 2;
        tableRowViewModel.Cells[1].CellStyle.Width = cell2 * 2;
        tableRowViewModel.Cells[2].CellStyle.Width = cell3 * 2;
        tableRowViewModel.SmoothCellWidths(null);
        return tableRowViewModel;
    }

    /// <summary>
    /// Sets up the Cells and commands for this row.
    /// Hidden behind a method.  Constructor is used when initialising a new object.
    /// </summary>
    private void InitTableRowViewModel()
    {
        //Initializing Commands
        AddCellCommand = new RelayCommand(AddCell);
        RemoveCellCommand = new RelayCommand(RemoveCell);
        IncreaseCellWidthCommand = new RelayCommand<TableCellViewModel>(IncreaseCellWidth);
        DecreaseCellWidthCommand = new RelayCommand<TableCellViewModel>(DecreaseCellWidth);
        ShiftCellLeftCommand = new RelayCommand<TableCellViewModel>(ShiftCellLeft);
        ShiftCellRightCommand = new RelayCommand<TableCellViewModel>(ShiftCellRight);
        ClearCellCommand = new RelayCommand<TableCellViewModel>(ClearCell);

        //Populate the cells
        for (int i = 0; i < MaxCells; i++)
        {
            var cell = new TableCellViewModel();
            Cells.Add(cell);
        }

        // Runs with all six cells visible: each cell first gets width 1, and smoothing then widens
        // them to reach 12, giving 2 each.
        SmoothCellWidths(null);
    }
    
    internal bool IsConstructionRow { get; set; }

    /// <summary>
    /// Whether the current row is a row that contains a wrapper content widget.
    /// </summary>
    public bool IsWrapperContentRow { get; set; }

    #region Bindable Properties

    private int _numOfVisibleCells = MaxCells;
    /// <summary>
    /// Used by the table to control how many cells are visible in the row (some rows may only visibly display 2 or three cells, therefore the rest need to be hidden)
    /// </summary>
    public int NumOfVisibleCells
    {
        get => _numOfVisibleCells;
        set
        {
            // Clamps the count to the range 1 to MaxCells, so a row always shows at least one
            // cell.
            if (value <= 0)
                value = 1;

            if (value > MaxCells)
                value = MaxCells;

            SetProperty(ref _numOfVisibleCells, value);
            
            // Called after every count change, so hidden cells go to width 0 and the visible
            // widths sum back to 12.
            SmoothCellWidths(null);
        }
    }

    private bool _isReadOnly;
    /// <summary>
    /// Controls whether the 'read only button' is available on the Email Row UI control
    /// </summary>
    public bool IsReadOnly
    {
        get => _isReadOnly;
        set => SetProperty(ref _isReadOnly, value);
    }

    /// <summary>
    /// Disables the resize UI buttons if readonly is set.
    /// </summary>
    public bool DisableResizeUiButtons => IsReadOnly || IsWrapperContentRow;

    private ObservableCollection<TableCellViewModel> _cells = new();
    /// <summary>
    /// A collection of Cells in the table
    /// </summary>
    public ObservableCollection<TableCellViewModel> Cells
    {
        get => _cells;
        set => SetProperty(ref _cells, value);
    }
    
    public RowStyleViewModel Style { get; }

    #endregion

    #region Commands

    /// <summary>
    /// Command that adds a new cell to the table
    /// </summary>
    public ICommand AddCellCommand { get; private set; }

    /// <summary>
    /// Adds a new cell to the row and rebalances the widths.
    /// </summary>
    private void AddCell()
    {
        if (NumOfVisibleCells < MaxCells)
        {
            NumOfVisibleCells++;
        }

        SmoothCellWidths(null);
    }

    /// <summary>
    /// Command that removes the last visible cell from the table.
    /// </summary>
    public ICommand RemoveCellCommand { get; private set; }

    /// <summary>
    /// Removes a cell from the row and rebalances the row widths.
    /// </summary>
    private void RemoveCell()
    {
        if (NumOfVisibleCells > 1)
            NumOfVisibleCells--;

        SmoothCellWidths(null);
    }

    /// <summary>
    /// Command to shift the passed in cell left one position in the row
    /// </summary>
    public ICommand ShiftCellLeftCommand { get; private set; }
    
    private void ShiftCellLeft(TableCellViewModel cell)
    {
        var i = Cells.IndexOf(cell);
        if (i > 0)
        {
            // Only the content is swapped; each cell keeps its own style and width.
            var tempCell = Cells[i - 1].Content;
            Cells[i - 1].Content = Cells[i].Content;
            Cells[i].Content = tempCell;
        }
    }                                

    /// <summary>
    /// Command to shift the passed in cell right one position in the row
    /// </summary>
    public ICommand ShiftCellRightCommand { get; private set; }
    
    private void ShiftCellRight(TableCellViewModel cell)
    {
        var i = Cells.IndexOf(cell);
        // Stops at the last visible cell, so content never moves into a hidden cell.
        if (i < NumOfVisibleCells - 1 && i >= 0)
        {
            var tempCell = Cells[i + 1].Content;
            Cells[i + 1].Content = Cells[i].Content;
            Cells[i].Content = tempCell;
        }
    }
    
    /// <summary>
    /// Command to clear the passed in cell by replacing the content with an empty WidgetViewModel.
    /// </summary>
    public ICommand ClearCellCommand { get; private set; }
    
    private void ClearCell(TableCellViewModel cell)
    {
        cell.Content = new EmptyWidgetViewModel();
    }
    
    /// <summary>
    /// Command to increase the width of the passed in Cell.
    /// </summary>
    public ICommand IncreaseCellWidthCommand { get; private set; }
    
    private void IncreaseCellWidth(TableCellViewModel cell)
    {
        // Leaves at least one column for each other visible cell: with 3 visible cells, the
        // maximum width is 10.
        var maxWidth = 12 - NumOfVisibleCells + 1;
        if (cell.CellStyle.Width < maxWidth)
            cell.CellStyle.Width++;
        
        // The resized cell is passed in so the smoothing steps adjust its neighbour instead of
        // undoing the change.
        SmoothCellWidths(cell);
    }

    /// <summary>
    /// Command to decrease the width of the passed in Cell.
    /// </summary>
    public ICommand DecreaseCellWidthCommand { get; private set; }
    
    private void DecreaseCellWidth(TableCellViewModel cell)
    {
        // Width 1 is the minimum for a visible cell, so it never drops to 0.
        if (cell.CellStyle.Width > 1 && NumOfVisibleCells >= 1)
            cell.CellStyle.Width--;
        
        SmoothCellWidths(cell);
    }
    
    public void UnSelectAllCells(TableCellViewModel excludeCell = null)
    {
        foreach (var cell in Cells)
        {
            // Passing null clears the selection on every cell.
            if (excludeCell == null || excludeCell != cell)
            {
                cell.IsSelected = false;
            }
        }
    }

    #endregion
    
    /// <summary>
    /// Method adjust the widths of all the cells in the row to make them even and if it makes sense.
    /// </summary>
    /// <param name="excludeCell">the adjusted cell that needs to exclude from adjustment</param>
    private void SmoothCellWidths(TableCellViewModel excludeCell)
    {
        //Ensure all non-visible cells have a width of 0 and all visible cells have a width >= 1
        for (var i = 0; i < Cells.Count; i++)
        {
            if (i < NumOfVisibleCells)
            {
                if (Cells[i].CellStyle.Width <= 0)
                    Cells[i].CellStyle.Width = 1;
            }
            else
            {
                Cells[i].CellStyle.Width = 0;
            }
        }

        //Check the width matches 12 ... max cell size of the table.  If not, correct it.
        var sum = SumCellWidths();
        // Each step changes one width by one column, so the loop repeats until the total reaches
        // 12.
        while (sum != 12)
        {
            if (sum > 12)
            {
                AutoDecreaseCellWidth(excludeCell);
            }
            else
            {
                AutoIncreaseCellWidth(excludeCell);
            }

            sum = SumCellWidths();
        }
    }

    /// <summary>
    /// Increase the width of the next cell that has the smallest width
    /// </summary>
    /// <param name="excludeCell">the adjusted cell that needs to exclude from adjustment</param>
    private void AutoIncreaseCellWidth(TableCellViewModel excludeCell)
    {
        // IndexOf(null) is -1, so without an excluded cell the starting candidate is the first
        // cell.
        var i = Cells.IndexOf(excludeCell);
        // The neighbour to the right of the excluded cell takes up the slack; for the last visible
        // cell, the neighbour to its left.
        var nextCell = Cells[i + 1 < NumOfVisibleCells ? i + 1 : Math.Max(i - 1, 0)];
        
        if (excludeCell == null)
        {
            // With no excluded cell, the narrowest visible cell is widened; on ties the earliest
            // one wins, so the extra columns are spread from the left.
            for (var j = 0; j < Cells.Count; j++)
            {
                if (excludeCell != null && Cells[j] == excludeCell)
                    continue;

                if (j >= NumOfVisibleCells)
                    continue;

                if (nextCell.CellStyle.Width > Cells[j].CellStyle.Width)
                    nextCell = Cells[j];
            }
        }

        nextCell.CellStyle.Width++;
    }

    /// <summary>
    /// Decrease the width of the next cell that is empty and has the biggest width,
    /// if not found then just decrease the cell that has the biggest width.
    /// </summary>
    /// <param name="excludeCell">the adjusted cell that needs to exclude from adjustment</param>
    private void AutoDecreaseCellWidth(TableCellViewModel excludeCell)
    {
        var i = Cells.IndexOf(excludeCell);
        var nextCell = Cells[i + 1 < NumOfVisibleCells ? i + 1 : Math.Max(i - 1, 0)];
        if (nextCell.CellStyle.Width <= 1)
            nextCell = Cells.LastOrDefault(c => c != excludeCell && c.CellStyle.Width > 1) ?? nextCell;

        if (excludeCell == null)
        {
            // Empty cells are shrunk before cells with content, and the last match is chosen; a
            // cell at width 1 is never shrunk.
            nextCell = Cells.LastOrDefault(c => c.Content.WidgetType == WidgetFactory.WidgetTypes.Empty && c.CellStyle.Width > 1);
            nextCell ??= Cells.LastOrDefault(c => c.CellStyle.Width > 1);
        }

        nextCell.CellStyle.Width--;
    }

    /// <summary>
    /// Sums the widths of all the table cells in the row
    /// </summary>
    private int SumCellWidths()
    {
        int sum = 0;
        int count = 1;
        
        foreach (var cell in Cells)
        {
            if (count <= NumOfVisibleCells)
                sum += cell.CellStyle.Width;
            count++;
        }

        return sum;
    }

    /// <summary>
    /// Returns the Model (serializable class) that has been constructed from the ViewModel.
    /// </summary>
    public virtual TableRow GetModel()
    {
        var tableRow = new TableRow()
        {
            Style = Style.GetModel(),
            Cells = new CellCollection()
        };

        // Only visible cells are exported; hidden cells and their content are dropped from the
        // model.
        for (int i = 0; i < NumOfVisibleCells; i++)
            tableRow.Cells.Add(Cells[i].GetModel());

        return tableRow;
    }
}
