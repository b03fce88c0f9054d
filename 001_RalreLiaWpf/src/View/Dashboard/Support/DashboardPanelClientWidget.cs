/*
 * Wraps a dashboard panel widget for editing in the client. It adds module names, grid placement,
 * a chart type, a palette and a choice of data source. Both constructors build a new data source
 * manager and set the plural and singular module names, from project settings or from the copied
 * widget. They then copy every writable non-null property of the given object onto this instance
 * by reflection and parse the variants text. LoadPanelItemInfo fills the widget from a stored
 * DashboardPanelItem, and ConvertBack builds one again, turning a custom data source into JSON and
 * the palette into colour data. Changes to the data source choice or to the manager re-announce
 * WidgetInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Cache;
using System.Reflection;
using System.Windows;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.ViewModel.Reporting.Support;

namespace RalreLia.Wpf.View.Dashboard.Support
{
    public class DashboardPanelClientWidget : DashboardPanelWidget
    {
        /// <summary>
        /// Zero means no type has been chosen yet; the getter then falls back to the base
        /// ChartTypeFlag.
        /// </summary>
        private ChartTypeFlags _selectedChartTypeFlag;
        private Visibility _showVariantsVisibility;

        /// <summary>
        /// Raised from the WidgetInfo getter on each read rather than from any setter, so every
        /// binding refresh of WidgetInfo fires it.
        /// </summary>
        public event EventHandler OnWidgetChanged;

        /// <summary>
        /// Spans default to six columns and six rows until a panel item or a copied widget sets
        /// them.
        /// </summary>
        private int _gridColumnSpan = 6;
        private int _gridRowSpan = 6;
        /// <summary>
        /// The panel source is the starting choice, while the all-items and custom flags start
        /// false.
        /// </summary>
        private bool _usePanelDataSource = true;

        public int ModuleId { get; set; }
        public int ItemId { get; set; }

        public string PluralName { get; set; }
        public string SingularName { get; set; }

        /// <summary>
        /// Replaces both tokens case-insensitively; for example Title "Open [pluralname]" with
        /// PluralName "Tasks" gives "Open Tasks". Its change notices come from the Title handler
        /// further down.
        /// </summary>
        public string TitleParsed => Title.ReplaceString("[PluralName]", PluralName, StringComparison.OrdinalIgnoreCase).ReplaceString("[SingularName]", SingularName, StringComparison.OrdinalIgnoreCase); 
        public string TooltipParsed => Tooltip.ReplaceString("[PluralName]", PluralName, StringComparison.OrdinalIgnoreCase).ReplaceString("[SingularName]", SingularName, StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// The parsed title, a CRLF line break, then the designer note.
        /// </summary>
        public string DesignerNoteParsed => TitleParsed + "\r\n" + DesignerNote;
        public string WidgetInfo
        {
            get
            {
                // Takes the label from the first flag that is true, checking all items, then
                // panel, then custom. DataSourceType checks in a different order, with custom
                // first.
                var dataSource = UseAllItemsDataSource ? "All Items" : UsePanelDataSource ? "Panel" : UseCustomDataSource ? "Custom" : "Error No Data Source";
                var customDataSource = dataSource;
                if (UseCustomDataSource)
                {
                    // Only the custom case appends the manager's active label; if DataSource is
                    // null the text ends at "Custom - ".
                    customDataSource = "Custom - " + DataSource?.ActiveDataSourceLabel;
                }
                OnWidgetChanged?.Invoke(this, EventArgs.Empty);
                // Example: PluralName "Tasks" with only the panel flag set gives "Tasks.
                // DataSource: Panel".
                return $"{PluralName}. DataSource: {customDataSource}";
            }
        }

        public ChartTypeFlags SelectedChartTypeFlag
        {
            get
            {
                // Lazy fallback: while the field is zero, each read copies the base ChartTypeFlag,
                // so a stored zero is replaced on the next read.
                if (_selectedChartTypeFlag == 0)
                {
                    _selectedChartTypeFlag = (ChartTypeFlags)ChartTypeFlag;
                }
                return _selectedChartTypeFlag;
            }
            set
            {
                _selectedChartTypeFlag = value;
                OnPropertyChanged(nameof(SelectedChartTypeFlag));
                // WidgetInfo is re-read, which raises OnWidgetChanged, so the designer's heat map palette
                // rule follows the new type.
                OnPropertyChanged(nameof(WidgetInfo));
            }
        }

        /// <summary>
        /// Both depend only on whether the setting is null, not on its value, and raise no change
        /// notice of their own.
        /// </summary>
        public Visibility ShowLegendVisibility => ShowLegend == null ? Visibility.Collapsed : Visibility.Visible;
        public Visibility ShowTargetSeriesVisibility => ShowTargetSeries == null ? Visibility.Collapsed : Visibility.Visible;
        public Visibility ShowVariantsVisibility
        {
            get => _showVariantsVisibility;
            set
            {
                _showVariantsVisibility = value;
                OnPropertyChanged(nameof(ShowVariantsVisibility));
            }
        }
        /// <summary>
        /// Pairs built by ParseVariants, keyed by the text inside the brackets, with the header
        /// text as the value.
        /// </summary>
        public List<KeyValuePair<string, string>> VariantsList { get; set; }

        private ColorMappedPalette _customPalette;
        public ColorMappedPalette CustomPalette
        {
            get => _customPalette;
            set
            {
                _customPalette = value;
                OnPropertyChanged(nameof(CustomPalette));
            }
        }
        
        private int _gridColumn;
        public int GridColumn
        {
            get => _gridColumn;
            set
            {
                _gridColumn = value;
                OnPropertyChanged(nameof(GridColumn));
            }
        }
        public int GridColumnSpan
        {
            get => _gridColumnSpan;
            set
            {
                _gridColumnSpan = value;
                OnPropertyChanged(nameof(GridColumnSpan));
            }
        }

        
        private int _gridRow;
        public int GridRow
        {
            get => _gridRow;
            set
            {
                _gridRow = value;
                OnPropertyChanged(nameof(GridRow));
            }
        }
        public int GridRowSpan
        {
            get => _gridRowSpan;
            set
            {
                _gridRowSpan = value;
                OnPropertyChanged(nameof(GridRowSpan));
            }
        }

        
        /// <summary>
        /// Custom loads replace this manager. The reflection copy in the copy constructor also
        /// replaces it with the source widget's instance, so both widgets then share one manager.
        /// </summary>
        public ReportDataSourceManager DataSource { get; set;  }
        /// <summary>
        /// Checks custom, then panel, and otherwise returns "All". These strings match the cases in
        /// LoadPanelItemInfo, where "All" falls to the default branch.
        /// </summary>
        public string DataSourceType
        {
            get
            {
                if (UseCustomDataSource)
                {
                    return "Custom";
                }
                else if(UsePanelDataSource)
                {
                    return "Panel";
                }
                else
                {
                    return "All";
                }
            }
        }

        private bool _useAllItemsDataSource;

        /// <summary>
        /// The three flags are set independently and none clears the others, so LoadPanelItemInfo
        /// sets all three together.
        /// </summary>
        public bool UseAllItemsDataSource
        {
            get => _useAllItemsDataSource;
            set
            {
                _useAllItemsDataSource = value;
                OnPropertyChanged(nameof(UseAllItemsDataSource));
                OnPropertyChanged(nameof(WidgetInfo));
            }
        }

        public bool UsePanelDataSource
        {
            get => _usePanelDataSource;
            set
            {
                _usePanelDataSource = value;
                OnPropertyChanged(nameof(UsePanelDataSource));
                OnPropertyChanged(nameof(WidgetInfo));
            }
        }

        private bool _useCustomDataSource;
        public bool UseCustomDataSource
        {
            get => _useCustomDataSource;
            set
            {
                _useCustomDataSource = value;
                OnPropertyChanged(nameof(UseCustomDataSource));
                OnPropertyChanged(nameof(WidgetInfo));
            }
        }

        /// <summary>
        /// The module must exist in projectConfig.Core. InitBaseProperties runs after the names are
        /// set, so any writable non-null property on the passed widget wins. ParseVariants comes
        /// last because it reads the copied Variants.
        /// </summary>
        public DashboardPanelClientWidget(int moduleId, ProjectSettings projectConfig, DashboardPanelWidget widget)
        {
            ModuleId = moduleId;
            InitialiseDataSource();
            PluralName = projectConfig.Core[moduleId].ModuleSettings.PluralName;
            SingularName = projectConfig.Core[moduleId].ModuleSettings.SingularName;

            // Subscribing before the copy means any PropertyChanged raised while Title or Tooltip
            // are copied reaches the handler.
            PropertyChanged += OnPropertyChanged;
            InitBaseProperties(widget);
            ParseVariants();
        }

        /// <summary>
        /// Copy constructor. Reflection reads this class's own properties too, so spans, flags,
        /// names and the DataSource reference come from the source widget.
        /// </summary>
        public DashboardPanelClientWidget(DashboardPanelClientWidget widget)
        {
            ModuleId = widget.ModuleId;
            InitialiseDataSource();
            PluralName = widget.PluralName;
            SingularName = widget.SingularName;

            PropertyChanged += OnPropertyChanged;
            InitBaseProperties(widget);
            ParseVariants();
        }

        /// <summary>
        /// Takes the common properties from a dashboard panel item and copies them onto this widget
        /// </summary>
        public void LoadPanelItemInfo(DashboardPanelItem item)
        {
            /* Init Widget */
            LocalGuid = Guid.NewGuid();
            // Like InitBaseProperties, loading assigns a new LocalGuid just above, so a reloaded
            // widget does not keep its earlier local id.
            ItemId = item.ItemId;
            
            /* Copy DashboardPanelItem Properties onto widget properties */
            Title = item.Title;
            Tooltip = item.Tooltip;
            // Goes through the setter, so notices fire for the chart type and WidgetInfo; a zero
            // flag becomes the base ChartTypeFlag on the next read.
            SelectedChartTypeFlag = (ChartTypeFlags)item.ChartTypeFlag;
            ShowLegend = item.ShowLegend;
            ShowTargetSeries = item.ShowTargetSeries;
            SelectedVariant = item.SelectedVariant;
            Palette = item.Palette;
            CustomPalette = item.CustomPalette;
            GridColumn = item.GridColumn;
            GridColumnSpan = item.GridColumnSpan;
            GridRow = item.GridRow;
            GridRowSpan = item.GridRowSpan;

            // Any other value, including null or "All", selects all items. Only the custom case
            // replaces DataSource; the other cases keep the current manager.
            switch (item.DataSourceType)
            {
                case "Panel":
                    UseAllItemsDataSource = false;
                    UsePanelDataSource = true;
                    UseCustomDataSource = false;
                    break;
                case "Custom":
                    UseAllItemsDataSource = false;
                    UsePanelDataSource = false;
                    UseCustomDataSource = true;
                    // JsonToDataSource does not throw here: bad, null or empty JSON yields a fresh
                    // manager for the item's module.
                    DataSource = JsonToDataSource(item.DataSourceJson, (Shared.Enum.ModuleType)item.ModuleId);
                    break;
                default:
                    UseAllItemsDataSource = true;
                    UsePanelDataSource = false; 
                    UseCustomDataSource = false;
                    break;
            }

            WidgetArgs1 = item.CustomArgs1;
            WidgetArgs2 = item.CustomArgs2;
            WidgetArgs3 = item.CustomArgs3;
        }


        /// <summary>
        /// Takes the common properties from a Client Widget and puts it back into a dashboard panel item
        /// </summary>
        public DashboardPanelItem ConvertBack(IEnumerable<Telerik.Windows.Controls.ChartView.ChartPalette> palettes = null)
        {
            // DataSourceJson is filled only for a custom source and is otherwise empty.
            // ChartTypeFlag goes through the lazy getter, so an unset flag writes back the base
            // ChartTypeFlag.
            var widget = new DashboardPanelItem
            {
                ItemId = this.ItemId,
                ModuleId = this.ModuleId,
                WidgetId = this.WidgetId, 
                ChartTypeFlag = (int)SelectedChartTypeFlag,
                Title = this.Title,
                Tooltip = this.Tooltip,
                ShowLegend = this.ShowLegend,
                ShowTargetSeries = this.ShowTargetSeries,
                SelectedVariant = this.SelectedVariant,
                Palette = this.Palette,
                GridColumn = GridColumn, 
                GridColumnSpan = GridColumnSpan, 
                GridRow = GridRow, 
                GridRowSpan = GridRowSpan,
                DataSourceType = DataSourceType,
                DataSourceJson = UseCustomDataSource ? DataSourceToJson(DataSource) : string.Empty,
                CustomArgs1 = this.WidgetArgs1,
                CustomArgs2 = this.WidgetArgs2,
                CustomArgs3 = this.WidgetArgs3,        
            };

            // Convert color palette
            if (widget.Palette.Equals("Custom"))
            {
                // The custom palette object is serialized whole as the palette data.
                widget.CustomPaletteData = Newtonsoft.Json.JsonConvert.SerializeObject(CustomPalette);
            }
            else if(palettes != null)
            {
                // Finds the named palette and lists its entry colours as "#RRGGBB". Color.ToString
                // gives "#AARRGGBB", and Substring(3,6) drops the hash and the alpha, so
                // "#FF336699" becomes "#336699". An unknown name gives an empty list, stored as
                // "[]".
                var list = palettes.FirstOrDefault(p => p.Name.Equals(widget.Palette))?.GlobalEntries.Select(e => "#" + (e.Fill as System.Windows.Media.SolidColorBrush).Color.ToString().Substring(3,6)).ToList() ?? [];
                widget.CustomPaletteData = Newtonsoft.Json.JsonConvert.SerializeObject(list);
            }

            return widget;
        }

        #region Helper Functions

        /// <summary>
        /// TitleParsed and TooltipParsed have no setters, so a change to Title or Tooltip is
        /// re-announced under the parsed names for bindings.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Title))
            {
                OnPropertyChanged(nameof(TitleParsed));
            }
            if (e.PropertyName == nameof(Tooltip))
            {
                OnPropertyChanged(nameof(TooltipParsed));
            }
        }

        /// <summary>
        /// Turns Variants such as "Open[status=1]|Closed[status=2]" into the pairs ("status=1",
        /// "Open") and ("status=2", "Closed").
        /// </summary>
        private void ParseVariants()
        {
            var result = new List<KeyValuePair<string, string>>();

            if (string.IsNullOrWhiteSpace(Variants))
            {
                VariantsList = result;
                ShowVariantsVisibility = Visibility.Collapsed;
                return;
            }
            
            var entries = Variants.Split('|').ToList();

            foreach (var variant in entries)
            {
                try
                {
                    // Splits at the last '[', so a header may itself contain brackets. An entry
                    // with no '[' makes Substring throw, and the catch skips it.
                    string header = variant.Substring(0, variant.LastIndexOf('['));
                    string escalationFilter = variant.Substring(variant.LastIndexOf('[') + 1);
                    // Text after the last ']' is dropped; without a ']', "Open[status=1" still
                    // yields ("status=1", "Open").
                    if (escalationFilter.Contains(']'))
                    {
                        escalationFilter = escalationFilter.Substring(0, escalationFilter.LastIndexOf(']'));
                    }
                    result.Add(new KeyValuePair<string, string>(escalationFilter, header));
                }
                catch (Exception )
                {
                    // Nothing to log, just ignore as the admin might be typing the value
                }
            }

            VariantsList = result;
            // The variants selector is shown only if at least one entry parsed.
            ShowVariantsVisibility = VariantsList.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Each call replaces DataSource with a new all-items manager for the current ModuleId, so
        /// ModuleId must be set first. It also hooks the manager's change event to refresh
        /// WidgetInfo.
        /// </summary>
        public void InitialiseDataSource()
        {
            DataSource = new ReportDataSourceManager((Shared.Enum.ModuleType)ModuleId)
            {
                UseAllItemsDataSource = true,
                ShowExplicitOption = false
            };
            DataSource.OnDataSourceChanged += DataSourceOnOnDataSourceChanged;
        }

        private void DataSourceOnOnDataSourceChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(WidgetInfo));
        }

        /// <summary>
        /// Reads the runtime type's public properties and sets each one on this instance, so the
        /// argument's type must be one this class is or derives from. Read-only members such as
        /// TitleParsed and WidgetInfo are skipped, and null values leave this instance's values in
        /// place.
        /// </summary>
        private void InitBaseProperties(object baseClassInstance)
        {
            var properties = baseClassInstance.GetType().GetProperties();
            foreach (var property in properties)
            {
                if (property.CanWrite)
                {
                    var value = property.GetValue(baseClassInstance, null);
                    if (value != null)
                    {
                        property.SetValue(this, value, null);
                    }
                }
            }

            // Assigned after the copy, so the source's LocalGuid is never kept.
            LocalGuid = Guid.NewGuid();
        }

        /// <summary>
        /// A deserialization failure, or JSON that yields null, leaves a default manager for the
        /// module; the explicit option is hidden in both cases.
        /// </summary>
        private ReportDataSourceManager JsonToDataSource(string json, Shared.Enum.ModuleType moduleType)
        {
            var result = new ReportDataSourceManager(moduleType);

            try
            {
                var dataSource = Newtonsoft.Json.JsonConvert.DeserializeObject<Shared.Project.Reporting.Support.ReportDataSource>(json);

                if (dataSource != null)
                {
                    result.LoadReportFilter(dataSource);
                }
            }
            catch (Exception )
            {
            }

            result.ShowExplicitOption = false;

            return result;
        }

        /// <summary>
        /// Serializes the manager's report data source as indented JSON. Any exception returns an
        /// empty string, the same value ConvertBack stores for non-custom sources.
        /// </summary>
        private string DataSourceToJson(ReportDataSourceManager dataSource)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(dataSource.ToReportDataSource(), Newtonsoft.Json.Formatting.Indented);
            }
            catch (Exception )
            {
            }
           
            return "";
        }
        #endregion
    }
}
