using System.Windows;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Dashboard.Support;

/// <summary>
/// Asks for a dashboard's title, description and flags before it is saved; the caller reads the
/// fields back when ShowDialog returns true.
/// </summary>
public partial class SaveDashboardWindowView : ProjectWindowBase
{
    public SaveDashboardWindowView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only users who may manage portal dashboards can make one public.
    /// </summary>
    public void Init(ClientDashboard dashboard, Api.Api api)
    {
        DialogResult = null;
        DashboardTitle.Text = dashboard.Title;
        Description.Text = dashboard.Description;
        IsDefault.IsChecked = dashboard.IsDefault;
        IsPublic.IsChecked = dashboard.IsPublic;
        IsPublic.IsEnabled = api.User.IsInRole(SecurityRoles.ProjectRoles.ManagePortalDashboards);
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
