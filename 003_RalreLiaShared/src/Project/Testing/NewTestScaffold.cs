using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Project.Blueprints;

namespace RalreLia.Shared.Project.Testing
{
    /// <summary>
    /// Everything the new-test wizard needs for one item: the test type, the sign-off being built,
    /// the item's contacts and devices, and the blueprint tree to pick from. Contacts raises a
    /// change notification, because the wizard replaces the list after adding a contact.
    /// </summary>
    public class NewTestScaffold : INotifyPropertyChanged
    {
        private List<ContactInstance> _contacts = new List<ContactInstance>();

        public TestTypeConfig TestTypeConfig { get; set; } = new TestTypeConfig();
        public TestSignOffObj TestSignOffObj { get; set; } = new TestSignOffObj();
        public List<ContactInstance> Contacts
        {
            get => _contacts;
            set
            {
                _contacts = value;
                OnPropertyChanged();
            }
        }
        public List<DeviceMigrationsList> Devices { get; set; } = new List<DeviceMigrationsList>();
        public List<BlueprintTreeItem> BlueprintTree { get; set; } = new List<BlueprintTreeItem>();
        public bool SendEmailAlert { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
