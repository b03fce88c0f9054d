/*
 * Record of one action on a link, carrying a nullable id and a title for each kind of linked item
 * plus rejection and deletion state.
 */
using System;

namespace RalreLia.Shared.Project.History
{
    public class LinksHistoryView
    {
        public int ProjectId { get; set; }
        public int LinkId { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public string Action { get; set; }
        public bool IsRejected { get; set; }
        /// <summary>
        /// Each linked kind has its own nullable id, and nothing here requires any particular
        /// number of them to be set, so readers test each one for null.
        /// </summary>
        public int? AppId { get; set; }
        public string ApplicationTitle { get; set; }
        public int? MigrationId { get; set; }

        public string UserMigrationTitle { get; set; }

        public int? DeviceId { get; set; }

        public string DeviceTitle { get; set; }

        public int? MailId { get; set; }
        public string MailMigrationTitle { get; set; }
        public int? BespokeId { get; set; }
        public string BespokeTitle { get; set; }
        public int HistoryId { get; set; }

        /// <summary>
        /// DeletedDate and DeletedBy are separate from IsDeleted and are not kept in step by this
        /// class.
        /// </summary>
        public bool IsDeleted { get; set; }
        public DateTime? DeletedDate { get; set; }
        public string DeletedBy { get; set; }

        public LinksHistoryView()
        {
        }
    }
}
