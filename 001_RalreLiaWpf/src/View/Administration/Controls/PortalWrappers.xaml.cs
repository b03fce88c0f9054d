using System.Windows.Controls;

namespace RalreLia.Wpf.View.Administration.Controls;

/// <summary>
/// Interaction logic for PortalWrappers.xaml
/// </summary>
public partial class PortalWrappers : UserControl
{
    /// <summary>
    /// Only loads the seven block pickers declared in the XAML.
    /// </summary>
    public PortalWrappers()
    {
        InitializeComponent();
    }
}
