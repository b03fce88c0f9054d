using System.Collections.Generic;

namespace RalreLia.Shared.Project.Links
{
    /// <summary>
    /// Links to import: each row names a user, an application and a device by the chosen match
    /// fields; LinkTags are added to every link made.
    /// </summary>
    public class ImportUserAppDeviceLinkContract
    {
        public string UserMatchField { get; set; }
        public string AppMatchField { get; set; }
        public string DeviceMatchField { get; set; }
        public bool CreateMissingItems { get; set; }
        public List<string> LinkTags { get; set; } = new List<string>();
        public List<Row> Rows { get; set; } = new List<Row>();

        public class Row
        {
            public string User { get; set; }
            public string App { get; set; }
            public string Device { get; set; }
        }
    }
}
