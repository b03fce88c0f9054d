using System.Collections.Generic;
using RalreLia.Shared.Project.Surveys;

namespace RalreLia.Shared.Project.Testing
{
    /// <summary>
    /// A test sign-off type of a module: the form it records against (a custom form section), the
    /// fields shown, its emails and the custom script, CSS and JavaScript of its web page.
    /// </summary>
    public class TestTypeConfig
    {
        public int SurveyId { get; set; }
        public int ModuleId { get; set; }
        public string SurveyName { get; set; }
        public bool IsEnabled { get; set; }
        public int CustomFormSectionId { get; set; }
        public bool ShowBlueprintWizPage { get; set; }
        public bool ShowDeviceWizPageOption { get; set; }
        public bool ShowRdpWizPageOption { get; set; }
        public List<SurveyDisplayField> DisplayFields { get; set; } = new List<SurveyDisplayField>();

        public string RequestEmailContent { get; set; }
        public string ReminderEmailContent { get; set; }
        public string CompleteEmailContent { get; set; }
        public string UpdateEmailContent { get; set; }
        public string CancelEmailContent { get; set; }
        public string OnSubmitScriptContent { get; set; }
        public string CustomCss { get; set; }
        public string CustomJs { get; set; }
    }
}
