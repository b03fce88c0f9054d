using System.Windows.Controls;

namespace RalreLia.Wpf.View.Tasks;

/// <summary>
/// Details of one task, beside the task manager's grid or in a window of its own. The data
/// context is a TaskDetailsViewModel.
/// </summary>
public partial class TaskDetailsView : UserControl
{
    public TaskDetailsView()
    {
        InitializeComponent();
    }
}
