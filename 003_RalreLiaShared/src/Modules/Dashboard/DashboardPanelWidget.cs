using System;
using System.ComponentModel;

namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// A widget the project offers for dashboards: what it shows, the chart types it allows
    /// (ChartTypeFlags) and the modules it applies to (ModuleIdFlags). Title, Tooltip and Palette
    /// raise change notifications so an edited copy updates its bindings.
    /// </summary>
    public class DashboardPanelWidget : INotifyPropertyChanged
    {
        private string _title;
        private string _tooltip;
        private string _palette;

        public Guid LocalGuid { get; set; } = Guid.NewGuid();
        public int WidgetId { get; set; }
        public int ModuleIdFlags { get; set; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public string Tooltip
        {
            get => _tooltip;
            set
            {
                _tooltip = value;
                OnPropertyChanged(nameof(Tooltip));
            }
        }

        public string Palette
        {
            get => _palette;
            set
            {
                _palette = value;
                OnPropertyChanged(nameof(Palette));
            }
        }

        public string DesignerNote { get; set; }

        /// <summary>
        /// The chart type chosen by default, one ChartTypeFlags value.
        /// </summary>
        public int ChartTypeFlag { get; set; }

        /// <summary>
        /// Every chart type the widget can be shown as.
        /// </summary>
        public int ChartTypeFlags { get; set; }

        public bool? ShowLegend { get; set; }
        public bool? ShowTargetSeries { get; set; }

        /// <summary>
        /// "Header[filter]" entries separated by '|'.
        /// </summary>
        public string Variants { get; set; }
        public string SelectedVariant { get; set; }

        public string WidgetArgs1 { get; set; }
        public string WidgetArgs2 { get; set; }
        public string WidgetArgs3 { get; set; }
        public bool WidgetArgs1Enabled { get; set; }
        public bool WidgetArgs2Enabled { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
