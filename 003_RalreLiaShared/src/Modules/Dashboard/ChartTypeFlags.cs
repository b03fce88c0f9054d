/*
 * Bit flags for chart kinds: each concrete chart owns one bit, and each group is a bitwise OR of
 * those bits, so a value belongs to a group when (value & Group) != 0.
 */
using System;

namespace RalreLia.Shared.Modules.Dashboard
{
    [Flags]
    public enum ChartTypeFlags
    {
        /// <summary>
        /// Groups may name members declared further down, since C# resolves enum constants
        /// regardless of order; CartesianCharts works out to 0x3F | 0xC00 = 0xC3F.
        /// </summary>
        CartesianCharts = BarCharts | LineCharts,
        /// <summary>
        /// Covers all six bar bits, 0x01 through 0x20, giving 0x3F.
        /// </summary>
        BarCharts = BarChartCluster | BarChartStack | BarChartStack100,
        PieCharts = PieChartPie | PieChartDoughnut,
        BarAndPieCharts = BarCharts | PieCharts,
        LineCharts = LineChartLine | LineChartSpline,
        /// <summary>
        /// Gauges = 0x40 | 0x80 | 0x10000 = 0x100C0; the half-gauge bit sits above the grid-view
        /// bit 0x8000, so it collides with no other value.
        /// </summary>
        Gauges = GaugeGauge| GaugeHalfGauge | GaugeThermometer,
        HeatMaps = HeatMapArea | HeatMapSlice,
        /// <summary>
        /// Takes only the vertical bar variants: 0x02 | 0x08 | 0x20 = 0x2A.
        /// </summary>
        VerticalBarCharts = BarChartStackVertical | BarChartStack100Vertical | BarChartClusterVertical, 

        BarChartCluster = BarChartClusterHorizontal | BarChartClusterVertical,
        BarChartStack = BarChartStackHorizontal | BarChartStackVertical,
        BarChartStack100 = BarChartStack100Horizontal | BarChartStack100Vertical,


        /// <summary>
        /// Horizontal bar variants use 0x01, 0x04 and 0x10, and vertical ones use 0x02, 0x08 and
        /// 0x20.
        /// </summary>
        BarChartClusterHorizontal = 0x01,                           
        BarChartClusterVertical = 0x02,
        BarChartStackHorizontal = 0x04,                            
        BarChartStackVertical = 0x08,
        BarChartStack100Horizontal = 0x10,                         
        BarChartStack100Vertical = 0x20,

        GaugeGauge = 0x40,
        GaugeHalfGauge = 0x10000,
        GaugeThermometer = 0x80,

        HeatMapArea = 0x100,
        HeatMapSlice = 0x200,

        LineChartLine = 0x400,
        LineChartSpline = 0x800,

        PieChartPie = 0x1000,
        PieChartDoughnut = 0x2000,

        /// <summary>
        /// These two bits belong to no group above, so every group test returns false for them.
        /// </summary>
        NonChartText =      16384, // 0x4000
        NonChartGridView =  32768, // 0x8000
    }
}
