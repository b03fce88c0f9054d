using System.Windows.Automation;

namespace RalreLia.Wpf.ViewModel.Reporting.Support;

/// <summary>A collection of properties used in the treeview selectors, mainly for the custom fields</summary>
public interface ICustomFieldsSelectors
{
    /// <summary>
    /// Indicates whether the node is checkable or not.
    /// </summary>
    bool IsCheckable { get; set; }

    /// <summary>
    /// The node check state.
    /// </summary>
    ToggleState CheckState { get; set; }
    
    /// <summary>
    /// The node expand state.
    /// </summary>
    bool IsExpanded { get; set; }
}
