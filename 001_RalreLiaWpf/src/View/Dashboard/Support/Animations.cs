using System;

namespace RalreLia.Wpf.View.Dashboard.Support;

/// <summary>
/// A flags construct of the animations available for pie charts.
/// </summary>
[Flags]
public enum PieAnimation
{
    /// <summary>No animations</summary>
    None = 0,

    /// <summary>Start angle animation</summary>
    StartAngle = 1,

    /// <summary>Sweep angle animations</summary>
    SweepAngle = 2,

    /// <summary>Radius factor animations</summary>
    RadiusFactor = 4,

    /// <summary>Slice animations</summary>
    Slice = 8
}

/// <summary>
/// The animations available for Cartesian charts.
/// </summary>
public enum CartesianAnimation
{
    /// <summary>The default Telerik animation, this is the NONE</summary>
    None,
    
    /// <summary>
    /// Bars will drop from the top
    /// </summary>
    Drop,
    
    /// <summary>
    /// Bars will drop from the top with a delay for those exceeding the first row
    /// </summary>
    DropWithDelay,
    
    /// <summary>
    /// Bars will rise from the bottom
    /// </summary>
    Rise,
    
    /// <summary>
    /// Bars will rise from the bottom with a delay for those exceeding the first column
    /// </summary>
    RiseWithDelay,
    
    /// <summary>
    /// The first and second bar will expand on the x-axis, followed by the onslaught of the rest of the waiting world from the top, for less data points
    /// this can look awesome!
    /// </summary>
    Stretch,
    
    
    /// <summary>
    /// It's stacked.
    /// </summary>
    StackedBars
}
