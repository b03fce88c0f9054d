using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Wpf.ViewModel.Contacts;

namespace RalreLia.Wpf.View.Contacts;

/// <summary>
/// The contacts page that the main menu opens: all contacts, with the chosen one's details beside
/// them.
/// </summary>
public partial class ContactManagerView : UserControl
{
    public ContactManagerView()
    {
        InitializeComponent();
        DataContext = Ioc.Default.GetService<ContactGridViewModel>();
    }
}
