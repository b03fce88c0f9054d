/*
 * Holds the header, icon and module type id of one context menu entry. It raises change
 * notifications so bound menu items follow edits.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace RalreLia.Wpf.ViewModel.Defects
{
    public class DefectParentMenuItemViewModel : ObservableObject
    {
        #region Constructors

        /// <summary>
        /// All three values go through their property setters, so SetProperty runs for each even
        /// during construction.
        /// </summary>
        public DefectParentMenuItemViewModel(string contextMenuItemHeader, string contextMenuItemIcon, int moduleTypeId)
        {
            ContextMenuItemHeader = contextMenuItemHeader;
            ModuleTypeId = moduleTypeId;
            ContextMenuItemIcon = contextMenuItemIcon;
        }

        #endregion

        #region Public API

        private string _contextMenuItemHeader;

        public string ContextMenuItemHeader
        {
            get { return _contextMenuItemHeader; }
            // SetProperty stores the value and raises PropertyChanged only when the new value
            // differs from the current one.
            set { SetProperty(ref _contextMenuItemHeader, value); }
        }

        private string _contextMenuItemIcon;

        public string ContextMenuItemIcon
        {
            get { return _contextMenuItemIcon; }
            set { SetProperty(ref _contextMenuItemIcon, value); }
        }

        private int _moduleTypeId;

        public int ModuleTypeId
        {
            get { return _moduleTypeId; }
            set { SetProperty(ref _moduleTypeId, value); }
        }

        #endregion

    }
}
