using System.Collections;

namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// Custom class that is used to pass events from the main grid to the details window
/// </summary>
public interface IGridObservableObject
{
    /// <summary>
    /// The event that fires when the user changes their single select selection.
    /// </summary>
    /// <param name="selectedItems">List of selected items</param>
    void PrimaryGridSelectionChanged(IList selectedItems);

    /// <summary>
    /// Whether to show the details panel
    /// </summary>
    public bool ShowDetailsPanel { get; set; }
}
