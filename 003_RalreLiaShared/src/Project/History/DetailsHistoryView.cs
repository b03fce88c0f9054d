/*
 * Record of one change to a named property of an item, holding the old and new values as text
 * along with the project, module and who made the change.
 */
using System;

namespace RalreLia.Shared.Project.History
{
    public class DetailsHistoryView
    {
        public string ProjectName { get; set; }
        public int ProjectId { get; set; }
        public string Module { get; set; }
        /// <summary>
        /// InstanceId may be null here, unlike in the custom form and survey history records.
        /// </summary>
        public int? InstanceId { get; set; }
        public string Title { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string ModifiedBy { get; set; }
        public string PropertyLabel { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        
        /// <summary>
        /// Same parsing as the custom form history: a numeric NewValue yields its double, and
        /// anything unparsable or null yields null.
        /// </summary>
        public double? NewValueAsNumber
        {
            get
            {
                if (!double.TryParse(NewValue, out var doub))
                {
                    return null;
                }
                return doub;
            }
        }

        public int HistoryId { get; set; }
        public int ModuleId { get; set; }
        public string PropertyName { get; set; }
        public string ObjectName { get; set; }

        public DetailsHistoryView()
        {
        }
    }
}
