using System.Collections.Generic;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Project.Blueprints;

namespace RalreLia.Shared.Project.Testing
{
    /// <summary>
    /// Everything the new-test wizard needs for one item: the test type, the sign-off being built,
    /// the item's contacts and devices, and the blueprint tree to pick from.
    /// </summary>
    public class NewTestScaffold
    {
        public TestTypeConfig TestTypeConfig { get; set; } = new TestTypeConfig();
        public TestSignOffObj TestSignOffObj { get; set; } = new TestSignOffObj();
        public List<ContactInstance> Contacts { get; set; } = new List<ContactInstance>();
        public List<DeviceMigrationsList> Devices { get; set; } = new List<DeviceMigrationsList>();
        public List<BlueprintTreeItem> BlueprintTree { get; set; } = new List<BlueprintTreeItem>();
        public bool SendEmailAlert { get; set; }
    }
}
