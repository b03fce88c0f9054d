using System.Collections.Generic;

namespace RalreLia.Shared.Output.Api
{
    /// <summary>
    /// Shares items with (or withdraws them from) another project.
    /// </summary>
    public class CrossProjectSharing
    {
        public int TargetProjectId { get; set; }
        public List<int> Ids { get; set; } = new List<int>();

        public CrossProjectSharing()
        {
        }

        public CrossProjectSharing(int targetProjectId, List<int> ids)
        {
            TargetProjectId = targetProjectId;
            Ids = ids;
        }
    }
}
