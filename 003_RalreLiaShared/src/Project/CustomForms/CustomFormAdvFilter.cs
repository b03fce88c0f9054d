/*
 * Holds the criteria of one advanced filter on a custom field: nullable lower and upper bounds for
 * dates, ints and doubles, a list of items, and a filter string with its mode. The constructor
 * makes FilterItems an empty list, so items can be added without a null check.
 */
using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomFormAdvFilter
    {
        public CustomFormAdvFilter()
        {
            FilterItems = new List<string>();
        }

        public int FieldId { get; set; }
        public string ControlType { get; set; }

        public DateTime? UpperDateLimit { get; set; }
        public DateTime? LowerDateLimit { get; set; }

        public int? UpperIntLimit { get; set; }
        public int? LowerIntLimit { get; set; }

        public double? UpperDoubleLimit { get; set; }
        public double? LowerDoubleLimit { get; set; }

        public List<string> FilterItems { get; set; }

        public string FilterString { get; set; }
        public string FilterStringMode { get; set; }
    }
}
