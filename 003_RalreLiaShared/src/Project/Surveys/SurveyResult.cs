using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Surveys
{
    /// <summary>
    /// One item's answers to a survey, with the state of its emails.
    /// </summary>
    public class SurveyResult
    {
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public int ModuleId { get; set; }
        public int InstanceId { get; set; }
        public int SurveyId { get; set; }
        public string SurveyName { get; set; }
        public string SurveyTabName { get; set; }
        public bool IsNewItemSurvey { get; set; }
        public bool IsLocked { get; set; }
        /// <summary>
        /// Gives an empty string rather than a word when the result is not locked.
        /// </summary>
        public string IsLockedText => IsLocked ? "Locked" : "";
        public List<string> DataFields { get; set; } = new List<string>();
        public Dictionary<string, string> DataValues { get; set; } = new Dictionary<string, string>();
        public List<string> Attachments { get; set; } = new List<string>();
        public DateTime? RequestEmailSent { get; set; }
        public DateTime? ReminderEmailSent { get; set; }
        public DateTime? CompleteEmailSent { get; set; }
        /// <summary>
        /// Format "g" is the current culture's short date with short time, without seconds; an
        /// email not yet sent gives an empty string rather than null.
        /// </summary>
        public string RequestEmailSentText => RequestEmailSent?.ToString("g") ?? "";
        public string ReminderEmailSentText => ReminderEmailSent?.ToString("g") ?? "";
        public string CompleteEmailSentText => CompleteEmailSent?.ToString("g") ?? "";
    }
}
