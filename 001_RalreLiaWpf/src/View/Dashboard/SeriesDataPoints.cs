/*
 * Chart data points for categorical and pie series that also carry their source dashboard widget
 * data and widget id, exposed through the shared IWidgetData interface.
 */
using RalreLia.Shared.Modules.Dashboard;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.View.Dashboard
{
    public class CategoricalDataPointExt : Telerik.Charting.CategoricalDataPoint, IWidgetData
    {
        public DashboardWidgetData RawData { get; set; }
        public int WidgetId { get; set; }
    }

    public class PieDataPointExt : Telerik.Charting.PieDataPoint, IWidgetData
    {
        public DashboardWidgetData RawData { get; set; }
        /// <summary>
        /// Pie points get a separate Category property in addition to the inherited pie point data.
        /// </summary>
        public string Category { get; set; }
        public int WidgetId { get; set; }
    }
}
