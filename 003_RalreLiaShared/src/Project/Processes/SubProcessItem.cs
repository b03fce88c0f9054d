/*
 * Models a sub-process under a parent process with a name, order, visibility, status and colour,
 * and tracks edits through HasUpdates. Every setter stores the value, sets HasUpdates and raises a
 * notification without an equality check, so even reassigning the same value counts as an update.
 * HasUpdates itself is a plain auto-property that raises nothing.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Project.Processes
{
    public class SubProcessItem : IHasUpdates, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults go through the setters, so a new item already has HasUpdates true; StatusId
        /// holds ProcessStatus.InProgress as an int and DisplayOrder starts at 2.
        /// </summary>
        public SubProcessItem()
        {
            IsVisible = true;
            StatusId = (int)ProcessStatus.InProgress;
            SubProcessName = "[SubProcess]";
            DisplayOrder = 2;
        }


        private string _subProcessName;
        [Required]
        public string SubProcessName
        {
            get => _subProcessName;
            set
            {
                _subProcessName = value;
                HasUpdates = true;
                OnPropertyChanged();
            }
        }

        private int _subProcessId;

        public int SubProcessId
        {
            get => _subProcessId;
            set
            {
                _subProcessId = value;
                HasUpdates = true;
                OnPropertyChanged();
            }
        }

        private int _parentProcessId;

        public int ParentProcessId
        {
            get => _parentProcessId;
            set
            {
                _parentProcessId = value;
                HasUpdates = true;
                OnPropertyChanged();
            }
        }

        private int _displayOrder;

        public int DisplayOrder
        {
            get => _displayOrder;
            set
            {
                _displayOrder = value;
                HasUpdates = true;
                OnPropertyChanged();
            }
        }

        private bool _isVisible;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                HasUpdates = true;
                OnPropertyChanged();
            }
        }

        private int _statusId;

        public int StatusId
        {
            get => _statusId;
            set
            {
                _statusId = value;
                HasUpdates = true;
                OnPropertyChanged();
            }
        }

        private string _colorHex;

        public string ColorHex
        {
            get => _colorHex;
            set
            {
                _colorHex = value;
                HasUpdates = true;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Object initializer assignments run in order and each setter marks HasUpdates, so
        /// HasUpdates = false must stay last for the copy to start unmodified; moved earlier, it
        /// would end up true.
        /// </summary>
        public SubProcessItem ShallowCopy()
        {
            SubProcessItem copy = new SubProcessItem()
            {
                SubProcessName = this.SubProcessName,
                SubProcessId = this.SubProcessId,
                ParentProcessId = this.ParentProcessId,
                DisplayOrder = this.DisplayOrder,
                IsVisible = this.IsVisible,
                StatusId = this.StatusId,
                ColorHex = this.ColorHex,
                HasUpdates = false
            };
            
            return copy;
        }

        /// <summary>
        /// Raises no notification, and the only place this class sets it to false is the final
        /// assignment in ShallowCopy.
        /// </summary>
        public bool HasUpdates { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;


        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
