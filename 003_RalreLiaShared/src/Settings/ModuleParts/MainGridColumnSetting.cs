using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Settings.ModuleParts
{
    /// <summary>
    /// One column of a module's main grid. The Ms-prefixed values are fixed by the system (the
    /// property bound, its control type and whether it can be shown at all); the rest are the
    /// project's choices. Every setter marks the column as updated when the value changes.
    /// </summary>
    public class MainGridColumnSetting : ExtUpdateNotifyErrorInfo
    {
        private int _moduleId;
        private string _msInternalName;
        private string _msControlType;
        private bool _msIsVisible;
        private string _displayName;
        private string _formatString;
        private string _tooltip;
        private bool _isVisibleGrid;
        private int _displayOrderGrid;

        public int ModuleId { get => _moduleId; set => SetField(ref _moduleId, value); }
        public string MsInternalName { get => _msInternalName; set => SetField(ref _msInternalName, value); }
        public string MsControlType { get => _msControlType; set => SetField(ref _msControlType, value); }
        public bool MsIsVisible { get => _msIsVisible; set => SetField(ref _msIsVisible, value); }

        [StringLength(256, ErrorMessage = "Max Length is 256")]
        public string DisplayName { get => _displayName; set => SetField(ref _displayName, value); }
        public string FormatString { get => _formatString; set => SetField(ref _formatString, value); }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string Tooltip { get => _tooltip; set => SetField(ref _tooltip, value); }
        public bool IsVisibleGrid { get => _isVisibleGrid; set => SetField(ref _isVisibleGrid, value); }
        public int DisplayOrderGrid { get => _displayOrderGrid; set => SetField(ref _displayOrderGrid, value); }

        /// <summary>
        /// A member-wise copy; it shares no reference types with this column but its strings.
        /// </summary>
        public MainGridColumnSetting ShallowCopy()
        {
            return (MainGridColumnSetting)MemberwiseClone();
        }
    }
}
