/*
 * Shows a pivot chart over tabular data in a window. Each Load overload sizes the window to 80% of
 * the main window and passes its data either to the LocalDataProvider resource or to the
 * ChartViewModel resource. Choosing an item in the chart type list box swaps the style of the
 * first series descriptor between bar, area and line styles. The export button renders ChartGrid
 * to a PNG file. ChartType describes one list item, and the converter wraps a series name in
 * legend settings.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RalreLia.Wpf.Extensions;
using Microsoft.Win32;
using Telerik.Pivot.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Data.DataFilter;
using Telerik.Windows.Controls.SyntaxEditor;
using Telerik.Windows.Media.Imaging;

namespace RalreLia.Wpf.Assets.Controls
{
    public partial class PivotChartWindow
    {
        public PivotChartWindow()
        {
            this.InitializeComponent();
            // This has to run after InitializeComponent, because Chart and Resources only exist
            // once the XAML is loaded. It starts the chart as bars, and only the first series
            // descriptor is ever styled.
            this.Chart.SeriesProvider.SeriesDescriptors.First().Style = this.Resources["barCategoricalSeriesDescriptorStyle"] as Style;
            this.ChartType.SelectionChanged += this.ChartType_SelectionChanged;

        }
        public void Load(RadGridView gridView)
        {
            if (Application.Current.MainWindow is not null)
            {
                // For example, a main window 1000 wide and 800 high gives a window 800 wide and
                // 640 high. With no main window, the window keeps its XAML size.
                this.Height = Application.Current.MainWindow.ActualHeight * 0.8;
                this.Width = Application.Current.MainWindow.ActualWidth * 0.8;
            }

            // If the resource is missing or has another type, the method returns and the chart
            // stays empty.
            if (this.Resources["LocalDataProvider"] is not LocalDataSourceProvider dataprovider) return;

            // The grid's contents go in as a DataTable, so the pivot reads a snapshot of the data
            // rather than the live grid.
            dataprovider.ItemsSource = gridView.ExportToDataTable();
        }

        public void Load(DataTable table)
        {
            if (Application.Current.MainWindow is not null)
            {
                this.Height = Application.Current.MainWindow.ActualHeight * 0.8;
                this.Width = Application.Current.MainWindow.ActualWidth * 0.8;
            }
            if (this.Resources["LocalDataProvider"] is not LocalDataSourceProvider dataprovider) return;

            dataprovider.ItemsSource = table;
        }

        internal void Load(LocalDataSourceProvider dataprovider)
        {
            if (Application.Current.MainWindow is not null)
            {
                this.Height = Application.Current.MainWindow.ActualHeight * 0.8;
                this.Width = Application.Current.MainWindow.ActualWidth * 0.8;
            }
            ((PivotChartViewModel)this.Resources["ChartViewModel"]).DataProvider = dataprovider;
        }

        private void ChartType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not ListBox lb) return;
            var t = (ChartType)lb.SelectedItem;

            switch (t.ChartSeriesType)
            {
                case ChartSeriesType.Bar:
                    this.RefreshChartType(this.Resources["barCategoricalSeriesDescriptorStyle"] as Style);
                    break;

                case ChartSeriesType.Area:
                    this.RefreshChartType(this.Resources["areaCategoricalSeriesDescriptorStyle"] as Style);
                    break;

                // Every series type other than Bar and Area falls back to the line style.
                default:
                    this.RefreshChartType(this.Resources["lineCategoricalSeriesDescriptorStyle"] as Style);
                    break;
            }
        }

        private void RefreshChartType(Style style)
        {
            this.Chart.SeriesProvider.SeriesDescriptors.First().Style = style;
            // The refresh makes the attached chart pick up the new descriptor style.
            this.Chart.SeriesProvider.RefreshAttachedCharts();
        }

        private void ExportButton_Click(Object sender, RoutedEventArgs e)
        {

            // The default name stamps the current time down to the minute, so repeated exports get
            // distinct names.
            SaveFileDialog sfd = new SaveFileDialog() { Filter = "Image files (*.png)|*.png|All files (*.*)|*.*", FileName = $"MS Pivot Chart {DateTime.Now:dd_MMM_yyy_HH_mm}.png" };

            var result = sfd.ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit false (cancel) stops the
            // export.
            if (result != null && result == false)
                return;

            var chartGridBackgroundBrush = ChartGrid.Background;
            // The white fill keeps the PNG from taking the grid's current background. The finally
            // block puts the old brush back even when the export fails.
            ChartGrid.Background = new SolidColorBrush(Colors.White);
            try
            {
                // FileMode.Create overwrites any existing file with the same name.
                using (var stream = System.IO.File.Open(sfd.FileName, System.IO.FileMode.Create))
                {
                    ChartGrid.ExportToImage(stream, new PngBitmapEncoder());
                }
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                // Only IO and access errors are shown here; any other exception propagates.
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                ChartGrid.Background = chartGridBackgroundBrush;
            }
        }
    }



    /// <summary>
    /// Item type for the chart type list. The selection handler reads ChartSeriesType to pick a
    /// style.
    /// </summary>
    public class ChartType
    {
        public ChartSeriesType ChartSeriesType { get; set; }
        public string ImageSource { get; set; }
    }

    public class SeriesSourceNameToSeriesLegendSettingsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws here, because ToString is called on it.
            return new SeriesLegendSettings()
            {
                Title = value.ToString()
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter: legend settings are never converted back to a name.
            throw new NotSupportedException();

        }
    }






}
