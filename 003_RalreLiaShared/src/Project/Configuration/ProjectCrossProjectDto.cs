/*
 * Describes one sharing link from a source project to a target project, with the shared module,
 * share type, a ShareFlags number and cascade choices for archive and delete. Seven of its
 * properties use the same change-tracking setter. An equal value returns at once. Otherwise the
 * setter stores the field, sets HasUpdates inherited from ExtUpdateNotifyErrorInfo, and calls
 * OnPropertyChanged with the property name. The id, names and icons are plain auto-properties, so
 * changing them neither marks the link as updated nor notifies.
 */
using RalreLia.Shared.Assets;

namespace RalreLia.Shared.Project.Configuration
{
    public class ProjectCrossProjectDto : ExtUpdateNotifyErrorInfo
    {
        public int CrossProjectId { get; set; }
        
        private int _fromProjectId;
        public int FromProjectId
        {
            get => _fromProjectId;
            set
            {
                // The early return keeps a repeated assignment, such as loading the same id twice,
                // from setting HasUpdates or raising a change notification.
                if (value == _fromProjectId) return;
                _fromProjectId = value;
                // HasUpdates is set before the notification, so a handler reacting to the change
                // already sees it true. Nothing in this class resets it to false.
                HasUpdates = true;
                OnPropertyChanged(nameof(FromProjectId));
            }
        }
        /// <summary>
        /// Display-only: not tracked, so setting a name or icon leaves HasUpdates as it was.
        /// </summary>
        public string FromProjectName { get; set; }
        public string FromProjectIcon { get; set; }

        private int _toProjectId;
        public int ToProjectId
        {
            get => _toProjectId;
            set
            {
                if (value == _toProjectId) return;

                _toProjectId = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(ToProjectId));
            }
        }
        public string ToProjectName { get; set; }
        public string ToProjectIcon { get; set; }

        private int _shareModuleId;
        public int ShareModuleId
        {
            get => _shareModuleId;
            set
            {
                if (value == _shareModuleId) return;
                _shareModuleId = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(ShareModuleId));
            }
        }
        
        private int _shareType;
        public int ShareType
        {
            get => _shareType;
            set
            {
                if (value == _shareType) return;
                _shareType = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(ShareType));
            }
        }
        
        private int _shareFlags;
        public int ShareFlags
        {
            get => _shareFlags;
            set
            {
                if (value == _shareFlags) return;
                _shareFlags = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(ShareFlags));
            }
        }

        private bool _cascadeArchive;
        public bool CascadeArchive
        {
            get => _cascadeArchive;
            set
            {
                if (value == _cascadeArchive) return;
                _cascadeArchive = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(CascadeArchive));
            }
        }
        
        private bool _cascadeDelete;
        public bool CascadeDelete
        {
            get => _cascadeDelete;
            set
            {
                if (value == _cascadeDelete) return;
                _cascadeDelete = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(CascadeDelete));
            }
        }
    }
}
