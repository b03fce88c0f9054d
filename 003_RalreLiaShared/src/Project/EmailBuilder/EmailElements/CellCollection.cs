using System.Collections.Generic;

namespace RalreLia.Shared.Project.EmailBuilder.EmailElements
{
    /// <summary>
    /// The cells of a row, left to right.
    /// </summary>
    public class CellCollection : List<TableCell>
    {
    }
}
