/*
 * Holds a ProjectId, an Id and link counts for five modules. Each count is nullable, so it can be
 * absent rather than zero.
 */
namespace RalreLia.Shared.Project.Links
{
    public class LinkModuleCount
    {
        public int ProjectId { get; set; }
        public int Id { get; set; } 
        public int? AppCount { get; set; }
        public int? UserCount { get; set; }
        public int? DeviceCount { get; set; }
        public int? MailboxCount { get; set; }
        public int? BespokeCount { get; set; }

        public LinkModuleCount() { }
    }
}
