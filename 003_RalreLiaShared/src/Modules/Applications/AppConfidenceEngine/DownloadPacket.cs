using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Applications.AppConfidenceEngine
{
    /// <summary>
    /// What the confidence engine server sends back for a customer: its recommendations.
    /// </summary>
    public class DownloadPacket
    {
        public string CustomerId { get; set; }
        public List<AceApproveItem> Items { get; set; } = new List<AceApproveItem>();
    }
}
