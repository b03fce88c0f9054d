using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Project.MenuItems;

namespace RalreLia.Shared.Settings.Menus
{
    /// <summary>
    /// One entry of a grid or side-panel menu. MenuFilterType and ParentFilterType say what the
    /// entry filters on (a process, a team column, a dropdown, a custom form...), MenuFilterId,
    /// MenuFilterSubId and MenuFilterStr carry the value. Children added to Items get this entry
    /// as their Parent.
    /// </summary>
    public class MenuItem : INotifyPropertyChanged
    {
        private bool _isExpanded;
        private bool _isVisible = true;
        private bool _isEnabled = true;
        private bool _isChecked;

        public string Text { get; set; }
        public string FontIcon { get; set; }
        public string ToolTip { get; set; }
        public object Tag { get; set; }

        public string ParentFilterType { get; set; }
        public string MenuFilterType { get; set; }
        public string MenuFilterStr { get; set; }
        public int MenuFilterId { get; set; }
        public int MenuFilterSubId { get; set; }
        public string FilterLabel { get; set; }

        /// <summary>
        /// Keys (ids as text) of the items the entry stands for, when it filters by an explicit list.
        /// </summary>
        public List<string> FilterKeys { get; set; } = new List<string>();

        public MenuItem Parent { get; set; }
        public bool HasParent => Parent != null;
        public MenuItemsCollection Items { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Ticked in a pick list, e.g. a link tag chosen for a readiness tier.
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged();
            }
        }

        public MenuItem()
        {
            Items = new MenuItemsCollection(this);
        }

        public MenuItem(string text) : this()
        {
            Text = text;
        }

        public MenuItem(string text, int menuFilterId, string menuFilterType) : this(text)
        {
            MenuFilterId = menuFilterId;
            MenuFilterType = menuFilterType;
        }

        /// <summary>
        /// An entry for one dropdown value: it shows and filters on the value.
        /// </summary>
        public MenuItem(MenuItemViewDto item) : this(item.ItemValue)
        {
            MenuFilterId = item.MenuItemId;
            MenuFilterStr = item.ItemValue;
            ToolTip = item.ToolTip;
            IsVisible = item.IsVisible;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
