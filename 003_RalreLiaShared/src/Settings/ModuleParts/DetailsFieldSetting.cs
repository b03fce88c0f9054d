using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Settings.ModuleParts
{
    /// <summary>
    /// One field of a module's details form. The Ms-prefixed values are fixed by the system; the
    /// rest are the project's choices. Width counts columns of the form grid. Every setter marks
    /// the field as updated when the value changes.
    /// </summary>
    public class DetailsFieldSetting : ExtUpdateNotifyErrorInfo
    {
        private int _moduleId;
        private string _msInternalName;
        private string _msControlType;
        private bool _msIsVisible;
        private bool _msIsReadOnly;
        private string _displayName;
        private string _formatString;
        private string _watermark;
        private string _tooltip;
        private bool _isVisible;
        private bool _isReadOnly;
        private int _width;
        private bool _onNewLine;
        private int _displayOrder;

        public int ModuleId { get => _moduleId; set => SetField(ref _moduleId, value); }
        public string MsInternalName { get => _msInternalName; set => SetField(ref _msInternalName, value); }
        public string MsControlType { get => _msControlType; set => SetField(ref _msControlType, value); }
        public bool MsIsVisible { get => _msIsVisible; set => SetField(ref _msIsVisible, value); }
        public bool MsIsReadOnly { get => _msIsReadOnly; set => SetField(ref _msIsReadOnly, value); }

        [StringLength(256, ErrorMessage = "Max Length is 256")]
        public string DisplayName { get => _displayName; set => SetField(ref _displayName, value); }
        public string FormatString { get => _formatString; set => SetField(ref _formatString, value); }

        [StringLength(256, ErrorMessage = "Max Length is 256")]
        public string Watermark { get => _watermark; set => SetField(ref _watermark, value); }

        [StringLength(1000, ErrorMessage = "Max Length is 1000")]
        public string Tooltip { get => _tooltip; set => SetField(ref _tooltip, value); }
        public bool IsVisible { get => _isVisible; set => SetField(ref _isVisible, value); }
        public bool IsReadOnly { get => _isReadOnly; set => SetField(ref _isReadOnly, value); }
        public int Width { get => _width; set => SetField(ref _width, value); }
        public bool OnNewLine { get => _onNewLine; set => SetField(ref _onNewLine, value); }
        public int DisplayOrder { get => _displayOrder; set => SetField(ref _displayOrder, value); }

        /// <summary>
        /// A member-wise copy; it shares no reference types with this field but its strings.
        /// </summary>
        public DetailsFieldSetting ShallowCopy()
        {
            return (DetailsFieldSetting)MemberwiseClone();
        }
    }
}
