using System.Collections.Generic;

namespace RalreLia.Shared.Project.Surveys
{
    /// <summary>
    /// One option a survey field's control takes: its key, label, the editor it is shown with, a
    /// default held as a string, help text, and for lists the allowed values.
    /// </summary>
    public class SurveyFieldControlArgs
    {
        public enum ShowAsTypes
        {
            Text,
            TextBlock,
            Number,
            Bool,
            List,
            DmrPicker,
            ScriptButtonPicker,
            SurveyPicker
        }

        public string ArgName { get; set; }
        public string Label { get; set; }
        public ShowAsTypes ShowAs { get; set; }
        public string DefaultValue { get; set; }
        public string HelpText { get; set; }
        public List<string> ListOptions { get; set; } = new List<string>();

        public SurveyFieldControlArgs()
        {
        }

        public SurveyFieldControlArgs(string argName, string label, ShowAsTypes showAs, string defaultValue, string helpText)
        {
            ArgName = argName;
            Label = label;
            ShowAs = showAs;
            DefaultValue = defaultValue;
            HelpText = helpText;
        }

        public SurveyFieldControlArgs(string argName, string label, ShowAsTypes showAs, string defaultValue, string helpText, List<string> listOptions)
            : this(argName, label, showAs, defaultValue, helpText)
        {
            ListOptions = listOptions ?? new List<string>();
        }
    }
}
