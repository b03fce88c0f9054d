using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Colour rules for a set of report columns. The rules are tried in order and the first whose
    /// expression holds for a row gives the cell its colour.
    /// </summary>
    public class ColorStyleRuleColumn
    {
        public class ColorStyleRule
        {
            public string RuleExpression { get; set; }
            public string ColorHexName { get; set; }
        }

        public ObservableCollection<string> TargetColumns { get; set; } = new ObservableCollection<string>();
        public List<ColorStyleRule> ColorStyleRules { get; set; } = new List<ColorStyleRule>();
    }
}
