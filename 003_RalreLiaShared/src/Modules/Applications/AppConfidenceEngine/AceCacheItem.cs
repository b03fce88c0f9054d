namespace RalreLia.Shared.Modules.Applications.AppConfidenceEngine
{
    /// <summary>
    /// The hash of an application's vendor, name and version as the confidence engine knows it.
    /// </summary>
    public class AceCacheItem
    {
        public int AppId { get; set; }
        public string AppHash { get; set; }
    }
}
