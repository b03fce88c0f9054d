using System;

namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// The computed content of one dashboard panel, and whether it came from the server's cache.
    /// </summary>
    public class DashboardPanelData
    {
        public int PanelId { get; set; }
        public bool IsFromCache { get; set; }
        public DateTime? GeneratedAt { get; set; }
    }
}
