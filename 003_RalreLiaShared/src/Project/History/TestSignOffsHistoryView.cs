/*
 * Record of one change to a test sign-off property, shaped like the survey history record but
 * adding a test result id and a test type name.
 */
using System;

namespace RalreLia.Shared.Project.History
{
    public class TestSignOffsHistoryView
    {
        public int ProjectId { get; set; }
        public int ModuleId { get; set; }
        public int SurveyId { get; set; }
        public int TestResultId { get; set; }
        /// <summary>
        /// ContactId is a non-nullable int, so an absent contact reads as 0 after default
        /// construction.
        /// </summary>
        public int ContactId { get; set; }
        public int InstanceId { get; set; }
        public string Title { get; set; }
        public string Module { get; set; }
        public string TestTypeName { get; set; }
        public string ContactName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyLabel { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public DateTime ModifiedDate { get; set; }
        public int HistoryId { get; set; }
        public string ModifiedBy { get; set; }

        public TestSignOffsHistoryView()
        {
        }
    }
}
