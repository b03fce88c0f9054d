/*
 * Collects the filters for a link search. These are include and exclude id lists for apps,
 * devices, migrations, mailboxes, bespoke items and tags, plus tag names, flags for untagged,
 * rejected and archived or deleted links, a result limit and a last-used date window. The
 * constructor calls InitArrays so every list starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Links
{
    public class LinkSearcher
    {
        /// <summary>
        /// Unlike the per-module filters, link ids and LimitToLinksWithoutTags have only an include
        /// form, with no exclude counterpart.
        /// </summary>
        public List<int> LimitToLinkIds { get; set; }

        public List<int> LimitToAppIds { get; set; }
        public List<int> ExcludeAppIds { get; set; }

        public List<int> LimitToDeviceIds { get; set; }
        public List<int> ExcludeDeviceIds { get; set; }

        public List<int> LimitToMigrationIds { get; set; }
        public List<int> ExcludeMigrationIds { get; set; }

        public List<int> LimitToMailboxIds { get; set; }
        public List<int> ExcludeMailboxIds { get; set; }

        public List<int> LimitToBespokeIds { get; set; }
        public List<int> ExcludeBespokeIds { get; set; }

        /// <summary>
        /// Tags can be filtered both by name and by id, each with its own include and exclude list.
        /// </summary>
        public List<string> LimitToLinkTags { get; set; }
        public List<string> ExcludeLinkTags { get; set; }

        public List<int> LimitToLinkTagIds { get; set; }
        public List<int> ExcludeLinkTagIds { get; set; }
        public bool RemoveLinkTagsFromResults { get; set; }

        public bool LimitToLinksWithoutTags { get; set; }
        public bool IncludeRejectedLinks { get; set; }
        public bool IncludeArchivedOrDeletedLinks { get; set; }

        /// <summary>
        /// This is an int, so without assignment it stays 0.
        /// </summary>
        public int MaxNumOfLinksToReturn { get; set; } 

        public DateTime? LastUsedAfterDate { get; set; }
        public DateTime? LastUsedBeforeDate { get; set; }

        public LinkSearcher()
        {
            InitArrays();
        }

        /// <summary>
        /// Replaces only the lists that are null, so calling it again, for instance after a caller
        /// or deserializer has nulled some lists, keeps any filters already present. The bool, int
        /// and date members are not touched.
        /// </summary>
        public void InitArrays()
        {
            if (LimitToLinkIds == null) LimitToLinkIds = new List<int>();

            if (LimitToAppIds == null) LimitToAppIds = new List<int>();
            if (ExcludeAppIds == null) ExcludeAppIds = new List<int>();

            if (LimitToDeviceIds == null) LimitToDeviceIds = new List<int>();
            if (ExcludeDeviceIds == null) ExcludeDeviceIds = new List<int>();

            if (LimitToMigrationIds == null) LimitToMigrationIds = new List<int>();
            if (ExcludeMigrationIds == null) ExcludeMigrationIds = new List<int>();

            if (LimitToMailboxIds == null) LimitToMailboxIds = new List<int>();
            if (ExcludeMailboxIds == null) ExcludeMailboxIds = new List<int>();

            if (LimitToBespokeIds == null) LimitToBespokeIds = new List<int>();
            if (ExcludeBespokeIds == null) ExcludeBespokeIds = new List<int>();

            if (LimitToLinkTags == null) LimitToLinkTags = new List<string>();
            if (ExcludeLinkTags == null) ExcludeLinkTags = new List<string>();

            if (LimitToLinkTagIds == null) LimitToLinkTagIds = new List<int>();
            if (ExcludeLinkTagIds == null) ExcludeLinkTagIds = new List<int>();
        }
    }
}
