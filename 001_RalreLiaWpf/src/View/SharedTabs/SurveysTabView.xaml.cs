/*
 * WPF user control that hands a clicked hyperlink's full address to a shared helper for opening,
 * along with a failure message and a configuration hint.
 */
using RalreLia.Wpf.Assets.Helper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace RalreLia.Wpf.View.SharedTabs;

public partial class SurveysTabView : UserControl
{
    public SurveysTabView()
    {
        InitializeComponent();
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // AbsoluteUri passes the complete address string rather than the Uri object.
        OpenUrlHelper.OpenUrl(e.Uri.AbsoluteUri, "Could open create survey link", "Check the Public Url is configured in the Admin section");
    }
}
