// Stand-in for Telerik UI for WPF, written from this program's calls: namespaces the program
// imports without using a type from them. Each holds one small type of that area, so that the
// import resolves.
namespace Telerik.Windows.Controls.RibbonView
{
    /// <summary>Where a ribbon control sits in the ribbon's collapsed layouts.</summary>
    public enum CollapseThreshold
    {
        Never,
        WhenGroupIsMedium,
        WhenGroupIsSmall,
    }
}

namespace Telerik.Windows.Controls.TabControl
{
    /// <summary>Where the tab strip of a tab control sits.</summary>
    public enum TabStripPlacement
    {
        Top,
        Bottom,
        Left,
        Right,
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    /// <summary>How a tree view item's check box follows its children.</summary>
    public enum CheckState
    {
        Off,
        On,
        Indeterminate,
    }
}

namespace Telerik.Windows.Controls.Primitives
{
    /// <summary>Which edge a popup of a control opens on.</summary>
    public enum PopupPlacement
    {
        Bottom,
        Top,
    }
}

namespace Telerik.Windows.Controls.Docking
{
    /// <summary>The side a pane docks to.</summary>
    public enum DockState
    {
        DockedLeft,
        DockedRight,
        DockedTop,
        DockedBottom,
        Floating,
    }
}

namespace Telerik.Windows.Controls.Data.DataFilter
{
    /// <summary>How the filter descriptors of a data filter combine.</summary>
    public enum DataFilterLogicalOperator
    {
        And,
        Or,
    }
}

namespace Telerik.Windows.Controls.DataConversion.Common
{
    /// <summary>Which way a value converter turns data.</summary>
    public enum DataConversionMode
    {
        ToTarget,
        ToSource,
    }
}

namespace Telerik.Windows.Controls.Input
{
    /// <summary>When an input control commits its text.</summary>
    public enum UpdateTextMode
    {
        LostFocus,
        PropertyChanged,
    }
}

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>The span of time a time bar interval covers.</summary>
    public enum IntervalKind
    {
        Day,
        Week,
        Month,
        Year,
    }
}

namespace Telerik.Pivot.Core.Aggregate
{
    /// <summary>The summaries a pivot aggregate can compute.</summary>
    public enum AggregateFunctions
    {
        Count,
        Sum,
        Average,
        Min,
        Max,
    }
}

namespace Telerik.Windows.Controls.Pivot
{
    /// <summary>Where a pivot places its subtotals.</summary>
    public enum SubTotalsPosition
    {
        None,
        Top,
        Bottom,
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor
{
    /// <summary>How the syntax editor wraps long lines.</summary>
    public enum LineWrapping
    {
        None,
        Wrap,
    }
}

namespace Telerik.Windows.SyntaxEditor.Core
{
    /// <summary>The line ending a document uses.</summary>
    public enum LineEnding
    {
        CrLf,
        Lf,
    }
}
