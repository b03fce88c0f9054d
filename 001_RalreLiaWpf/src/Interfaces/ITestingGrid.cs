using System.Collections;

namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// Provided as an example of how to get selected
/// items from the inner-most grid.
/// </summary>
public interface ITestingGrid
{
    /// <summary>
    /// Fires when the user changes their single selection
    /// </summary>
    /// <param name="selectedItems">This is the select items in the scope of the implementing class</param>
    void TestingGridSelectionChanged(IList selectedItems);
}
