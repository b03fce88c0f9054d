using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Applications.AppConfidenceEngine
{
    /// <summary>
    /// What a project sends to the confidence engine server: its customer id and its application
    /// hashes.
    /// </summary>
    public class UploadPacketV2
    {
        public string CustomerId { get; set; }
        public List<AceCacheItem> Items { get; set; } = new List<AceCacheItem>();
    }
}
