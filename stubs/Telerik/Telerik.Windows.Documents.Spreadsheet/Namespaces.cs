// Part of the stand-in for Telerik's spreadsheet library, written from 001_RalreLiaWpf's using
// directives: these namespaces are named there, but no type of theirs is used, so each holds only
// an internal marker that makes the namespace exist.
namespace Telerik.Windows.Documents.Spreadsheet.Model.Printing
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Model.Shapes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Expressions.Functions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Utility
{
    internal static class NamespaceMarker
    {
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.Workbooks
{
    internal static class NamespaceMarker
    {
    }
}
