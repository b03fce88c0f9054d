using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Settings.Modules.CoreSettings
{
    /// <summary>
    /// A module's names, icon, menu order and visibility as configured for the project. Every
    /// setter marks the settings as updated when the value changes.
    /// </summary>
    public class MainModuleSettings : ExtUpdateNotifyErrorInfo
    {
        private int _moduleId;
        private string _singularName;
        private string _pluralName;
        private string _fontIcon;
        private string _fontIconCode;
        private string _fontIconColour;
        private bool _isVisible;
        private int _order;

        public int ModuleId { get => _moduleId; set => SetField(ref _moduleId, value); }
        public string SingularName { get => _singularName; set => SetField(ref _singularName, value); }
        public string PluralName { get => _pluralName; set => SetField(ref _pluralName, value); }
        public string FontIcon { get => _fontIcon; set => SetField(ref _fontIcon, value); }
        public string FontIconCode { get => _fontIconCode; set => SetField(ref _fontIconCode, value); }
        public string FontIconColour { get => _fontIconColour; set => SetField(ref _fontIconColour, value); }
        public bool IsVisible { get => _isVisible; set => SetField(ref _isVisible, value); }

        /// <summary>
        /// Position in the main menu, lowest first.
        /// </summary>
        public int Order { get => _order; set => SetField(ref _order, value); }
    }
}
