using System.Collections.ObjectModel;

namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Display state saved with a report, such as its colour rules.
    /// </summary>
    public class DataminingUIState
    {
        public ObservableCollection<ColorStyleRuleColumn> ColorStyleRuleColumns { get; set; } = new ObservableCollection<ColorStyleRuleColumn>();
    }
}
