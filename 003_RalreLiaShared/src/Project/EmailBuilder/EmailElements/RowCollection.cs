using System.Collections.Generic;

namespace RalreLia.Shared.Project.EmailBuilder.EmailElements
{
    /// <summary>
    /// The rows of a table, top to bottom.
    /// </summary>
    public class RowCollection : List<TableRow>
    {
    }
}
