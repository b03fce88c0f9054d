/*
 * Holds one restriction attached to a portal auth rule: a role, blueprint, blueprint folder or
 * deploy unit id with display names and a pending-delete flag. Each id setter and DeleteThis skip
 * equal values; otherwise they store the value, set HasUpdates and raise notifications, so
 * HasUpdates shows which rows were edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalAuthRuleRestriction : INotifyPropertyChanged, IHasUpdates
    {
        public int RestrictionId { get; set; }
        public int AuthRulesId { get; set; }

        private int _roleId;
        public int RoleId
        {
            get => _roleId;
            set { 
                if (value == _roleId) return;
                _roleId = value;
                // HasUpdates is set through its property, which raises its own notification when
                // it flips from false; the explicit raise on the next line also fires, so
                // listeners may see HasUpdates twice.
                HasUpdates = true;
                OnPropertyChanged(nameof(HasUpdates));
                OnPropertyChanged();
            }
        }

        private int _blueprintId;
        public int BlueprintId
        {
            get => _blueprintId;
            set {
                if (value == _blueprintId) return;
                _blueprintId = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(HasUpdates));
                OnPropertyChanged();
            }
        }

        private int _blueprintFolderId;

        public int BlueprintFolderId
        {
            get => _blueprintFolderId;
            set
            {
                if (value == _blueprintFolderId) return;
                _blueprintFolderId = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(HasUpdates));
                OnPropertyChanged();
            }
        }

        private int _deployUnitId;
        public int DeployUnitId
        {
            get => _deployUnitId;
            set {
                if (value == _deployUnitId) return;
                _deployUnitId = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(HasUpdates));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The names are plain auto-properties: changing them neither raises a notification nor
        /// marks HasUpdates.
        /// </summary>
        public string RoleName { get; set; }
        public string BlueprintName { get; set; }
        public string BlueprintFolderName { get; set; }
        public string DeployUnitName { get; set; }



        private bool _deleteThis;

        /// <summary>
        /// Setting it only stores the value and marks an update; PortalAuthRule's calculated texts
        /// still count a restriction whose DeleteThis is true.
        /// </summary>
        public bool DeleteThis
        {
            get => _deleteThis;
            set
            {
                if (value == _deleteThis) return;
                _deleteThis = value;
                HasUpdates = true;
                OnPropertyChanged(nameof(HasUpdates));
                OnPropertyChanged();
            }
        }

        private bool _hasUpdates;
        /// <summary>
        /// Nothing in this class sets it back to false, so only outside code can reset it.
        /// </summary>
        public bool HasUpdates
        {
            get => _hasUpdates;
            set
            {
                if (value == _hasUpdates) return;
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
        /// The same helper as in PortalAuthRule; the setters here do not call it.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
