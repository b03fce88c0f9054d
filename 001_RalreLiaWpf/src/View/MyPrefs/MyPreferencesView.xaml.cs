using System.Windows.Controls;

namespace RalreLia.Wpf.View.MyPrefs;

/// <summary>
/// Interaction logic for MyPreferencesView.xaml: the user's event, report and dashboard alerts,
/// shown from MyPreferencesViewModel (Locator.MyPreferences).
/// </summary>
public partial class MyPreferencesView : UserControl
{
    public MyPreferencesView()
    {
        InitializeComponent();
    }
}
