/*
 * Seven settable integer counts, one for each linked kind: apps, users, devices, mailboxes,
 * bespoke items, tasks and defects.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface ILinkCounts
    {
        int AppCount { get; set; }
        int UserCount { get; set; }
        int DeviceCount { get; set; }
        int MailboxCount { get; set; }
        int BespokeCount { get; set; }
        int TaskCount { get; set; }
        int DefectCount { get; set; }
    }
}
