/*
 * Holds one field's layout settings and tracks whether any of them changed. The settings are
 * identifiers for the setting, project, module and field, plus a display order, a width and a
 * new-line flag. Each of these setters ignores a value equal to the current one; otherwise it sets
 * HasUpdates to true, stores the value and raises PropertyChanged. LastModifiedDate and
 * LastModifiedById are plain properties that neither flag updates nor notify.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Project.CustomForms
{
    public class DetailViewCustomFieldConfig : IHasUpdates, INotifyPropertyChanged
    {
        private bool _hasUpdates;
        public int SettingId
        {
            get => _settingId;
            set
            {
                if (value == _settingId)
                    return;
                // HasUpdates is flagged before the value is stored, so a HasUpdates listener runs
                // while SettingId still holds its old value, and the HasUpdates notice fires
                // before the SettingId notice.
                HasUpdates = true;
                _settingId = value;
                OnPropertyChanged();
            }
        }

        public int ProjectId
        {
            get => _projectId;
            set
            {
                if (value == _projectId)
                    return;
                HasUpdates = true;
                _projectId = value;
                OnPropertyChanged();
            }
        }

        public int ModuleId
        {
            get => _moduleId;
            set
            {
                if (value == _moduleId)
                    return;
                HasUpdates = true;
                _moduleId = value;
                OnPropertyChanged();
            }
        }

        public int FieldId
        {
            get => _fieldId;
            set
            {
                if (value == _fieldId)
                    return;
                HasUpdates = true;
                _fieldId = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// A new instance starts with order 5 and width 4 rather than zero, and these starting
        /// values do not count as updates.
        /// </summary>
        private int _displayOrder = 5;
        public int DisplayOrder
        {
            get => _displayOrder;
            set
            {
                if (value == _displayOrder)
                    return;
                HasUpdates = true;
                _displayOrder = value;
                OnPropertyChanged();
            }
        }
        
        private int _width = 4;
        public int Width
        {
            get => _width;
            set
            {
                if (value == _width)
                    return;
                HasUpdates = true;
                _width = value;
                OnPropertyChanged();
            }
        }
        
        private bool _newLine;
        public bool OnNewLine 
        {
            get => _newLine;
            set
            {
                if (value == _newLine)
                    return;
                HasUpdates = true;
                _newLine = value;
                OnPropertyChanged();
            }
        }

        public DateTime LastModifiedDate { get; set; }
        public Guid LastModifiedById { get; set; }
        private bool _deleteThis;

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged even when the value is
        /// unchanged, but it sets HasUpdates only on an actual change.
        /// </summary>
        public bool DeleteThis
        {
            get => _deleteThis;
            set
            {
                if(_deleteThis != value)
                    HasUpdates = true;
                _deleteThis = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning the current value does nothing and raises no notice. Nothing in this class
        /// sets the flag back to false, so a caller has to do that.
        /// </summary>
        public bool HasUpdates
        {
            get => _hasUpdates;
            set
            {
                if(_hasUpdates == value)
                    return;
                _hasUpdates = value;
                OnPropertyChanged();
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// The four identifier fields start at 0, so assigning 0 to a new instance leaves
        /// HasUpdates false.
        /// </summary>
        private int _settingId;
        private int _projectId;
        private int _moduleId;
        private int _fieldId;
    }
}
