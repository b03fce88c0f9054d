using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalreLia.Shared.Project.Surveys
{
    /// <summary>
    /// A field as placed on a survey form, in display order: a details field (InternalName), a
    /// custom form field (CustomFieldId) or a special control (SpecialControl with its args).
    /// Width counts columns of the twelve-column form grid.
    /// </summary>
    public class SurveyDisplayField : INotifyPropertyChanged
    {
        public const int MaxWidth = 12;

        private int _fieldId;
        private int _displayOrder;
        private int _width = MaxWidth;
        private bool _onNewLine;
        private bool _altAlignLabels;
        private string _specialControl;
        private string _specialControlArgs;

        public int FieldId { get => _fieldId; set => Set(ref _fieldId, value); }
        public int DisplayOrder { get => _displayOrder; set => Set(ref _displayOrder, value); }
        public string InternalName { get; set; }
        public int? CustomFieldId { get; set; }
        public int Width { get => _width; set => Set(ref _width, value); }
        public bool OnNewLine { get => _onNewLine; set => Set(ref _onNewLine, value); }
        public bool AltAlignLabels { get => _altAlignLabels; set => Set(ref _altAlignLabels, value); }
        public string SpecialControl { get => _specialControl; set => Set(ref _specialControl, value); }

        /// <summary>
        /// The special control's options, serialized.
        /// </summary>
        public string SpecialControlArgs { get => _specialControlArgs; set => Set(ref _specialControlArgs, value); }

        public bool IsCustomFormField()
        {
            return CustomFieldId > 0;
        }

        public bool IsDetailField()
        {
            return !IsCustomFormField() && !string.IsNullOrWhiteSpace(InternalName);
        }

        /// <summary>
        /// Width kept within 1 to 12; 0 or less means the full row.
        /// </summary>
        public int GetSafeWidth()
        {
            if (Width <= 0 || Width > MaxWidth) return MaxWidth;
            return Width;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
