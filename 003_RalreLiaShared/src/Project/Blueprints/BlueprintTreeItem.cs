using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace RalreLia.Shared.Project.Blueprints
{
    /// <summary>
    /// A blueprint or blueprint folder in the blueprint tree, with its children. Flags holds the
    /// BlueprintFlags of a blueprint or the BlueprintFolderFlags of a folder. IsExpanded and
    /// IsChecked are view state.
    /// </summary>
    public class BlueprintTreeItem : INotifyPropertyChanged
    {
        private bool _isExpanded;
        private bool _isChecked;

        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public bool IsBlueprint { get; set; }
        public long Flags { get; set; }
        public int? ParentId { get; set; }
        public string ParentItemName { get; set; }

        /// <summary>
        /// A short form of the item's path for labels, e.g. "...\Parent\Item".
        /// </summary>
        public string MiniPath { get; set; }
        public List<BlueprintTreeItem> SubItems { get; set; } = new List<BlueprintTreeItem>();

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged();
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether the item shows in a module's blueprint menus, read by module id as menus bind it
        /// ("IsVisible[3]"): false where its flags hide it in that module (flag bit n for module
        /// id n, 1 to 6), true for every other id.
        /// </summary>
        [JsonIgnore]
        public ModuleVisibility IsVisible => new ModuleVisibility(Flags);

        public class ModuleVisibility(long flags)
        {
            public bool this[int moduleId] => moduleId is < 1 or > 6 || (flags & (1L << moduleId)) == 0;
        }

        /// <summary>
        /// The item alone, without its children.
        /// </summary>
        public BlueprintSimpleItem GetBlueprintSimpleItem()
        {
            return new BlueprintSimpleItem { ItemId = ItemId, ItemName = ItemName, IsBlueprint = IsBlueprint };
        }

        /// <summary>
        /// The item and its children as JSON.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
