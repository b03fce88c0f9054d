namespace RalreLia.Shared.Modules.Applications.AppConfidenceEngine
{
    /// <summary>
    /// The confidence engine server's answer to an upload.
    /// </summary>
    public class DownloadStatus
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
