/*
 * Groups one link's tags both by id and by name. Both constructors start the two lists empty, and
 * the int overload also sets LinkId, which otherwise stays 0.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Links
{
    public class LinkToTags
    {
        public int LinkId { get; set; }
        public List<int> TagIds { get; set; }
        public List<string> Tags { get; set; }

        public LinkToTags()
        {
            TagIds = new List<int>();
            Tags = new List<string>();
        }

        public LinkToTags(int linkId) 
        {
            LinkId = linkId;
            TagIds = new List<int>();
            Tags = new List<string>();
        }
    }
}
