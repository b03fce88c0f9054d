using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// The items behind one chart point of a widget, and the saved report (DmrId, 0 for none) to
    /// open them in.
    /// </summary>
    public class DashboardDataminingIds
    {
        public bool IsSuccess { get; set; }
        public string ErrMessage { get; set; }
        public int ModuleId { get; set; }
        public int DmrId { get; set; }
        public List<int> Ids { get; set; } = new List<int>();
    }
}
