namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// One data point of a widget as computed by the server: its category (and child category for
    /// series), the total and the tooltip text. The ids are handed back to drill down into the
    /// items behind the point.
    /// </summary>
    public class DashboardWidgetData
    {
        /// <summary>
        /// The panel item (DashboardPanelItem.ItemId) this point belongs to.
        /// </summary>
        public int ItemId { get; set; }
        public string CategoryId { get; set; }
        public string Category { get; set; }
        public string ChildCategoryId { get; set; }
        public string ChildCategory { get; set; }
        public double Total { get; set; }
        public string ChartToolTip { get; set; }
    }
}
