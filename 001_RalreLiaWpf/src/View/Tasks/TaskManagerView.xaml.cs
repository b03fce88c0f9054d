using System.Linq;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.ViewModel.Tasks;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;

namespace RalreLia.Wpf.View.Tasks;

/// <summary>
/// The task manager page that the main menu opens: the tasks as a list or as a board of process
/// columns, with the chosen task's details beside them.
/// </summary>
public partial class TaskManagerView : UserControl
{
    private readonly TaskManagerViewModel _viewModel;

    public TaskManagerView()
    {
        InitializeComponent();
        _viewModel = Ioc.Default.GetService<TaskManagerViewModel>();
        DataContext = _viewModel;
        DragDropManager.AddDropHandler(TaskBoard, TaskBoard_OnDrop);
    }

    private void TasksGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        // The bulk actions act on every selected task.
        _viewModel.PrimaryGridSelectionChanged(TasksGridView.SelectedItems);
    }

    /// <summary>
    /// The move and tag submenus list processes and tags; a click on one of them acts on the
    /// selected tasks with the clicked entry.
    /// </summary>
    private void TasksContextMenu_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        if (e.OriginalSource is not System.Windows.Controls.MenuItem clicked) return;

        var entry = clicked.DataContext;
        if (MoveProcessMenuItem.Items.Contains(entry)) _viewModel.GridCxtMoveProcessCommand.Execute(entry);
        else if (AddTagMenuItem.Items.Contains(entry)) _viewModel.GridCxtAddTagCommand.Execute(entry);
        else if (RemoveTagMenuItem.Items.Contains(entry)) _viewModel.GridCxtRemoveTagCommand.Execute(entry);
    }

    /// <summary>
    /// A card dropped into another column has taken that column's process as its State. Each
    /// such task is moved on the server, and its list row is brought in step so it is sent once.
    /// </summary>
    private void TaskBoard_OnDrop(object sender, DragEventArgs e)
    {
        Dispatcher.BeginInvoke(() =>
        {
            foreach (var card in _viewModel.TaskBoardCards ?? [])
            {
                var task = _viewModel.TaskGridList?.FirstOrDefault(t => t.Id.ToString() == card.Id);
                if (task == null || !int.TryParse(card.State?.ToString(), out int processId) || processId == task.ProcessId)
                    continue;

                task.ProcessId = processId;
                WeakReferenceMessenger.Default.Send(new TaskManagerMoveTask(task.Id, processId));
            }
        });
    }
}
