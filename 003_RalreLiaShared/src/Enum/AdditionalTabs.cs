/*
 * Extends the primary tab set with four extra tabs. Each property read builds a fresh
 * AdditionalTabs instance, and Tabs() lists these four tabs together with the inherited primary
 * tabs.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Enum
{
    public class AdditionalTabs : PrimaryModuleTabs
    {
        public static ModuleTab Defects { get { return new AdditionalTabs("Defects"); } }

        public static ModuleTab Connectors { get { return new AdditionalTabs("Connectors"); } }

        public static ModuleTab ServicePlans { get { return new AdditionalTabs("ServicePlans"); } }

        public static ModuleTab Surveys { get { return new AdditionalTabs("Surveys"); } }

        protected AdditionalTabs(string value) : base(value) { }
        public static List<ModuleTab> Tabs()
        {
            // The four additional tabs come first. The eight from PrimaryModuleTabs.Tabs follow,
            // giving twelve entries in all.
            var results = new List<ModuleTab>() { Defects, Connectors, ServicePlans, Surveys };
            
            results.AddRange(PrimaryModuleTabs.Tabs());

            return results;
        }
    }
}
