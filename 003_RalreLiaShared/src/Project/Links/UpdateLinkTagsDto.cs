/*
 * Requests a tag change on one or more links, naming tags by id or by name. Every constructor
 * leaves all three lists non-null. The overloads that take lists store the caller's own list
 * objects, so later changes to those lists show through here.
 */
using System.Collections.Generic;


namespace RalreLia.Shared.Project.Links
{
    public class UpdateLinkTagsDto
    {
        public List<int> LinkIds { get; set; }
        public List<int> TagIds { get; set; }
        public List<string> TagNames { get; set; }

        public UpdateLinkTagsDto() 
        {
            LinkIds = new List<int>();
            TagIds = new List<int>();
            TagNames = new List<string>();
        }

        public UpdateLinkTagsDto(List<int> ids, List<int> tagIds)
        {
            LinkIds = ids;
            TagIds = tagIds;
            TagNames = new List<string>();
        }

        /// <summary>
        /// Wraps a single tag id in a new list, so the tag list is not shared with the caller.
        /// </summary>
        public UpdateLinkTagsDto(List<int> ids, int tagId)
        {
            LinkIds = ids;
            TagIds = new List<int> { tagId };
            TagNames = new List<string>();
        }

        public UpdateLinkTagsDto(int id, int tagId)
        {
            LinkIds = new List<int> { id };
            TagIds = new List<int> { tagId };
            TagNames = new List<string>();
        }

        /// <summary>
        /// Names the tag by text only, so TagIds is left empty.
        /// </summary>
        public UpdateLinkTagsDto(int id, string tag)
        {
            LinkIds = new List<int> { id };
            TagIds = new List<int>();
            TagNames = new List<string> { tag };
        }
    }
}
