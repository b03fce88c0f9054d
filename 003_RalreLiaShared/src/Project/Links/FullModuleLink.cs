using System;

namespace RalreLia.Shared.Project.Links
{
    /// <summary>
    /// A link between items of the linkable modules, with the id of the item on each side that
    /// the link has (the others are null).
    /// </summary>
    public class FullModuleLink
    {
        public int LinkId { get; set; }
        public int? AppId { get; set; }
        public int? MigrationId { get; set; }
        public int? DeviceId { get; set; }
        public int? MailId { get; set; }
        public int? BespokeId { get; set; }
        public bool IsRejected { get; set; }
        public string LinkTags { get; set; }
        public DateTime? LastUsedDate { get; set; }
    }
}
