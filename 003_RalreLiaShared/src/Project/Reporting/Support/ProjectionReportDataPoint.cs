using System.Collections.Generic;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// One step of a projection: the parent items that become ready in it.
    /// </summary>
    public class ProjectionReportDataPoint
    {
        public int Index { get; set; }

        /// <summary>
        /// The label of the step on the chart, e.g. the week.
        /// </summary>
        public string CategoryPoint { get; set; }
        public List<int> ParentIdsThisStep { get; set; } = new List<int>();

        public ProjectionReportDataPoint()
        {
        }

        public ProjectionReportDataPoint(int index)
        {
            Index = index;
        }
    }
}
