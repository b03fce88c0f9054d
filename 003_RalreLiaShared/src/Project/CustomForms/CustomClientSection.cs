/*
 * Models one section of a custom form for client-side editing, tracking edits with a dirty flag
 * and property-change events. Each tracked setter sets HasUpdates to true when the new value
 * differs from the old one, then raises PropertyChanged whether or not anything changed.
 * HasUpdates is cleared only by assigning it false or by ResetFieldHasUpdatesFlag, which clears it
 * on the section and on each field in CustomFormFields. Replacing the whole CustomFormFields
 * collection raises CustomFormFieldsRefreshed instead of PropertyChanged. Adding or removing items
 * inside the collection raises neither.
 */
using RalreLia.Shared.Interfaces;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomClientSection : IHasUpdates, INotifyPropertyChanged
    {
        /// <summary>
        /// IsVisible moves from false to true here, so a section made this way already reports
        /// HasUpdates as true. The collection assignment raises CustomFormFieldsRefreshed before
        /// anyone can have subscribed.
        /// </summary>
        public CustomClientSection()
        {
            IsVisible = true;
            CustomFormFields = new System.Collections.ObjectModel.ObservableCollection<CustomFieldClientConfig>();
        }

        /// <summary>
        /// The section starts with one default field, whose own constructor has already marked that
        /// field as updated. Setting SectionName, DisplayOrder and IsVisible marks the section
        /// updated as well, unless the name is null and the order is 0.
        /// </summary>
        public CustomClientSection(string section, int customFormId, int displayOrder)
        {
            CustomFormId = customFormId;
            SectionName = section;
            DisplayOrder = displayOrder;
            IsVisible = true;
            CustomFormFields = new System.Collections.ObjectModel.ObservableCollection<CustomFieldClientConfig>
            {
                new CustomFieldClientConfig()
            };
        }

        /// <summary>
        /// Clears the section's flag and each direct field's flag, but not any flags nested deeper.
        /// CustomFormFields must not be null, or the loop throws.
        /// </summary>
        public void ResetFieldHasUpdatesFlag()
        {
            HasUpdates = false;
            foreach (var customFormField in CustomFormFields)
            {
                customFormField.HasUpdates = false;
            }
        }

        /// <summary>
        /// The identifiers and tab-order strings declared here are plain auto-properties: changing
        /// them neither sets HasUpdates nor raises PropertyChanged.
        /// </summary>
        public int? ProjectId { get; set; }
        public int CustomFormId { get; set; }
        public int SectionId { get; set; }
        public int InstanceId { get; set; }
        public bool MoveParentForm { get; set; }

        /// <summary>
        /// Rebuilt on each read, for example SectionId 7 and InstanceId 2 give "7-2".
        /// </summary>
        public string PKeyProxy => $"{SectionId}-{InstanceId}";

        public string TabDisplayOrder { get; set; }
        public string TabDisplaySubOrder { get; set; }
        
        private string _sectionName;
        [Required]
        [MaxLength(500)]
        public string SectionName 
        { 
            get => _sectionName;
            set 
            {
                // String inequality compares by value, so assigning an equal string leaves the
                // flag alone but still notifies listeners.
                if (_sectionName != value)
                {
                    HasUpdates = true;
                }
                _sectionName = value;
                OnPropertyChanged();
            }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    HasUpdates = true;
                }
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        private int _displayOrder;
        public int DisplayOrder
        {
            get => _displayOrder;
            set
            {
                if (_displayOrder != value)
                {
                    HasUpdates = true;
                }
                _displayOrder = value;
                OnPropertyChanged();
            }
        }

        private string _tooltip;
        [MaxLength(2000)]
        public string Tooltip
        {
            get => _tooltip;
            set
            {
                if (_tooltip != value)
                {
                    HasUpdates = true;
                }
                _tooltip = value;
                OnPropertyChanged();
            }
        }

        private string _tag;
        [MaxLength(2000)]
        public string Tag
        {
            get => _tag;
            set
            {
                if (_tag != value)
                {
                    HasUpdates = true;
                }
                _tag = value;
                OnPropertyChanged();
            }
        }

        private int _flags;
        public int Flags
        {
            get => _flags;
            set
            {
                if (_flags != value)
                {
                    HasUpdates = true;
                }
                _flags = value;
                OnPropertyChanged();
            }
        }

        private int? _internalId;
        public int? InternalId
        {
            get => _internalId;
            set
            {
                // Lifted nullable comparison: null to 5 counts as a change, while null to null
                // does not.
                if (_internalId != value)
                {
                    HasUpdates = true;
                }
                _internalId = value;
                OnPropertyChanged();
            }
        }

        private string _internalName;
        [MaxLength(256)]
        public string InternalName
        {
            get => _internalName;
            set
            {
                if (_internalName != value)
                {
                    HasUpdates = true;
                }
                _internalName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Untracked here, unlike the field-level DeleteThis, so marking a section for deletion
        /// does not set HasUpdates.
        /// </summary>
        public bool DeleteThis { get; set; }
        
        private System.Collections.ObjectModel.ObservableCollection<CustomFieldClientConfig> _customFormFields;
        public System.Collections.ObjectModel.ObservableCollection<CustomFieldClientConfig> CustomFormFields
        {
            get => _customFormFields;
            // Does not touch HasUpdates, so swapping in a new collection is not seen as an edit.
            // Listeners must handle CustomFormFieldsRefreshed to see the new list.
            set
            {
                _customFormFields = value;
                OnCustomFormFieldsRefreshed();
            }
        }

        public event EventHandler CustomFormFieldsRefreshed;
        protected virtual void OnCustomFormFieldsRefreshed()
        {
            CustomFormFieldsRefreshed?.Invoke(this, EventArgs.Empty);
        }

        private bool _hasUpdates;
        public bool HasUpdates
        {
            get => _hasUpdates;
            set
            {
                // The equality check keeps resets on a clean section from raising PropertyChanged,
                // unlike the other setters.
                if (_hasUpdates == value) return;
                _hasUpdates = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
