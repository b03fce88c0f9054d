using System;

namespace RalreLia.Shared.Project.Links
{
    /// <summary>
    /// A link between items of the linkable modules, with the id of the item on each side that
    /// the link has (the others are null), and the names and process of each of those items as
    /// the links grid shows them.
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

        public string AppVendor { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string AppProcess { get; set; }
        public string AppSubProcess { get; set; }
        public string AppProcessStatus { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string SamAccount { get; set; }
        public string Domain { get; set; }
        public string UserProcess { get; set; }
        public string UserSubProcess { get; set; }
        public string UserProcessStatus { get; set; }

        public string HostName { get; set; }
        public string DeviceDomain { get; set; }
        public string OperatingSystem { get; set; }
        public string DeviceProcess { get; set; }
        public string DeviceSubProcess { get; set; }
        public string DeviceProcessStatus { get; set; }

        public string MailName1 { get; set; }
        public string MailName2 { get; set; }
        public string MailName3 { get; set; }
        public string MailProcess { get; set; }
        public string MailSubProcess { get; set; }
        public string MailProcessStatus { get; set; }

        public string BespokeName1 { get; set; }
        public string BespokeName2 { get; set; }
        public string BespokeName3 { get; set; }
        public string BespokeProcess { get; set; }
        public string BespokeSubProcess { get; set; }
        public string BespokeProcessStatus { get; set; }
    }
}
