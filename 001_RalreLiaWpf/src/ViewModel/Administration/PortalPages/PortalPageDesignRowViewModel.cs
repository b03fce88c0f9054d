/*
 * Models one row of a portal page design grid with a column count and six cell slots. All six cell
 * view models are created when the row is built, whatever the column count. Callers use NumOfCells
 * to decide how many slots count. Contains and Remove look for a cell by comparing it against each
 * slot. Removing a cell empties its content but keeps the cell object in its slot.
 */
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

public class PortalPageDesignRowViewModel : PortalPageUIElementBaseViewModel<PortalPageDesignRow>
{
    /// <summary>
    /// Stays zero only until a constructor that takes a count sets it.
    /// </summary>
    private int _numOfCells = 0;
    private PortalPageDesignCellViewModel _cell1 = new PortalPageDesignCellViewModel();
    private PortalPageDesignCellViewModel _cell2 = new PortalPageDesignCellViewModel();
    private PortalPageDesignCellViewModel _cell3 = new PortalPageDesignCellViewModel();
    private PortalPageDesignCellViewModel _cell4 = new PortalPageDesignCellViewModel();
    private PortalPageDesignCellViewModel _cell5 = new PortalPageDesignCellViewModel();
    private PortalPageDesignCellViewModel _cell6 = new PortalPageDesignCellViewModel();

    public PortalPageDesignRowViewModel(PortalPageDesignRow model) : base("Row", model) { }

    /// <summary>
    /// A one column row, as made when a lone element is dropped between rows.
    /// </summary>
    public PortalPageDesignRowViewModel() : this(1) { }

    /// <summary>
    /// Chains to the model constructor first, so the base is set up with the name "Row" before the
    /// column count is assigned.
    /// </summary>
    public PortalPageDesignRowViewModel(int numOfCells) : this(new PortalPageDesignRow())
    {
        NumOfCells = numOfCells;
    }

    public int NumOfCells
    {
        get => _numOfCells;
        set
        {
            // The count is not checked against the six slots, so a value such as 0 or 8 is kept as
            // given.
            SetProperty(ref _numOfCells, value);
            // Description is computed from NumOfCells and has no setter of its own, so its change
            // has to be raised here for bound views to refresh.
            OnPropertyChanged(nameof(Description));
        }
    }

    /// <summary>
    /// For example, a count of 3 gives "3 Column Row".
    /// </summary>
    public string Description => $"{NumOfCells} Column Row";

    public PortalPageDesignCellViewModel Cell1 { get => _cell1; set => SetProperty(ref _cell1, value); }
    public PortalPageDesignCellViewModel Cell2 { get => _cell2; set => SetProperty(ref _cell2, value); }
    public PortalPageDesignCellViewModel Cell3 { get => _cell3; set => SetProperty(ref _cell3, value); }
    public PortalPageDesignCellViewModel Cell4 { get => _cell4; set => SetProperty(ref _cell4, value); }
    public PortalPageDesignCellViewModel Cell5 { get => _cell5; set => SetProperty(ref _cell5, value); }
    public PortalPageDesignCellViewModel Cell6 { get => _cell6; set => SetProperty(ref _cell6, value); }

    /// <summary>
    /// Compares the argument with each of the six slots using ==; a cell that is not one of them
    /// returns false.
    /// </summary>
    public bool Contains(PortalPageDesignCellViewModel cell)
    {
        return Cell1 == cell ||
               Cell2 == cell ||
               Cell3 == cell ||
               Cell4 == cell ||
               Cell5 == cell ||
               Cell6 == cell;
    }

    protected override string CreateControlLabel()
    {
        return string.Empty;
    }

    /// <summary>
    /// Clears the UIElement of every slot that matches and leaves the slot's cell view model in
    /// place. A cell that matches no slot changes nothing.
    /// </summary>
    internal void Remove(PortalPageDesignCellViewModel cell)
    {

        if (Cell1 == cell)
        {
            Cell1.UIElement = null;
        }
        if (Cell2 == cell)
        {
            Cell2.UIElement = null;
        }
        if (Cell3 == cell)
        {
            Cell3.UIElement = null;
        }
        if (Cell4 == cell)
        {
            Cell4.UIElement = null;
        }
        if (Cell5 == cell)
        {
            Cell5.UIElement = null;
        }
        if (Cell6 == cell)
        {
            Cell6.UIElement = null;
        }
    }
}
