/*
 * Code-behind for grids of process and sub-process items. When a row is added, it gives the new
 * item a display order above the current maximum. After a row edit, it flags the edited data as
 * updated if that data implements IHasUpdates. Any pending edit is committed when the mouse leaves
 * a grid.
 */
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Processes;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Administration.Controls;

/// <summary>
/// Interaction logic for ProcessAdmin.xaml
/// </summary>
public partial class ProcessAdmin : UserControl
{
    public ProcessAdmin()
    {
        InitializeComponent();
    }

    private void ProcessGrid_AddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
    {
        // The grid's ItemsSource must be a List<ProcessItem>, or this cast throws.
        var items = (List<ProcessItem>)((RadGridView)sender).ItemsSource;
        var highestNumber = 1;
        foreach (var processItem in items)
        {
            if (processItem.DisplayOrder > highestNumber)
            {
                highestNumber = processItem.DisplayOrder;
            }
        }
        // The count starts at 1, so existing orders 3 and 7 give 7 + 2 = 9, while an empty list
        // gives 3.
        highestNumber += 2;
        e.NewObject = new ProcessItem() { DisplayOrder = highestNumber };
    }

    private void SubProcessGrid_AddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
    {
        // Works the same way as the process grid, over a List<SubProcessItem>.
        var items = (List<SubProcessItem>)((RadGridView)sender).ItemsSource;
        var highestNumber = 1;
        foreach (var processItem in items)
        {
            if (processItem.DisplayOrder > highestNumber)
            {
                highestNumber = processItem.DisplayOrder;
            }
        }
        highestNumber += 2;
        e.NewObject = new SubProcessItem() { DisplayOrder = highestNumber };
    }

    private void GridView_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
    {
        // Data that does not implement IHasUpdates is left unflagged.
        if(e.NewData is IHasUpdates i)
            i.HasUpdates = true;
    }

    /// <summary>
    /// Commits an open row edit on leaving, which in turn raises RowEditEnded and flags the row.
    /// </summary>
    private void GridView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        ((GridViewDataControl)sender).CommitEdit();
    }
}
