using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// A widget placed on a dashboard panel: its grid cell and spans, chart type, palette and data
    /// source (All, Panel or Custom with DataSourceJson).
    /// </summary>
    public class DashboardPanelItem
    {
        public int ItemId { get; set; }
        public int ModuleId { get; set; }
        public int WidgetId { get; set; }
        public int ChartTypeFlag { get; set; }
        public string Title { get; set; }
        public string Tooltip { get; set; }
        public bool? ShowLegend { get; set; }
        public bool? ShowTargetSeries { get; set; }
        public string SelectedVariant { get; set; }
        public bool IsLogarithmic { get; set; }
        public bool IsDateCategory { get; set; }
        public bool IsRagReport { get; set; }

        /// <summary>
        /// The tiers to add when a drill-down opens a new data-mining report.
        /// </summary>
        public string DatamineTiers { get; set; }

        public string Palette { get; set; }

        /// <summary>
        /// For the "Custom" palette the serialised ColorMappedPalette, otherwise the palette's
        /// colours as a list of "#RRGGBB".
        /// </summary>
        public string CustomPaletteData { get; set; }

        /// <summary>
        /// The mapping stored in CustomPaletteData when the palette is "Custom"; null otherwise.
        /// </summary>
        [JsonIgnore]
        public ColorMappedPalette CustomPalette => Palette == "Custom" && !string.IsNullOrEmpty(CustomPaletteData)
            ? JsonConvert.DeserializeObject<ColorMappedPalette>(CustomPaletteData)
            : null;

        public int GridColumn { get; set; }
        public int GridColumnSpan { get; set; }
        public int GridRow { get; set; }
        public int GridRowSpan { get; set; }

        public string DataSourceType { get; set; }
        public string DataSourceJson { get; set; }

        public string CustomArgs1 { get; set; }
        public string CustomArgs2 { get; set; }
        public string CustomArgs3 { get; set; }
    }
}
