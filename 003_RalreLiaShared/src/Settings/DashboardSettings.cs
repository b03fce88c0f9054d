using System.Collections.Generic;
using RalreLia.Shared.Modules.Dashboard;

namespace RalreLia.Shared.Settings
{
    /// <summary>
    /// The dashboards the user can open and the widgets the project offers for them.
    /// </summary>
    public class DashboardSettings
    {
        public List<ClientDashboard> Dashboards { get; set; } = new List<ClientDashboard>();
        public List<DashboardPanelWidget> DashboardMiniWidgets { get; set; } = new List<DashboardPanelWidget>();
    }
}
