using System.Collections.Generic;

namespace RalreLia.Shared.Project.Shared
{
    /// <summary>
    /// Links each of the from items to each of the target items of one module, or of two.
    /// </summary>
    public class AddLinksDto
    {
        public List<int> LinkFromIds { get; set; } = new List<int>();
        public int LinkToModuleType { get; set; }
        public List<int> LinkToIds { get; set; } = new List<int>();
        /// <summary>
        /// Null when only one target module is given; the three-argument constructor leaves it so,
        /// with LinkToIds2 still empty.
        /// </summary>
        public int? LinkToModuleType2 { get; set; }
        public List<int> LinkToIds2 { get; set; } = new List<int>();

        public AddLinksDto()
        {
        }

        /// <summary>
        /// The lists passed replace the empty defaults, so a null argument leaves that list null.
        /// </summary>
        public AddLinksDto(List<int> linkFromIds, int linkToModuleType, List<int> linkToIds)
        {
            LinkFromIds = linkFromIds;
            LinkToModuleType = linkToModuleType;
            LinkToIds = linkToIds;
        }

        public AddLinksDto(List<int> linkFromIds, int linkToModuleType, List<int> linkToIds, int linkToModuleType2, List<int> linkToIds2)
            : this(linkFromIds, linkToModuleType, linkToIds)
        {
            LinkToModuleType2 = linkToModuleType2;
            LinkToIds2 = linkToIds2;
        }
    }
}
