/*
 * Describes one target field a column can be mapped to, pairing an internal name with a
 * user-facing custom name and an optional tooltip, and composing DisplayName from the two.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalreLia.Wpf.ViewModel.Import
{
    public class ImportFieldMapping : INotifyPropertyChanged
    {
        private string _internalName;
        public string DisplayName
        {
            // Built on each read: CustomName "Serial" and InternalName "sn" give "Serial (sn)".
            // Changing either part raises no DisplayName notification.
            get { return CustomName + " (" + InternalName + ")"; }
        }
        public string InternalName
        {
            get { return _internalName; }
            set
            {
                _internalName = value;
                OnPropertyChanged(nameof(InternalName));
            }
        }
        public string CustomName { get; set; }
        public string Tooltip { get; set; }

        public ImportFieldMapping(string internalName, string customName)
        {
            // Trim throws on a null name; the tooltip in the other overload is stored untrimmed.
            InternalName = internalName.Trim();
            CustomName = customName.Trim();
        }

        public ImportFieldMapping(string internalName, string customName, string tooltip)
        {
            InternalName = internalName.Trim();
            CustomName = customName.Trim();
            Tooltip = tooltip;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
