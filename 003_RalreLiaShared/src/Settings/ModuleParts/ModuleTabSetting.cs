using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Settings.ModuleParts
{
    /// <summary>
    /// One tab of a module's details window. A custom tab shows a custom form, whose name is the
    /// tab's MsInternalName. Every setter marks the tab as updated when the value changes.
    /// </summary>
    public class ModuleTabSetting : ExtUpdateNotifyErrorInfo
    {
        private int _moduleId;
        private string _msInternalName;
        private string _displayName;
        private bool _isVisible;
        private bool _isCustomTab;
        private int _displayOrder;

        public int ModuleId { get => _moduleId; set => SetField(ref _moduleId, value); }
        public string MsInternalName { get => _msInternalName; set => SetField(ref _msInternalName, value); }
        public string DisplayName { get => _displayName; set => SetField(ref _displayName, value); }
        public bool IsVisible { get => _isVisible; set => SetField(ref _isVisible, value); }
        public bool IsCustomTab { get => _isCustomTab; set => SetField(ref _isCustomTab, value); }
        public int DisplayOrder { get => _displayOrder; set => SetField(ref _displayOrder, value); }
    }
}
