using System.Collections.Generic;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// One row of a dependency report, as shown in a details dependency tab. As a list each row
    /// stands alone; as a tree each row holds the rows one level deeper below it.
    /// </summary>
    public class DependencyTreeItem : DependencyReport.DependencyItem, IInstanceModuleProjectId
    {
        /// <summary>
        /// The item's instance id, so rows can be opened and selected like other grid rows.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// A row opens as its item, which may belong to another project.
        /// </summary>
        string IInstanceModuleProjectId.Title { get => ItemName; set => ItemName = value; }

        public List<DependencyTreeItem> DependencyTree { get; set; } = new List<DependencyTreeItem>();
    }
}
