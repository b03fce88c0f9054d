// Stand-in for Telerik's RangePropertyValue (Telerik.Windows.Documents.Spreadsheet.PropertySystem),
// written from the calls of 001_RalreLiaWpf: a property read from a selection's first cell.
namespace Telerik.Windows.Documents.Spreadsheet.PropertySystem
{
    public class RangePropertyValue<T>
    {
        internal RangePropertyValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
