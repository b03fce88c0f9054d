using System.Windows.Controls;

namespace RalreLia.Wpf.Project.EmailBuilder.Controls;

/// <summary>
/// Shows one email row (a TableRowViewModel as DataContext) with the widget of each of its cells.
/// </summary>
public partial class EmailRowContainer : UserControl
{
    public EmailRowContainer()
    {
        InitializeComponent();
    }
}
