using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Assets
{
    /// <summary>
    /// Base for editable settings rows: a HasUpdates flag, change notification, and data-annotation
    /// validation through IDataErrorInfo. Deriving setters decide when to set HasUpdates; nothing
    /// here ever clears it.
    /// </summary>
    public class ExtUpdateNotifyErrorInfo : IHasUpdates, INotifyPropertyChanged, IDataErrorInfo
    {
        public bool HasUpdates { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores a changed value, marks the row as updated and notifies. An equal value changes
        /// nothing and returns false.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            HasUpdates = true;
            OnPropertyChanged(propertyName);
            return true;
        }

        public string Error => null;

        public bool HasErrors()
        {
            return !Validator.TryValidateObject(this, new ValidationContext(this), new List<ValidationResult>(), true);
        }

        /// <summary>
        /// Every validation message, one per line; empty when the row is valid.
        /// </summary>
        public string ValidationErrors()
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(this, new ValidationContext(this), results, true);
            return string.Join("\r\n", results.Select(x => x.ErrorMessage));
        }

        /// <summary>
        /// The first validation message for the named property, or null when it is valid. Kept to
        /// the interface, so that body serialisers that walk public properties skip it.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                var property = GetType().GetProperty(columnName);
                if (property == null) return null;

                var results = new List<ValidationResult>();
                if (Validator.TryValidateProperty(property.GetValue(this), new ValidationContext(this) { MemberName = columnName }, results))
                {
                    return null;
                }

                return results.First().ErrorMessage;
            }
        }
    }
}
