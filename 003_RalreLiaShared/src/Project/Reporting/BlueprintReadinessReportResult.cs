/*
 * Holds the rows of one readiness report; the constructor starts the list empty, so callers can
 * add rows without a null check.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Reporting
{
    public class BlueprintReadinessReportResult 
    {
        public BlueprintReadinessReportResult()
        {
            this.Results = new List<BlueprintReadinessReportItem>();
        }

        public List<BlueprintReadinessReportItem> Results { get; set; }
    }
}
