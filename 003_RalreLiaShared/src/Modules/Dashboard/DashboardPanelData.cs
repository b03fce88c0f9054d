using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// The computed content of one dashboard panel (the data points of all its widgets, each naming
    /// its panel item), and whether it came from the server's cache.
    /// </summary>
    public class DashboardPanelData
    {
        public int PanelId { get; set; }
        public bool IsFromCache { get; set; }
        public DateTime? GeneratedAt { get; set; }
        public List<DashboardWidgetData> WidgetData { get; set; } = new List<DashboardWidgetData>();
    }
}
