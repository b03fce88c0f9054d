// Stand-in for Telerik UI for WPF, written from this program's calls: charts, legends, gauges,
// tree maps and data bars. These are renderers; the stand-ins are plain controls holding what the
// program sets on them, and draw nothing of their own beyond a simple data bar.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Legend;

namespace Telerik.Charting
{
    /// <summary>One point of a chart series.</summary>
    public abstract class DataPoint
    {
        public string Label { get; set; }
    }

    public class CategoricalDataPoint : DataPoint
    {
        public object Category { get; set; }

        public double? Value { get; set; }
    }

    public class PieDataPoint : DataPoint
    {
        public double Value { get; set; }
    }

    public enum ChartSeriesCombineMode
    {
        None,
        Cluster,
        Stack,
        Stack100,
    }

    public enum AxisLabelFitMode
    {
        None,
        MultiLine,
        Rotate,
    }

    public enum AxisSmartLabelsMode
    {
        None,
        SmartStep,
        SmartStepAndRange,
    }
}

namespace Telerik.Windows.Controls.Legend
{
    /// <summary>One entry of a legend: title, marker colour and the element it stands for.</summary>
    public class LegendItem : DependencyObject
    {
        public string Title { get; set; }

        public Brush MarkerFill { get; set; }

        public object Presenter { get; set; }

        public bool IsHovered { get; set; }
    }

    public class LegendItemCollection : ObservableCollection<LegendItem>
    {
    }

    public enum LegendHoverMode
    {
        None,
        FadeOtherItems,
        HighlightItems,
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    /// <summary>A colour of a chart palette.</summary>
    public class PaletteEntry
    {
        public PaletteEntry()
        {
        }

        public PaletteEntry(Brush fill)
        {
            Fill = fill;
        }

        public Brush Fill { get; set; }
    }

    public class PaletteEntryCollection : List<PaletteEntry>
    {
    }

    /// <summary>The colours a chart gives its series in turn.</summary>
    public class ChartPalette
    {
        public string Name { get; set; }

        public PaletteEntryCollection GlobalEntries { get; } = new();

        public override string ToString() => Name;
    }

    /// <summary>The built-in palettes, each a set of colours.</summary>
    public static class ChartPalettes
    {
        public static ChartPalette Fluent { get; } = Make("Fluent", "#0078D7", "#00B294", "#8764B8", "#E74856", "#FFB900", "#498205", "#00BCF2", "#B4009E");
        public static ChartPalette Material { get; } = Make("Material", "#3F51B5", "#FF4081", "#009688", "#FF9800", "#9C27B0", "#8BC34A", "#03A9F4", "#F44336");
        public static ChartPalette Office2016 { get; } = Make("Office2016", "#2B579A", "#D24726", "#217346", "#7719AA", "#B7472A", "#0078D7", "#FFB900", "#5C2D91");
        public static ChartPalette Green { get; } = Make("Green", "#1B5E20", "#2E7D32", "#388E3C", "#43A047", "#4CAF50", "#66BB6A", "#81C784", "#A5D6A7");
        public static ChartPalette VisualStudio2013 { get; } = Make("VisualStudio2013", "#1BA1E2", "#A05000", "#339933", "#8CBF26", "#F09609", "#E671B8", "#00ABA9", "#A200FF");
        public static ChartPalette Office2013 { get; } = Make("Office2013", "#5B9BD5", "#ED7D31", "#A5A5A5", "#FFC000", "#4472C4", "#70AD47", "#255E91", "#9E480E");
        public static ChartPalette Windows8 { get; } = Make("Windows8", "#1BA1E2", "#F09609", "#8CBF26", "#E51400", "#A200FF", "#00ABA9", "#E671B8", "#A05000");
        public static ChartPalette Arctic { get; } = Make("Arctic", "#21466B", "#2E6A9E", "#3B8ED1", "#61A7DC", "#88C0E7", "#AED8F1", "#1C3552", "#4F81BD");
        public static ChartPalette Autumn { get; } = Make("Autumn", "#8C2F1A", "#B35C1E", "#D98F2B", "#E6B14A", "#A3461F", "#6E3A1B", "#C9772C", "#F0CB6D");
        public static ChartPalette Cold { get; } = Make("Cold", "#003F5C", "#2F4B7C", "#665191", "#A05195", "#1F77B4", "#17BECF", "#4E79A7", "#76B7B2");
        public static ChartPalette Flower { get; } = Make("Flower", "#D81B60", "#8E24AA", "#F06292", "#BA68C8", "#FFB74D", "#E57373", "#9575CD", "#F48FB1");
        public static ChartPalette Forest { get; } = Make("Forest", "#2E4600", "#486B00", "#A2C523", "#7D4427", "#4B5320", "#6B8E23", "#556B2F", "#8F9779");
        public static ChartPalette Grayscale { get; } = Make("Grayscale", "#212121", "#424242", "#616161", "#757575", "#9E9E9E", "#BDBDBD", "#E0E0E0", "#000000");
        public static ChartPalette Ground { get; } = Make("Ground", "#5D4037", "#795548", "#8D6E63", "#A1887F", "#6D4C41", "#4E342E", "#BCAAA4", "#3E2723");
        public static ChartPalette Lilac { get; } = Make("Lilac", "#5E35B1", "#7E57C2", "#9575CD", "#B39DDB", "#673AB7", "#512DA8", "#D1C4E9", "#311B92");
        public static ChartPalette Natural { get; } = Make("Natural", "#6B8E23", "#CD853F", "#8FBC8F", "#DEB887", "#556B2F", "#D2691E", "#9ACD32", "#BC8F8F");
        public static ChartPalette Pastel { get; } = Make("Pastel", "#AEC6CF", "#FFB347", "#77DD77", "#F49AC2", "#CB99C9", "#FDFD96", "#FF6961", "#B39EB5");
        public static ChartPalette Rainbow { get; } = Make("Rainbow", "#E40303", "#FF8C00", "#FFED00", "#008026", "#004DFF", "#750787", "#00BCD4", "#FF4081");
        public static ChartPalette Spring { get; } = Make("Spring", "#7CB342", "#C0CA33", "#FDD835", "#26A69A", "#66BB6A", "#D4E157", "#9CCC65", "#FFEE58");
        public static ChartPalette Summer { get; } = Make("Summer", "#FF7043", "#FFCA28", "#29B6F6", "#66BB6A", "#EF5350", "#FFA726", "#26C6DA", "#D4E157");
        public static ChartPalette Warm { get; } = Make("Warm", "#B71C1C", "#D84315", "#EF6C00", "#F9A825", "#C62828", "#E65100", "#FF8F00", "#FBC02D");

        private static ChartPalette Make(string name, params string[] colours)
        {
            var palette = new ChartPalette { Name = name };
            foreach (var colour in colours)
            {
                var brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colour));
                brush.Freeze();
                palette.GlobalEntries.Add(new PaletteEntry(brush));
            }

            return palette;
        }
    }

    /// <summary>Legend title of a series.</summary>
    public class SeriesLegendSettings
    {
        public string Title { get; set; }
    }

    /// <summary>Base of chart series: points, values and how stacked series combine.</summary>
    public abstract class ChartSeries : Control
    {
        public static readonly DependencyProperty LegendSettingsProperty =
            DependencyProperty.Register(nameof(LegendSettings), typeof(SeriesLegendSettings), typeof(ChartSeries), new PropertyMetadata(null));

        public SeriesLegendSettings LegendSettings
        {
            get => (SeriesLegendSettings)GetValue(LegendSettingsProperty);
            set => SetValue(LegendSettingsProperty, value);
        }

        public IEnumerable ItemsSource { get; set; }

        public ChartSeriesCombineMode CombineMode { get; set; }
    }

    public abstract class CategoricalSeries : ChartSeries
    {
        public ObservableCollection<CategoricalDataPoint> DataPoints { get; } = new();
    }

    public class BarSeries : CategoricalSeries
    {
    }

    public class LineSeries : CategoricalSeries
    {
    }

    public class SplineSeries : CategoricalSeries
    {
    }

    public class AreaSeries : CategoricalSeries
    {
    }

    /// <summary>A series of slices, one per point.</summary>
    public class PieSeries : ChartSeries
    {
        public ObservableCollection<PieDataPoint> DataPoints { get; } = new();
    }

    /// <summary>A pie series with a hole in the middle.</summary>
    public class DoughnutSeries : PieSeries
    {
    }

    /// <summary>Base of chart axes.</summary>
    public abstract class Axis : Control
    {
        public string LabelFormat { get; set; }

        public AxisLabelFitMode LabelFitMode { get; set; }

        public AxisSmartLabelsMode SmartLabelsMode { get; set; }

        public object Title { get; set; }
    }

    public abstract class CartesianAxis : Axis
    {
    }

    public class CategoricalAxis : CartesianAxis
    {
    }

    public class DateTimeCategoricalAxis : CategoricalAxis
    {
    }

    public abstract class NumericalAxis : CartesianAxis
    {
    }

    public class LinearAxis : NumericalAxis
    {
    }

    public class LogarithmicAxis : NumericalAxis
    {
    }

    public enum GridLineVisibility
    {
        None,
        X,
        Y,
        XY,
    }

    public class CartesianChartGrid : Control
    {
        public GridLineVisibility StripLinesVisibility { get; set; }

        public GridLineVisibility MajorLinesVisibility { get; set; }

        public List<Brush> YStripeBrushes { get; } = new();
    }

    public class ChartSmartLabelsStrategy
    {
    }

    public enum PieChartLabelsDisplayMode
    {
        Radial,
        SpiderAlignedOutwards,
        SpiderAlignedInwards,
    }

    public class PieChartSmartLabelsStrategy : ChartSmartLabelsStrategy
    {
        public PieChartLabelsDisplayMode DisplayMode { get; set; }
    }

    public enum ChartHoverMode
    {
        None,
        FadeOtherSeries,
    }

    public enum PieChartHoverMode
    {
        None,
        FadeOtherItems,
    }

    public enum ChartSelectionMode
    {
        None,
        Single,
        Multiple,
    }

    public abstract class ChartBehavior
    {
    }

    public class ChartBehaviorCollection : Collection<ChartBehavior>
    {
    }

    public class ChartTooltipBehavior : ChartBehavior
    {
        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }
    }

    public class ChartSelectionChangedEventArgs : EventArgs
    {
        public ChartSelectionChangedEventArgs(IList<DataPoint> addedPoints)
        {
            AddedPoints = addedPoints;
        }

        public IList<DataPoint> AddedPoints { get; }
    }

    public class ChartSelectionBehavior : ChartBehavior
    {
        public ChartSelectionMode DataPointSelectionMode { get; set; }

        /// <summary>
        /// Nothing in this stub ever raises this event, whereas Telerik raises it when the user
        /// selects or deselects data points.
        /// </summary>
        public event EventHandler<ChartSelectionChangedEventArgs> SelectionChanged;
    }

    /// <summary>How a series provider makes series from one source item.</summary>
    public abstract class ChartSeriesDescriptor : DependencyObject
    {
        public string ItemsSourcePath { get; set; }

        public Style Style { get; set; }
    }

    public class CategoricalSeriesDescriptor : ChartSeriesDescriptor
    {
        public string ValuePath { get; set; }

        public string CategoryPath { get; set; }
    }

    /// <summary>Makes a chart's series from the items of Source.</summary>
    public class ChartSeriesProvider : DependencyObject
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(object), typeof(ChartSeriesProvider), new PropertyMetadata(null));

        public object Source
        {
            get => GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public ObservableCollection<ChartSeriesDescriptor> SeriesDescriptors { get; } = new();

        /// <summary>
        /// The body is empty, so nothing is rebuilt here; in Telerik this call regenerates the
        /// series of every chart using this provider from Source and the descriptors.
        /// </summary>
        public void RefreshAttachedCharts()
        {
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>Base of charts: palette, behaviours and the legend items of its series.</summary>
    public abstract class RadChartBase : Control
    {
        public ChartPalette Palette { get; set; }

        public ChartSmartLabelsStrategy SmartLabelsStrategy { get; set; }

        public ChartBehaviorCollection Behaviors { get; } = new();

        /// <summary>
        /// This stub never fills the list from the series, so it holds only what the program adds;
        /// Telerik's chart fills LegendItems itself from the legend settings of its series.
        /// </summary>
        public LegendItemCollection LegendItems { get; } = new();
    }

    [System.Windows.Markup.ContentProperty(nameof(Series))]
    public class RadCartesianChart : RadChartBase
    {
        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }

        public ChartSeriesProvider SeriesProvider { get; set; }

        public ChartHoverMode HoverMode { get; set; }

        public CartesianChartGrid Grid { get; set; }

        public ObservableCollection<CategoricalSeries> Series { get; } = new();
    }

    [System.Windows.Markup.ContentProperty(nameof(Series))]
    public class RadPieChart : RadChartBase
    {
        public PieChartHoverMode HoverMode { get; set; }

        public ObservableCollection<ChartSeries> Series { get; } = new();
    }

    /// <summary>A list of legend items: a colour marker and title each.</summary>
    public class RadLegend : ItemsControl
    {
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(nameof(Items), typeof(LegendItemCollection), typeof(RadLegend), new PropertyMetadata(null, (d, e) => ((ItemsControl)d).ItemsSource = (IEnumerable)e.NewValue));

        public RadLegend()
        {
            var template = new DataTemplate();
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var marker = new FrameworkElementFactory(typeof(Border));
            marker.SetValue(WidthProperty, 10.0);
            marker.SetValue(HeightProperty, 10.0);
            marker.SetValue(MarginProperty, new Thickness(2, 0, 4, 0));
            marker.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding(nameof(LegendItem.MarkerFill)));
            var title = new FrameworkElementFactory(typeof(TextBlock));
            title.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(LegendItem.Title)));
            panel.AppendChild(marker);
            panel.AppendChild(title);
            template.VisualTree = panel;
            ItemTemplate = template;
        }

        public new LegendItemCollection Items
        {
            get => (LegendItemCollection)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public LegendHoverMode HoverMode { get; set; }
    }

    /// <summary>Base of gauges: holds its scales in Items.</summary>
    public abstract class GaugeBase : ItemsControl
    {
        public double OuterBorderThickness { get; set; }
    }

    /// <summary>A gauge's scale from Min to Max, holding the indicators that point at values on it.</summary>
    public abstract class GaugeScale : Control
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public Collection<GaugeIndicator> Indicators { get; } = new();
    }

    public class RadialScale : GaugeScale
    {
    }

    public class LinearScale : GaugeScale
    {
    }

    /// <summary>Base of a scale's indicators: the value it points at.</summary>
    public abstract class GaugeIndicator : Control
    {
        public double Value { get; set; }
    }

    public class Needle : GaugeIndicator
    {
    }

    public class BarIndicator : GaugeIndicator
    {
    }

    public class RadRadialGauge : GaugeBase
    {
    }

    public class RadSemicircleNorthGauge : GaugeBase
    {
    }

    public class RadVerticalLinearGauge : GaugeBase
    {
    }

    /// <summary>A tree map of items, listed plainly; the stand-in has no selection to report.</summary>
    public class RadTreeMap : ItemsControl
    {
        public TreeMap.LayoutStrategyBase LayoutStrategy { get; set; }

        public bool IsSelectionEnabled { get; set; }

        public SelectionMode SelectionMode { get; set; }

        public event EventHandler<TreeMap.SelectionChangedRoutedEventArgs> SelectionChanged;
    }

    /// <summary>A horizontal bar showing Value between Minimum and Maximum.</summary>
    public class RadDataBar : RangeBase
    {
        public static readonly DependencyProperty BarHeightPercentProperty =
            DependencyProperty.Register(nameof(BarHeightPercent), typeof(double), typeof(RadDataBar), new PropertyMetadata(1.0));

        public RadDataBar()
        {
            Maximum = 100;
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"RangeBase\"><ProgressBar Minimum=\"{TemplateBinding Minimum}\" Maximum=\"{TemplateBinding Maximum}\" Value=\"{TemplateBinding Value}\" BorderThickness=\"0\" Background=\"Transparent\"/></ControlTemplate>");
        }

        /// <summary>
        /// Stored but not used by the template, so the bar always fills the control's full height;
        /// in Telerik it sets the bar's height as a fraction of the control's height.
        /// </summary>
        public double BarHeightPercent
        {
            get => (double)GetValue(BarHeightPercentProperty);
            set => SetValue(BarHeightPercentProperty, value);
        }

        /// <summary>
        /// Not drawn either: this stub shows no value label, while Telerik shows one when this is
        /// Visible.
        /// </summary>
        public Visibility LabelVisibility { get; set; } = Visibility.Visible;
    }

    /// <summary>The scale under data bars.</summary>
    public class RadHorizontalDataAxis : Control
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; } = 100;

        public double Step { get; set; }

        public int LabelStep { get; set; } = 1;

        public DataBars.DataAxisLabelsVisibility LabelsVisibility { get; set; }
    }
}

namespace Telerik.Windows.Controls.DataBars
{
    public enum DataAxisLabelsVisibility
    {
        None,
        Visible,
    }
}

namespace Telerik.Windows.Controls.TreeMap
{
    public abstract class LayoutStrategyBase
    {
    }

    public class SquarifiedStrategy : LayoutStrategyBase
    {
    }

    public class SelectionChangedRoutedEventArgs : RadRoutedEventArgs
    {
        public SelectionChangedRoutedEventArgs(IList addedItems)
        {
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }
    }
}

namespace Telerik.Windows.Media.Imaging
{
    /// <summary>Renders an element to an image file.</summary>
    public static class ExportExtensions
    {
        public static void ExportToImage(this FrameworkElement element, Stream stream, BitmapEncoder encoder)
        {
            var width = Math.Max(1, (int)Math.Ceiling(element.ActualWidth));
            var height = Math.Max(1, (int)Math.Ceiling(element.ActualHeight));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }
}
