using System.Collections.Generic;
using RalreLia.Shared.Modules.Dashboard;

namespace RalreLia.Shared.Settings
{
    /// <summary>
    /// The dashboards the user can open.
    /// </summary>
    public class DashboardSettings
    {
        public List<ClientDashboard> Dashboards { get; set; } = new List<ClientDashboard>();
    }
}
