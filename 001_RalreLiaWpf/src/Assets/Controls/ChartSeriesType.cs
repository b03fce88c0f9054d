namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// The available series types for a chart.
/// </summary>
public enum ChartSeriesType
{
    /// <summary>
    /// The series is drawn as bars.
    /// </summary>
    Bar,

    /// <summary>
    /// The series is drawn as an area.
    /// </summary>
    Area,

    /// <summary>
    /// The series is drawn as a line.
    /// </summary>
    Line
}
