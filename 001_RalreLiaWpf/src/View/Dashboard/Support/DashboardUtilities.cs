/*
 * Static helpers that build parts of the dashboard chart views with WPF and Telerik controls. They
 * cover data point tooltips, palette lookup by name with fallbacks, panel tab headers with a
 * reload button, glyph characters from icon codes, bar series combine modes and preset axes. The
 * methods keep no state, and the element and axis builders create new objects on each call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.Dashboard;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using ChartSeriesCombineMode = Telerik.Charting.ChartSeriesCombineMode;

namespace RalreLia.Wpf.View.Dashboard.Support
{
    public static class DashboardUtilities
    {
        /// <summary>
        /// Generates a tooltip for a dashboard data point.
        /// </summary>
        /// <param name="dataPoint">The dashboard data containing tooltip info.</param>
        /// <returns>A styled tooltip element.</returns>
        public static Border GetToolTipObject(DashboardWidgetData dataPoint)
        {
            var border = new Border
            {
                BorderBrush = new SolidColorBrush(Colors.DarkGray),
                Background = new SolidColorBrush(Colors.White),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(5)
            };

            var textBlock = new TextBlock
            {
                Text = dataPoint.ChartToolTip,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            border.Child = textBlock;
            return border;
        }

        /// <summary>
        /// Gets the color palette for a chart, with fallback support.
        /// </summary>
        /// <param name="chartPalette">Primary palette name.</param>
        /// <param name="panelPalette">Fallback palette if primary is invalid.</param>
        /// <returns>A ChartPalette instance.</returns>
        public static Telerik.Windows.Controls.ChartView.ChartPalette GetChartPalette(string chartPalette, string panelPalette)
        {
            // Check chart-level palette
            var result = GetChartPalette(chartPalette);

            // Fallback to panel-level palette if chart palette is missing
            if (result != null)
            {
                return result;
            }
            
            // Example: chart palette "Ocean" is not recognised, so panel palette "warm" gives
            // Warm. If both names are unknown or blank, Fluent is returned.
            result = GetChartPalette(panelPalette);

            // Final fallback to default
            return result ?? ChartPalettes.Fluent;
        }

        /// <summary>
        /// Resolves a ChartPalette based on a string name.
        /// </summary>
        /// <param name="palette">The name of the palette.</param>
        /// <returns>The corresponding ChartPalette, or null if not recognized.</returns>
        private static ChartPalette? GetChartPalette(string palette)
        {
            // Names are trimmed and lower-cased first, so " Office2016 " matches. Any other name
            // returns null, which the caller treats as a cue to fall back.
            switch (palette.TrimSafe().ToLower())
            {
                case "fluent":
                    return ChartPalettes.Fluent;
                case "material":
                    return ChartPalettes.Material;
                case "office2016":
                    return ChartPalettes.Office2016;
                case "green":
                    return ChartPalettes.Green;
                case "visualstudio2013":
                    return ChartPalettes.VisualStudio2013;
                case "office2013":
                    return ChartPalettes.Office2013;
                case "windows8":
                    return ChartPalettes.Windows8;
                case "arctic":
                    return ChartPalettes.Arctic;
                case "autumn":
                    return ChartPalettes.Autumn;
                case "cold":
                    return ChartPalettes.Cold;
                case "flower":
                    return ChartPalettes.Flower;
                case "forest":
                    return ChartPalettes.Forest;
                case "grayscale":
                    return ChartPalettes.Grayscale;
                case "ground":
                    return ChartPalettes.Ground;
                case "lilac":
                    return ChartPalettes.Lilac;
                case "natural":
                    return ChartPalettes.Natural;
                case "pastel":
                    return ChartPalettes.Pastel;
                case "rainbow":
                    return ChartPalettes.Rainbow;
                case "spring":
                    return ChartPalettes.Spring;
                case "summer":
                    return ChartPalettes.Summer;
                case "warm":
                    return ChartPalettes.Warm;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds a two-column header: a 150-wide panel name that ends in an ellipsis when too
        /// long, and an auto-sized 20 by 20 reload button.
        /// </summary>
        public static Grid TabHeader(string panelHeader, int panelId, RoutedEventHandler onClick)
        {
            var result = new Grid();
            
            // defining the two columns which will be used to store the Text and Close Button
            result.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(150) });
            result.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            
            var text = new TextBlock
            {
                Text = panelHeader, 
                Width = 150, 
                TextTrimming = TextTrimming.CharacterEllipsis,
                FontSize = 16
            };
            Grid.SetColumn(text, 0);
            result.Children.Add(text);
            
            var button = new RadPathButton
            {
                Width = 20,
                Height = 20
            };
            // GetGlyph turns the code into a character, which is drawn as geometry from the
            // TelerikWebUI font.
            button.PathGeometry = RadGlyph.GetGeometry(DashboardUtilities.GetGlyph("&#xe106;"), "TelerikWebUI");
            // The panel id travels as CommandParameter, so a single onClick handler shared by all
            // tabs can tell which panel's button was pressed.
            button.CommandParameter = panelId;
            button.Background = (Brush)Brushes.Transparent;
            button.CornerRadius = new CornerRadius(3);
            // Not focusable, so clicking reload does not take keyboard focus away from the tab.
            button.Focusable = false;
            button.ToolTip = "Reload the chart data, ignores the cache";
            button.Click += onClick;
            
            Grid.SetColumn(button, 1);
            result.Children.Add(button);

            return result;
        }

        /// <summary>
        /// Expects "&amp;#x" followed by four hex digits. Substring(3, 4) takes those digits, so
        /// "&amp;#x0041;" gives "0041", parsed as 65 and returned as "A". Shorter input throws, and
        /// extra digits are ignored.
        /// </summary>
        public static string GetGlyph(string hexCode)
        {
            return ((char)int.Parse(hexCode.Substring(3, 4), NumberStyles.HexNumber)).ToString();
        }

        
        /// <summary>
        /// Checks run in the order cluster, stack, stack100, so a chartType contained in several of
        /// these constants resolves to the first. Anything else gives None.
        /// </summary>
        public static ChartSeriesCombineMode GetCombineMode(ChartTypeFlags chartType)
        {
            // HasFlag is called on the constant, so this matches when every bit of chartType is
            // contained in BarChartCluster. A zero chartType matches the first check.
            if (ChartTypeFlags.BarChartCluster.HasFlag(chartType))
            {
                return ChartSeriesCombineMode.Cluster;
            }

            if (ChartTypeFlags.BarChartStack.HasFlag(chartType))
            {
                return ChartSeriesCombineMode.Stack;
            }

            if (ChartTypeFlags.BarChartStack100.HasFlag(chartType))
            {
                return ChartSeriesCombineMode.Stack100;
            }

            return ChartSeriesCombineMode.None;
        }

        /// <summary>
        /// Returns a categorical axis of a certain type
        /// </summary>
        public static CategoricalAxis GetCategoricalAxis(bool isDatetime)
        {
            CategoricalAxis result;

            if (!isDatetime)
            {
                result = new CategoricalAxis();
            }
            else
            {
                // Date labels show day and abbreviated month, such as "05/Mar" in an English
                // culture.
                result = new DateTimeCategoricalAxis();
                result.LabelFormat = "dd/MMM";
            }

            // Both axis kinds wrap long labels onto several lines and use SmartStep labelling.
            result.LabelFitMode = AxisLabelFitMode.MultiLine;
            result.SmartLabelsMode = AxisSmartLabelsMode.SmartStep;

            return result;
        }
        
        /// <summary>
        /// Returns a cartesian axis of a certain type
        /// </summary>
        public static CartesianAxis GetCartesianAxis(bool isLogarithmic, string labelFormat = "N0")
        {
            // The default "N0" format shows whole numbers with group separators, so 12345.6 reads
            // "12,346" in an English culture.
            CartesianAxis result;

            if (!isLogarithmic)
            {
                result = new LinearAxis();
            }
            else
            {
                result = new LogarithmicAxis();
            }

            result.LabelFormat = labelFormat;
            result.LabelFitMode = AxisLabelFitMode.MultiLine;
            result.SmartLabelsMode = AxisSmartLabelsMode.SmartStep;

            return result;
        }
    }
}
