using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Legend;
using RalreLia.Shared.Modules.Dashboard;

namespace RalreLia.Wpf.View.Dashboard.Support
{
	#region widget data
	public partial class DashboardDisplayWidget
	{
		/// <summary>
		/// Fills the widget's element with the data points of its panel item. Each point carries its
		/// DashboardWidgetData, which the selection and legend handlers hand on to data mining.
		/// </summary>
		public void LoadData(List<DashboardWidgetData> data)
		{
			var type = (ChartTypeFlags)this.WidgetInfo.ChartTypeFlag;

			switch (this.WidgetElement)
			{
				case RadCartesianChart chart:
					// One series per child category; the categories run along the category axis.
					chart.Series.Clear();
					foreach (var group in data.GroupBy(d => d.ChildCategory ?? string.Empty))
					{
						CategoricalSeries series = ChartTypeFlags.LineChartSpline.HasFlag(type) ? new SplineSeries()
							: ChartTypeFlags.LineChartLine.HasFlag(type) ? new LineSeries()
							: new BarSeries { CombineMode = DashboardUtilities.GetCombineMode(type) };
						series.LegendSettings = new SeriesLegendSettings { Title = group.Key };
						foreach (var point in group)
						{
							series.DataPoints.Add(new CategoricalDataPointExt { Category = point.Category, Value = point.Total, Label = point.ChartToolTip, RawData = point, WidgetId = this.WidgetInfo.ItemId });
						}

						chart.Series.Add(series);
					}
					break;

				case RadPieChart pie:
					pie.Series.Clear();
					PieSeries pieSeries = ChartTypeFlags.PieChartDoughnut.HasFlag(type) ? new DoughnutSeries() : new PieSeries();
					foreach (var point in data)
					{
						pieSeries.DataPoints.Add(new PieDataPointExt { Value = point.Total, Category = point.Category, Label = point.ChartToolTip, RawData = point, WidgetId = this.WidgetInfo.ItemId });
					}

					pie.Series.Add(pieSeries);
					break;

				case GaugeBase gauge:
					// One scale from 0 to the total of all points; a needle (a bar on the thermometer)
					// points at the first point's total.
					GaugeScale scale = gauge is RadVerticalLinearGauge ? new LinearScale() : new RadialScale();
					scale.Max = data.Sum(d => d.Total);
					GaugeIndicator indicator = gauge is RadVerticalLinearGauge ? new BarIndicator() : new Needle();
					indicator.Value = data.FirstOrDefault()?.Total ?? 0;
					scale.Indicators.Add(indicator);
					gauge.Items.Clear();
					gauge.Items.Add(scale);
					break;

				case RadTreeMap heatMap:
					heatMap.ItemsSource = data;
					this.BuildHeatMapLegendBrushes(data.Count == 0 ? 0 : (int)data.Max(d => d.Total));
					break;

				case Grid text:
					// The three rows show the first three points, each Viewbox keeping its point in
					// Tag for the click handlers; the legend lists the same points.
					var legendItems = new LegendItemCollection();
					var handlers = new System.Windows.Input.MouseButtonEventHandler[] { this.TextChartTop_MouseLeftButtonUp, this.TextChartMiddle_MouseLeftButtonUp, this.TextChartBottom_MouseLeftButtonUp };
					for (int i = 0; i < 3; i++)
					{
						var viewbox = (Viewbox)text.Children[i];
						viewbox.MouseLeftButtonUp -= handlers[i];
						var point = i < data.Count ? data[i] : null;
						viewbox.Tag = point;
						viewbox.Child = point == null ? null : new TextBlock { Text = $"{point.Total} {point.Category}".Trim(), ToolTip = point.ChartToolTip };
						if (point != null)
						{
							viewbox.MouseLeftButtonUp += handlers[i];
							legendItems.Add(new DashboardLegendItem { Title = point.Category, DataPoint = point });
						}
					}

					this.Legend.Items = legendItems;
					break;
			}

			this.SetDataMiningData(null);
		}

		/// <summary>
		/// The RAG key shown under a heat map: green, amber and red bands over thirds of the highest
		/// total (just the colours while there is no data).
		/// </summary>
		private void BuildHeatMapLegendBrushes(int maxTotal)
		{
			var bands = new[] { (Colors.Green, "Green"), (Colors.Orange, "Amber"), (Colors.Red, "Red") };
			var legend = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
			for (int i = 0; i < bands.Length; i++)
			{
				var label = maxTotal > 0 ? $"{maxTotal * i / 3} - {maxTotal * (i + 1) / 3}" : bands[i].Item2;
				legend.Children.Add(new Border
				{
					Background = new SolidColorBrush(bands[i].Item1),
					Padding = new Thickness(6, 2, 6, 2),
					Child = new TextBlock { Text = label, Foreground = Brushes.White }
				});
			}

			this.HeatMapRagLegend.Child = legend;
		}
	}
	#endregion
}
