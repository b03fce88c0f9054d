using System.Collections.Generic;

namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// One row of a dependency report, as shown in a details dependency tab. As a list each row
    /// stands alone; as a tree each row holds the rows one level deeper below it.
    /// </summary>
    public class DependencyTreeItem : DependencyReport.DependencyItem
    {
        /// <summary>
        /// The item's instance id, so rows can be opened and selected like other grid rows.
        /// </summary>
        public int Id { get; set; }

        public List<DependencyTreeItem> DependencyTree { get; set; } = new List<DependencyTreeItem>();
    }
}
