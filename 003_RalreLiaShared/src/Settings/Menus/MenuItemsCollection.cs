/*
 * A collection of menu items that sets each item's Parent to the collection's own Parent as the
 * item is inserted, so Add and Insert keep items linked.
 */
using System.Collections.ObjectModel;

namespace RalreLia.Shared.Settings.Menus
{
    public class MenuItemsCollection : ObservableCollection<MenuItem>
    {
        public MenuItemsCollection() : this(null)
        {
        }

        public MenuItemsCollection(MenuItem parent)
        {
            Parent = parent;
        }

        public MenuItem? Parent { get; set; }

        protected override void InsertItem(int index, MenuItem item)
        {
            item.Parent = Parent;
            base.InsertItem(index, item);
        }
    }
}
