using System.Collections.Generic;

namespace RalreLia.Shared.Project.Surveys
{
    /// <summary>
    /// A survey (or, with IsTestingExtSurvey, a test sign-off form) of one module: its fields, the
    /// request, reminder and completion emails, and the custom script, CSS and JavaScript of its
    /// web page.
    /// </summary>
    public class SurveySharedConfig
    {
        public int SurveyId { get; set; }
        public int ModuleId { get; set; }
        public string SurveyName { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsTestingExtSurvey { get; set; }
        public bool IsNewItemSurvey { get; set; }

        public List<SurveyDisplayField> DisplayFields { get; set; } = new List<SurveyDisplayField>();
        public SurveyDisplayField SelectedDisplayField { get; set; }

        public int? RequestEmailId { get; set; }
        public int? ReminderEmailId { get; set; }
        public int? CompleteEmailId { get; set; }
        public string RequestEmailContent { get; set; }
        public string ReminderEmailContent { get; set; }
        public string CompleteEmailContent { get; set; }

        public string OnSubmitScriptContent { get; set; }
        public string CustomCss { get; set; }
        public string CustomJs { get; set; }
    }
}
