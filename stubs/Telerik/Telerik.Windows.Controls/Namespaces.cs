// Stand-in for Telerik UI for WPF, written from this program's calls: namespaces the program
// imports without using a type from them. Each holds only an internal marker that makes the
// namespace exist.
namespace Telerik.Windows.Controls.RibbonView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.TabControl
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.TreeView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.Primitives
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.Docking
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.Data.DataFilter
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.DataConversion.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.Input
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.TimeBar
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Pivot.Core.Aggregate
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.Pivot
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.SyntaxEditor.Core
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.DragDrop.Behaviors
{
    internal static class NamespaceMarker
    {
    }
}
