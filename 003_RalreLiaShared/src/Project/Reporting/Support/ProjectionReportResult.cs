using System.Collections.Generic;
using System.Linq;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// The steps of a projection. Parent items become ready at a step; ChildIdsByParent says which
    /// child items each parent brings with it.
    /// </summary>
    public class ProjectionReportResult
    {
        public List<ProjectionReportDataPoint> DataPoints { get; set; } = new List<ProjectionReportDataPoint>();
        public Dictionary<int, List<int>> ChildIdsByParent { get; set; } = new Dictionary<int, List<int>>();

        public List<int> AllParentIds => DataPoints.SelectMany(x => x.ParentIdsThisStep).Distinct().ToList();

        public List<int> AllChildIds => GetChildIds(AllParentIds);

        /// <summary>
        /// Parents ready at or before the step.
        /// </summary>
        public List<int> GetAccumulatedParentIds(int index)
        {
            return DataPoints.Where(x => x.Index <= index).SelectMany(x => x.ParentIdsThisStep).Distinct().ToList();
        }

        /// <summary>
        /// Children of the parents ready at or before the step.
        /// </summary>
        public List<int> GetAccumulatedChildIds(int index)
        {
            return GetChildIds(GetAccumulatedParentIds(index));
        }

        /// <summary>
        /// Children of the parents ready at exactly the step.
        /// </summary>
        public List<int> GetChildPointIds(int index)
        {
            return GetChildIds(DataPoints.Where(x => x.Index == index).SelectMany(x => x.ParentIdsThisStep).ToList());
        }

        private List<int> GetChildIds(IEnumerable<int> parentIds)
        {
            return parentIds
                .Where(ChildIdsByParent.ContainsKey)
                .SelectMany(x => ChildIdsByParent[x])
                .Distinct()
                .ToList();
        }
    }
}
