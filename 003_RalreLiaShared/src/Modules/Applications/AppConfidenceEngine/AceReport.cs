using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Applications.AppConfidenceEngine
{
    /// <summary>
    /// The confidence engine's recommendations for the applications asked about.
    /// </summary>
    public class AceReport
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public List<AceApproveItem> Items { get; set; } = new List<AceApproveItem>();
    }
}
