using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Testing
{
    /// <summary>
    /// A test sign-off result as listed for an item, a contact or a test type.
    /// </summary>
    public class TestSignOffListItem
    {
        public int Id { get; set; }
        public int TestResultId { get; set; }
        public int ProjectId { get; set; }
        public int ModuleId { get; set; }
        public int InstanceId { get; set; }
        public string TestType { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompletedBy { get; set; }
        public string ResolvedCompleteResult { get; set; }
        public string ResultColorCode { get; set; }
        public Guid? CreatedById { get; set; }
        public string RandomKey { get; set; }
        public string TestSignOffUrl { get; set; }
        public string BlueprintList { get; set; }

        public bool IsModuleDevice { get; set; }
        public int? ModuleDeviceId { get; set; }
        public string ModuleDeviceName { get; set; }
        public string ManualDeviceName { get; set; }

        public bool IsLocked { get; set; }
        /// <summary>
        /// Gives an empty string, not null, when the result is not locked.
        /// </summary>
        public string IsLockedText => IsLocked ? "Locked" : "";

        /// <summary>
        /// Each email kind (request, reminder, complete, update, cancel) has a nullable id here and
        /// a nullable sent time below; both stay null until set.
        /// </summary>
        public int? RequestEmailCentreId { get; set; }
        public int? ReminderEmailCentreId { get; set; }
        public int? CompleteEmailCentreId { get; set; }
        public int? UpdateEmailCentreId { get; set; }
        public int? CancelEmailCentreId { get; set; }
        public DateTime? RequestEmailSent { get; set; }
        public DateTime? ReminderEmailSent { get; set; }
        public DateTime? CompleteEmailSent { get; set; }
        public DateTime? UpdateEmailSent { get; set; }
        public DateTime? CancelEmailSent { get; set; }

        /// <summary>
        /// Both collections start empty rather than null, so callers can read or add to them
        /// without a null check.
        /// </summary>
        public List<string> Attachments { get; set; } = new List<string>();
        public Dictionary<string, string> DataValues { get; set; } = new Dictionary<string, string>();
    }
}
