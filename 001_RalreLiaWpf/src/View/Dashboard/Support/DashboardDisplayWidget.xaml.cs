/*
 * Builds one dashboard widget from a DashboardPanelItem and turns user selections on it into
 * data-mining requests. CreateWidget reads the chart type flag and sets ChartArea.Child to a
 * cartesian chart, pie chart, gauge, tree-map heat map or three-row text grid, adjusting the
 * shared Legend, InfoPanel and labels switch as it goes. Selection events from charts, heat map,
 * text rows and legend all go through SetDataMiningData, which rewrites SelectedCategories. The
 * datamine button and a legend double-click start RunDataminingReportTask without awaiting it; it
 * asks the dashboards API for ids and opens a DataMiningReportWindow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Legend;
using Telerik.Windows.Controls.TreeMap;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Reporting;
using RalreLia.Wpf.ViewModel;
using RalreLia.Wpf.ViewModel.Reporting;

namespace RalreLia.Wpf.View.Dashboard.Support
{

	#region widget definition
	public partial class DashboardDisplayWidget : IDisposable
	{
		/// <summary>
		/// Only loads the XAML; WidgetInfo stays null and no chart is built, so members that read
		/// WidgetInfo need it assigned first.
		/// </summary>
		public DashboardDisplayWidget()
		{
			InitializeComponent();
		}

		/// <summary>
		/// _panelPalette and WidgetInfo are assigned before CreateWidget because the chart builders
		/// read both; the palette is combined with WidgetInfo.Palette by
		/// DashboardUtilities.GetChartPalette.
		/// </summary>
		public DashboardDisplayWidget(DashboardPanelItem widgetInfo, string panelPalette)
		{
			this.InitializeComponent();
			_panelPalette = panelPalette; //from default tile or custom
			WidgetInfo = widgetInfo;
			TitleTextBlock.Text = WidgetInfo.Title;
			Tooltip.ToolTipText = WidgetInfo.Tooltip;
			this.CreateWidget();
		}

		private readonly string _panelPalette;

		public DashboardPanelItem WidgetInfo { get; set; }
		public UIElement WidgetElement { get; set; }
		/// <summary>
		/// Defaults to true; GetCartesianChart sets it true for bar charts and false for line
		/// charts.
		/// </summary>
		public bool ShowLabels
		{
			get => (bool)GetValue(ShowLabelsProperty);
			set => SetValue(ShowLabelsProperty, value);
		}

		public static readonly DependencyProperty ShowLabelsProperty =
			DependencyProperty.Register(nameof(ShowLabels), typeof(bool), typeof(DashboardDisplayWidget), new PropertyMetadata(true));


		/// <summary>
		/// Holds anonymous objects (IsSelected, Widget, Category, ChildCategory, ChildText), hence
		/// the object element type; SetDataMiningData clears and refills it on every call.
		/// </summary>
		public ObservableCollection<object> SelectedCategories { get; } = [];

		/// <summary>
		/// Each block tests whether the group flag contains the widget's type, and the blocks are
		/// not exclusive: when a type sits in several groups every matching builder runs its side
		/// effects and the last one decides ChartArea.Child. A type of zero passes every HasFlag
		/// test, so each builder runs and the text grid ends up shown. A type in no group leaves
		/// WidgetElement null.
		/// </summary>
		private void CreateWidget()
		{
			ChartTypeFlags type = (ChartTypeFlags)this.WidgetInfo.ChartTypeFlag;

			// A null ShowLegend counts as false; GetHeatMap later collapses the panel whatever
			// this sets.
			InfoPanel.Visibility = this.WidgetInfo.ShowLegend ?? false ? Visibility.Visible : Visibility.Collapsed;

			#region cartesian chart
			if (ChartTypeFlags.CartesianCharts.HasFlag(type))
			{
				WidgetElement = this.GetCartesianChart();
				this.ChartArea.Child = WidgetElement;
			}
			#endregion

			#region pie chart
			if (ChartTypeFlags.PieCharts.HasFlag(type))
			{
				WidgetElement = this.GetPieChart();
				this.ChartArea.Child = WidgetElement;
			}
			#endregion

			#region gauge
			if (ChartTypeFlags.Gauges.HasFlag(type))
			{
				WidgetElement = this.GetGaugeChart(type);
				this.ChartArea.Child = WidgetElement;

			}
			#endregion

			#region heatmap
			if (ChartTypeFlags.HeatMaps.HasFlag(type))
			{
				WidgetElement = this.GetHeatMap(type);
				this.ChartArea.Child = WidgetElement;
			}
			#endregion

			#region text
			if (ChartTypeFlags.NonChartText.HasFlag(type))
			{
				WidgetElement = this.GetTextChart();
				this.ChartArea.Child = WidgetElement;
			}
			#endregion

		}

		#region get charts
		/// <summary>
		/// Returns a categorical chart with single-point selection wired to OnChartSelectionChanged
		/// and the shared Legend bound to its LegendItems; axes depend on the bar and line flag
		/// groups.
		/// </summary>
		private UIElement GetCartesianChart()
		{
			var chart = new RadCartesianChart()
			{
				SmartLabelsStrategy = new ChartSmartLabelsStrategy(),
				Background = new SolidColorBrush(Colors.White),
				Palette = DashboardUtilities.GetChartPalette(this.WidgetInfo.Palette, this._panelPalette),
				HoverMode = ChartHoverMode.FadeOtherSeries,
				Margin = new Thickness(0, 0, 0, 5) //keeps last column + label away from edge
			};
			// A negative vertical offset lifts the tooltip above the pointer.
			chart.Behaviors.Add(new ChartTooltipBehavior() { VerticalOffset = -75 });
			var seleted = new ChartSelectionBehavior { DataPointSelectionMode = ChartSelectionMode.Single };
			seleted.SelectionChanged += this.OnChartSelectionChanged;
			chart.Behaviors.Add(seleted);
			chart.Grid = new CartesianChartGrid { StripLinesVisibility = GridLineVisibility.None, MajorLinesVisibility = GridLineVisibility.XY };
			chart.Grid.YStripeBrushes.Add(new SolidColorBrush(Colors.DarkGray) { Opacity = 0.3 });
			chart.Grid.YStripeBrushes.Add(new SolidColorBrush(Colors.Green) { Opacity = 0.3 });


			// The Legend is rebound to whichever chart was built last, so its items always follow
			// the chart on screen.
			var binding = new Binding(nameof(RadChartBase.LegendItems)) { Source = chart };
			BindingOperations.SetBinding(this.Legend, RadLegend.ItemsProperty, binding);

			//cartesian chart has vertical and horizontal options
			ChartTypeFlags type = (ChartTypeFlags)this.WidgetInfo.ChartTypeFlag;
			var isLogarithmic = this.WidgetInfo.IsLogarithmic;
			// A date axis is used when IsDateCategory is set or the variant text contains
			// "datecategory" in any case, e.g. a variant of "DateCategory" lowercases to a match.
			var isDate = this.WidgetInfo.IsDateCategory || this.WidgetInfo.SelectedVariant.TrimSafe().ToLower().Contains("datecategory");
			// The BarCharts block runs first and the LineCharts block after it, so a type inside
			// both ends with labels hidden and a categorical horizontal axis. The line settings win.
			if (ChartTypeFlags.BarCharts.HasFlag(type))
			{
				this.ShowLabels = true;
				// For VerticalBarCharts the axes swap: values go on the vertical axis and categories
				// on the horizontal axis.
				chart.VerticalAxis = ChartTypeFlags.VerticalBarCharts.HasFlag(type) ? DashboardUtilities.GetCartesianAxis(isLogarithmic, "N0") : DashboardUtilities.GetCategoricalAxis(isDate);
				// For bar types outside VerticalBarCharts the mapping is reversed: categories go
				// on the vertical axis and "N0" values on the horizontal one.
				chart.HorizontalAxis = ChartTypeFlags.VerticalBarCharts.HasFlag(type) ? DashboardUtilities.GetCategoricalAxis(isDate) : DashboardUtilities.GetCartesianAxis(isLogarithmic, "N0");
			}
			if (ChartTypeFlags.LineCharts.HasFlag(type))
			{
				this.ShowLabels = false;
				chart.HorizontalAxis = DashboardUtilities.GetCategoricalAxis(isDate);
				chart.VerticalAxis = DashboardUtilities.GetCartesianAxis(isLogarithmic, "N0");
			}

			return chart;
		}

		/// <summary>
		/// Same selection and legend wiring as the cartesian chart, but the spider-aligned outward
		/// labels mean no axis setup and no labels toggle.
		/// </summary>
		private UIElement GetPieChart()
		{
			var chart = new RadPieChart
			{
				SmartLabelsStrategy = new PieChartSmartLabelsStrategy { DisplayMode = PieChartLabelsDisplayMode.SpiderAlignedOutwards },
				Background = new SolidColorBrush(Colors.White),
				HoverMode = PieChartHoverMode.FadeOtherItems,
				Palette = DashboardUtilities.GetChartPalette(this.WidgetInfo.Palette, this._panelPalette),
				Margin = new Thickness(5)
			};
			chart.Behaviors.Add(new ChartTooltipBehavior { HorizontalOffset = -10, VerticalOffset = -50 });
			var selectionBehavior = new ChartSelectionBehavior { DataPointSelectionMode = ChartSelectionMode.Single };
			selectionBehavior.SelectionChanged += this.OnChartSelectionChanged;
			chart.Behaviors.Add(selectionBehavior);
			var binding = new Binding(nameof(RadChartBase.LegendItems)) { Source = chart };
			BindingOperations.SetBinding(this.Legend, RadLegend.ItemsProperty, binding); //binds chart items to legend so we dont have to manually set legend items, note that the legend item does not have to be a ChartLegendItem. It can be anything: string, a field of the underlying entity etc.

			this.ShowLabelsSwitch.Visibility = Visibility.Collapsed; //pie chart labels are built in

			return chart;
		}

		/// <summary>
		/// Checks the three gauge flags in order and returns on the first match, so a type
		/// containing more than one gets the earliest. Each branch turns off legend hover and hides
		/// the labels switch. Any other gauge type throws ArgumentException, which leaves
		/// CreateWidget and so the constructor.
		/// </summary>
		private UIElement GetGaugeChart(ChartTypeFlags chartType)
		{

			if (ChartTypeFlags.GaugeGauge.HasFlag(chartType))
			{
				this.Legend.HoverMode = LegendHoverMode.None;
				this.ShowLabelsSwitch.Visibility = Visibility.Collapsed;
				return new RadRadialGauge { OuterBorderThickness = 0 };
			}

			if (ChartTypeFlags.GaugeHalfGauge.HasFlag(chartType))
			{
				this.Legend.HoverMode = LegendHoverMode.None;
				this.ShowLabelsSwitch.Visibility = Visibility.Collapsed;
				return new RadSemicircleNorthGauge { OuterBorderThickness = 0 };
			}

			if (ChartTypeFlags.GaugeThermometer.HasFlag(chartType))
			{
				this.Legend.HoverMode = LegendHoverMode.None;
				this.ShowLabelsSwitch.Visibility = Visibility.Collapsed;
				return new RadVerticalLinearGauge();
			}

			throw new ArgumentException();
		}

		/// <summary>
		/// The heat map hides the legend panel, info panel and labels switch, showing the RAG
		/// legend only for RAG reports; its single selection feeds OnHeatMapSelectionChanged.
		/// </summary>
		private UIElement GetHeatMap(ChartTypeFlags chartType)
		{
			var chart = new RadTreeMap { LayoutStrategy = new SquarifiedStrategy() };
			this.BuildHeatMapLegendBrushes(0);
			this.HeatMapRagLegend.Visibility = this.WidgetInfo.IsRagReport ? Visibility.Visible : Visibility.Collapsed;
			this.LegendPanel.Visibility = Visibility.Collapsed;
			this.InfoPanel.Visibility = Visibility.Collapsed;
			this.ShowLabelsSwitch.Visibility = Visibility.Collapsed;
			chart.IsSelectionEnabled = true;
			chart.SelectionMode = SelectionMode.Single;
			chart.SelectionChanged += this.OnHeatMapSelectionChanged;
			return chart;
		}

		/// <summary>
		/// Three star rows in a 1:2:1 ratio give the middle row half the height, e.g. 200 px splits
		/// into 50, 100 and 50. Each row gets an empty Viewbox, added in row order so Children
		/// indices 0, 1 and 2 match the top, middle and bottom click handlers, which read the
		/// DashboardWidgetData from each Viewbox's Tag.
		/// </summary>
		private UIElement GetTextChart()
		{
			this.ShowLabelsSwitch.Visibility = Visibility.Collapsed;
			var chart = new Grid();
			chart.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			chart.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
			chart.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			for (int i = 0; i < 3; i++)
			{
				var viewbox = new Viewbox();
				Grid.SetRow(viewbox, i);
				chart.Children.Add(viewbox);
			}

			return chart;
		}
		#endregion

		private void ToggleInfoPanel_OnClick(object sender, RoutedEventArgs e)
		{
			this.InfoPanel.Visibility = this.InfoPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
		}

		#region datamining
		/// <summary>
		/// Acts only when the sender is a RadButton whose CommandParameter is a
		/// DashboardWidgetData; the task is started without awaiting so the click handler returns
		/// at once.
		/// </summary>
		private void Datamine_OnClick(object sender, RoutedEventArgs e)
		{
			if ((sender as RadButton)?.CommandParameter is not DashboardWidgetData data)
			{
				return;
			}

			TaskUtilities.FireAndForgetSafeAsync(this.RunDataminingReportTask(data));
		}

		/// <summary>
		/// Line charts are rejected with an error message. Otherwise the widget's item id and the
		/// clicked category and child category are sent to GetWidgetDataminingIdsAsync. A nonzero
		/// DmrId loads that saved report with the returned ids and stops there. A zero DmrId opens
		/// a window for the widget's module, and on success loads the ids there, or reopens the
		/// window for the returned module when the modules differ.
		/// </summary>
		private async Task RunDataminingReportTask(DashboardWidgetData data)
		{
			// The match is case-sensitive, and a null variant means no sub-process.
			var showSubProcess = this.WidgetInfo.SelectedVariant?.Contains("Process") ?? false;
			var chartType = (ChartTypeFlags)this.WidgetInfo.ChartTypeFlag;
			if (ChartTypeFlags.LineCharts.HasFlag(chartType))
			{
				// linechart ids are unknown, need to determine based on orientation
				WeakReferenceMessenger.Default.Send(new MsMessage("Datamining Line Charts is not supported at the moment", MsMessageStatus.Error));
				return;
			}

			var main = Ioc.Default.GetService<MainViewModel>() ?? throw new Exception("Could not find MainViewModel");
			var widgetDatamining = await main.Api.Dashboards.GetWidgetDataminingIdsAsync(this.WidgetInfo.ItemId, data.CategoryId, data.ChildCategoryId);
			// Every path assigns the window before it is used.
			DataMiningReportWindow reportWindow = null!;

			if (widgetDatamining.DmrId == 0)
			{
				reportWindow = new DataMiningReportWindow((ModuleType)this.WidgetInfo.ModuleId, [], false, showSubProcess);

				// Tiers are picked by substring, case-insensitive: a DatamineTiers value of
				// "Applications,Devices" adds the Applications and Devices tiers and skips
				// UserMigrations.
				if (StringExtensionMethods.TrimSafe(this.WidgetInfo.DatamineTiers).IndexOf(ModuleType.Applications.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
				{
					if (reportWindow.DataContext is DataMiningReportViewModel vm) vm.AddReportTier((int)ModuleType.Applications);
				}
				if (StringExtensionMethods.TrimSafe(this.WidgetInfo.DatamineTiers).IndexOf(ModuleType.UserMigrations.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
				{
					if (reportWindow.DataContext is DataMiningReportViewModel vm) vm.AddReportTier((int)ModuleType.UserMigrations);
				}
				if (StringExtensionMethods.TrimSafe(this.WidgetInfo.DatamineTiers).IndexOf(ModuleType.Devices.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
				{
					if (reportWindow.DataContext is DataMiningReportViewModel vm) vm.AddReportTier((int)ModuleType.Devices);
				}

				// The window is shown and waiting before IsSuccess is checked; on failure it is
				// closed again and the API's message is sent as a warning.
				reportWindow.Show();
				reportWindow.WaitForIds();
				if (!widgetDatamining.IsSuccess)
				{
					reportWindow.Close();
					WeakReferenceMessenger.Default.Send(new MsMessage(widgetDatamining.ErrMessage, MsMessageStatus.Warning));
					return;
				}
			}

			else
			{
				var report = await main.Api.Reporting.GetDataminingReportAsync(widgetDatamining.DmrId);
				report.ReportDescription.ReportId = -1; //fix for apply to all dm when loading the same report
				reportWindow = new DataMiningReportWindow((ModuleType)widgetDatamining.ModuleId, [], false, showSubProcess);

				reportWindow.LoadReport(report, widgetDatamining.Ids);
				reportWindow.Show();
				return;
			}

			// Ids belong to the module the API returned, so when that differs from the widget's
			// module a fresh window for the returned module replaces the one already open.
			if (this.WidgetInfo.ModuleId == widgetDatamining.ModuleId)
			{
				reportWindow.LoadIds(widgetDatamining.Ids);
			}
			else
			{
				reportWindow.Close();
				reportWindow = new DataMiningReportWindow((ModuleType)widgetDatamining.ModuleId, [], false, showSubProcess);
				reportWindow.Show();
				reportWindow.LoadIds(widgetDatamining.Ids);
			}
		}
		#endregion

		#region Selections -> Data Mining
		/// <summary>
		/// Only points implementing IWidgetData count, and their RawData is passed on; a change
		/// that adds no point, such as a deselection, resets the list to the placeholder.
		/// </summary>
		private void OnChartSelectionChanged(object sender, ChartSelectionChangedEventArgs e)
		{
			var data = e.AddedPoints.OfType<IWidgetData>();
			if (data.Any())
			{
				this.SetDataMiningData(data.Select(d => d.RawData));
			}
			else
			{
				this.SetDataMiningData(null);
			}
		}

		/// <summary>
		/// Heat map items are DashboardWidgetData themselves, so they are passed on without
		/// unwrapping.
		/// </summary>
		private void OnHeatMapSelectionChanged(object sender, SelectionChangedRoutedEventArgs e)
		{
			var items = e.AddedItems.OfType<DashboardWidgetData>();
			if (items.Any())
			{
				this.SetDataMiningData(items);
			}
			else
			{
				this.SetDataMiningData(null);
			}
		}

		/// <summary>
		/// Does nothing unless the current widget is the text Grid; reads the Tag of the top-row
		/// Viewbox at index 0.
		/// </summary>
		internal void TextChartTop_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (this.WidgetElement is not Grid chart)
			{
				return;
			}

			var vb = (Viewbox)chart.Children[0];
			var data = vb.Tag as DashboardWidgetData;
			this.SetDataMiningData(new[] { data! });
		}

		/// <summary>
		/// Same as the top handler but for the middle Viewbox at index 1.
		/// </summary>
		internal void TextChartMiddle_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (this.WidgetElement is not Grid chart)
			{
				return;
			}

			var vb = (Viewbox)chart.Children[1];
			var data = vb.Tag as DashboardWidgetData;
			this.SetDataMiningData(new[] { data! });
		}

		/// <summary>
		/// Same as the top handler but for the bottom Viewbox at index 2.
		/// </summary>
		internal void TextChartBottom_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (this.WidgetElement is not Grid chart)
			{
				return;
			}

			var vb = (Viewbox)chart.Children[2];
			var data = vb.Tag as DashboardWidgetData;
			this.SetDataMiningData(new[] { data! });
		}

		/// <summary>
		/// A non-empty input replaces the list with one entry per item, and Category reads "Total.
		/// Category", e.g. Total 12 and Category "Apps" give "12. Apps", with Trim('.') dropping a
		/// dot left at either end. ChildText hides the child line when child and category are
		/// equal. Null or empty input leaves a single unselected "Select Segment" placeholder, so
		/// the list is never left empty.
		/// </summary>
		internal void SetDataMiningData(IEnumerable<DashboardWidgetData>? data)
		{
			if (data is not null && data.Any())
			{
				this.SelectedCategories.Clear();
				this.SelectedCategories.AddRange(data.Select(d => new
				{
					IsSelected = true,
					Widget = d,
					Category = ($"{d.Total}. {d.Category}").TrimSafe().Trim('.'),
					ChildCategory = d.ChildCategory ?? "",
					ChildText = d.Category == d.ChildCategory ? Visibility.Collapsed : Visibility.Visible
				}));
			}
			else
			{
				this.SelectedCategories.Clear();
				this.SelectedCategories.Add(new
				{
					IsSelected = false,
					Widget = default(DashboardWidgetData)!,
					Category = "Select Segment",
					ChildCategory = string.Empty,
					ChildText = Visibility.Collapsed
				});
			}
		}
		#endregion

		/// <summary>
		/// Detaches the chart from ChartArea and drops the reference to it.
		/// </summary>
		public void Dispose()
		{
			this.ChartArea.Child = null;
			this.WidgetElement = null!;
		}

		/// <summary>
		/// Materialises the extended categorical points into a list and reports whether there is at
		/// least one.
		/// </summary>
		private bool HasCategoricalDataPoints(IEnumerable<DataPoint> dataPoints, out List<CategoricalDataPointExt> extDataPoints)
		{
			extDataPoints = dataPoints.OfType<CategoricalDataPointExt>().ToList();
			return extDataPoints.Any();
		}

		/// <summary>
		/// The clicked item is taken to be the hovered one. The checks are separate ifs, so a
		/// presenter matching several would leave the last match's data; a series with no extended
		/// categorical points, or no hovered item, changes nothing. The text chart case tests the
		/// legend item itself rather than its presenter.
		/// </summary>
		private void Legend_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			LegendItem? item = this.Legend.Items.FirstOrDefault(x => x.IsHovered);

			//cartesian chart
			if (item != null && item.Presenter is BarSeries barSeries && this.HasCategoricalDataPoints(barSeries.DataPoints, out var dataPoints))
			{
				this.SetDataMiningData(dataPoints.Select(p => p.RawData));
			}

			//pie chart
			if (item != null && item.Presenter is PieDataPointExt dataPoint)
			{
				this.SetDataMiningData(new[] { dataPoint.RawData });
			}

			//line chart
			if (item != null && item.Presenter is LineSeries lineSeries && this.HasCategoricalDataPoints(lineSeries.DataPoints, out dataPoints))
			{
				this.SetDataMiningData(dataPoints.Select(p => p.RawData));
			}

			//spline chart
			if (item != null && item.Presenter is SplineSeries splineSeries && this.HasCategoricalDataPoints(splineSeries.DataPoints, out dataPoints))
			{
				this.SetDataMiningData(dataPoints.Select(p => p.RawData));
			}

			//text chart
			if (item is DashboardLegendItem legend)
			{
				this.SetDataMiningData(new[] { legend.DataPoint });
			}
		}

		/// <summary>
		/// Same matching as the single click, but it also keeps one data item and starts a
		/// data-mining report for it; when nothing matches, data stays null and no report runs.
		/// </summary>
		private void Legend_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			LegendItem? item = this.Legend.Items.FirstOrDefault(x => x.IsHovered);
			DashboardWidgetData data = null!;

			//cartesian chart
			if (item != null && item.Presenter is BarSeries barSeries && this.HasCategoricalDataPoints(barSeries.DataPoints, out var dataPoints))
			{
				this.SetDataMiningData(dataPoints.Select(p => p.RawData));
				data = dataPoints.First().RawData; //grab the first for popup
			}

			//pie chart
			if (item != null && item.Presenter is PieDataPointExt dataPoint)
			{
				this.SetDataMiningData(new[] { dataPoint.RawData });
				data = dataPoint.RawData;
			}

			//line chart
			if (item != null && item.Presenter is LineSeries lineSeries && this.HasCategoricalDataPoints(lineSeries.DataPoints, out dataPoints))
			{
				this.SetDataMiningData(dataPoints.Select(p => p.RawData));
				data = dataPoints.First().RawData;
			}

			//spline chart
			if (item != null && item.Presenter is SplineSeries splineSeries && this.HasCategoricalDataPoints(splineSeries.DataPoints, out dataPoints))
			{
				this.SetDataMiningData(dataPoints.Select(p => p.RawData));
				data = dataPoints.First().RawData;
			}

			//text chart
			if (item is DashboardLegendItem legend)
			{
				this.SetDataMiningData(new[] { legend.DataPoint });
				data = legend.DataPoint;
			}

			//fire and forget
			if (data is not null)
			{
				TaskUtilities.FireAndForgetSafeAsync(this.RunDataminingReportTask(data));
			}
		}
	}
	#endregion

}
