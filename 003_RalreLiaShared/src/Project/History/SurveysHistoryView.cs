/*
 * Record of one change to a survey property for an item, with module, survey and contact details
 * and the old and new values as text.
 */
using System;

namespace RalreLia.Shared.Project.History
{
    public class SurveysHistoryView
    {
        public int ProjectId { get; set; }
        public int ModuleId { get; set; }
        public int SurveyId { get; set; }
        /// <summary>
        /// ContactId is nullable here, while the test sign-off history record uses a plain int.
        /// </summary>
        public int? ContactId { get; set; }
        public int InstanceId { get; set; }
        public string Title { get; set; }
        public string Module { get; set; }
        public string SurveyName { get; set; }
        public string ContactName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyLabel { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public DateTime ModifiedDate { get; set; }
        public int HistoryId { get; set; }
        public string ModifiedBy { get; set; }

        public SurveysHistoryView()
        {
        }
    }
}
