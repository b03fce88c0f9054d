/*
 * A Telerik legend item that also carries its dashboard data point.
 */
using RalreLia.Shared.Modules.Dashboard;
using Telerik.Windows.Controls.Legend;

namespace RalreLia.Wpf.View.Dashboard.Support
{
    public class DashboardLegendItem : LegendItem
    {
        public DashboardWidgetData DataPoint { get; set; }
    }
}
