using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// A dashboard as listed and saved by the client: its owner, sharing type and whether it opens
    /// by default. A published dashboard names the portal wrapper it is shown in.
    /// </summary>
    public class ClientDashboard
    {
        public enum DashboardType
        {
            Private,
            User,
            Shared,
            Public
        }

        public int DashboardId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DashboardType Type { get; set; }
        public Guid OwnedById { get; set; }
        public bool IsDefault { get; set; }
        public bool IsPublic { get; set; }
        public int? PortalWrapperId { get; set; }
        public List<DashboardPanel> Panels { get; set; } = new List<DashboardPanel>();
    }
}
