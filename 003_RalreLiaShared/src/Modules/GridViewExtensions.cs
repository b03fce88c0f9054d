using System;
using RalreLia.Shared.Enum;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules
{
    /// <summary>
    /// Options a grid sends with every filter call (as a JSON header): which extra columns and
    /// counts to fill, and which archived, deleted or other-owner rows to include. Turning a link
    /// count on or off raises ReloadGridSignal, as the grid needs fetching again.
    /// </summary>
    public class GridViewExtensions
    {
        public class AppPendingQueueExt
        {
            public bool ShowAccepted { get; set; }
            public bool ShowPending { get; set; }
            public bool ShowRationalised { get; set; }
            public bool ShowRejected { get; set; }
        }

        public class SelfScheduleExt
        {
            public bool IncSelfScheduleLink { get; set; }
            public bool IncSlotStatus { get; set; }
        }

        /// <summary>
        /// Which link counts a grid shows. A count can only be on for a module that is visible in
        /// the project and is not the grid's own module.
        /// </summary>
        public class LinkCountsExt
        {
            private readonly GridViewExtensions _parent;
            private bool _appCount;
            private bool _userCount;
            private bool _deviceCount;
            private bool _mailCount;
            private bool _bespokeCount;
            private bool _taskCount;
            private bool _defectCount;

            public bool AppIsVisible { get; set; }
            public bool UserIsVisible { get; set; }
            public bool DeviceIsVisible { get; set; }
            public bool MailIsVisible { get; set; }
            public bool BespokeIsVisible { get; set; }
            public bool TaskIsVisible { get; set; }
            public bool DefectIsVisible { get; set; }

            public bool AppCount { get => _appCount; set => Set(ref _appCount, value); }
            public bool UserCount { get => _userCount; set => Set(ref _userCount, value); }
            public bool DeviceCount { get => _deviceCount; set => Set(ref _deviceCount, value); }
            public bool MailCount { get => _mailCount; set => Set(ref _mailCount, value); }
            public bool BespokeCount { get => _bespokeCount; set => Set(ref _bespokeCount, value); }
            public bool TaskCount { get => _taskCount; set => Set(ref _taskCount, value); }
            public bool DefectCount { get => _defectCount; set => Set(ref _defectCount, value); }

            public LinkCountsExt()
            {
            }

            public LinkCountsExt(GridViewExtensions parent, ModuleType module, bool appVisible, bool userVisible, bool deviceVisible,
                bool mailVisible, bool bespokeVisible, bool taskVisible, bool defectVisible)
            {
                _parent = parent;
                AppIsVisible = appVisible && module != ModuleType.Applications;
                UserIsVisible = userVisible && module != ModuleType.UserMigrations;
                DeviceIsVisible = deviceVisible && module != ModuleType.Devices;
                MailIsVisible = mailVisible && module != ModuleType.Mailboxes;
                BespokeIsVisible = bespokeVisible && module != ModuleType.BespokeModule;
                TaskIsVisible = taskVisible && module != ModuleType.Tasks;
                DefectIsVisible = defectVisible && module != ModuleType.Defects;
            }

            private void Set(ref bool field, bool value)
            {
                if (field == value) return;
                field = value;
                _parent?.RaiseReloadGridSignal();
            }
        }

        public bool MyItemsOnly { get; set; }
        public string GridSidePanel { get; set; }
        public bool IncludeArchived { get; set; }
        public bool IncludeDeleted { get; set; }
        public bool IncludeLastModified { get; set; }

        /// <summary>
        /// Every column rather than the compact set.
        /// </summary>
        public bool FullData { get; set; }
        public AppPendingQueueExt AppPendingQueue { get; set; } = new AppPendingQueueExt();
        public SelfScheduleExt SelfSchedule { get; set; } = new SelfScheduleExt();
        public LinkCountsExt LinkCounts { get; set; } = new LinkCountsExt();

        public event EventHandler ReloadGridSignal;

        public void RaiseReloadGridSignal()
        {
            ReloadGridSignal?.Invoke(this, EventArgs.Empty);
        }
    }
}
