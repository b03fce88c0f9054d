/*
 * Holds one row of a blueprint readiness report: a module and a sub-module count pair, each with
 * total and ready, plus a separate what-if pair of each. Percent, remaining and ready flags are
 * derived from those counts on every read, so setting the counts is all a caller needs to do. Icon
 * and IconCode pick one of two values by IsBlueprint.
 */
using System;

namespace RalreLia.Shared.Project.Reporting
{
    /// <summary>
    /// The parameterless constructor leaves every count at zero, so all four percents read 100 and
    /// IsReady reads true until the counts are set.
    /// </summary>
    public class BlueprintReadinessReportItem
    {
       public BlueprintReadinessReportItem() { }

       public BlueprintReadinessReportItem(int id, string name, Boolean isBlueprint, int total, int ready, int subTotal, int subReady)
        {
            this.Id = id;
            this.Name = name;
            this.IsBlueprint = isBlueprint;
            ModuleTotal = total;
            ModuleReady = ready;

            this.SubModuleTotal = subTotal;
            this.SubModuleReady = subReady;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public Boolean IsBlueprint { get; set; }
        /// <summary>
        /// True whenever the two module counts match, including 0 of 0; the sub-module counts play
        /// no part.
        /// </summary>
        public Boolean IsReady { get { return ModuleTotal == ModuleReady; }  }
        public double ModuleReadyPercent
        {
            get
            {
                // A total of zero or less reports 100 rather than dividing by zero.
                if (ModuleTotal <= 0)
                    return 100;

                // Worked example: total 8, ready 3 gives 100.0 / 8 = 12.5, times 3 = 37.5; with 3
                // ready of 7 it is 42.857… and rounds to 42.9.
                return Math.Round(100.0 / ModuleTotal * ModuleReady, 1);
            }
        }
        public double SubModuleReadyPercent
        {
            get
            {
                if (SubModuleTotal <= 0)
                    return 100;

                return Math.Round(100.0 / SubModuleTotal * SubModuleReady, 1);
            }
        }

        public int ModuleTotal { get; set; }
        public int ModuleReady { get; set; }
        /// <summary>
        /// A plain difference, so it is negative whenever ready exceeds total.
        /// </summary>
        public int ModuleRemaining { get { return ModuleTotal - ModuleReady; } }

        public int SubModuleTotal { get; set; }
        public int SubModuleReady { get; set; }
        public int SubModuleRemaining { get { return SubModuleTotal - SubModuleReady; } }

        /// <summary>
        /// The what-if percents use the same zero guard and one-decimal rounding as the real ones,
        /// over their own separate counts.
        /// </summary>
        public double WhatIfModuleReadyPercent
        {
            get
            {
                if (WhatIfModuleTotal <= 0)
                    return 100;

                return Math.Round(100.0 / WhatIfModuleTotal * WhatIfModuleReady, 1);
            }
        }
        public double WhatIfSubModuleReadyPercent
        {
            get
            {
                if (WhatIfSubModuleTotal <= 0)
                    return 100;

                return Math.Round(100.0 / WhatIfSubModuleTotal * WhatIfSubModuleReady, 1);
            }
        }

        public int WhatIfModuleTotal { get; set; }
        public int WhatIfModuleReady { get; set; }
        public int WhatIfModuleRemaining { get { return WhatIfModuleTotal - WhatIfModuleReady; } }

        public int WhatIfSubModuleTotal { get; set; }
        public int WhatIfSubModuleReady { get; set; }
        public int WhatIfSubModuleRemaining { get { return WhatIfSubModuleTotal - WhatIfSubModuleReady ; } }

        public string Icon
        {
            get
            {
                if (!IsBlueprint)
                    return "folder";
                return "ballot-check";
            }
        }

        /// <summary>
        /// Chosen by the same IsBlueprint test as Icon, one single-character escape per case.
        /// </summary>
        public string IconCode
        {
            get
            {
                if (!IsBlueprint)
                    return "\uF07B";
                return "\uF733";
            }
        }
    }
}
