using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

/// <summary>
/// An interface that all portal page UI elements must implement
/// </summary>
public interface IPortalPageUIElementViewModel<out TModel> : IHasRenderIfTest where TModel : IPortalPageUIElement
{
    /// <summary>
    /// The fully qualified type name of this page ui element
    /// </summary>
    string ControlTypeName { get; }
    
    /// <summary>
    /// The label that appear on the designer control
    /// </summary>
    string ControlLabel { get; }
    
    /// <summary>
    /// Whether to surround this control with a border
    /// </summary>
    bool Border { get; set; }

    /// <summary>
    /// The id assigned to the html div containing this element
    /// </summary>
    string DivId { get; set; }

    /// <summary>
    /// The class assigned to the html div containing this element
    /// </summary>
    string DivClass { get; set; }

    /// <summary>
    /// The alignment of content on this page element, default is LEFT.
    /// </summary>
    string Align { get; set; }
    
    /// <summary>
    /// Indicates whether the element is selected in the UI.
    /// </summary>
    bool IsSelected { get; set; }

    /// <summary>
    /// Creates a new instance of the backing model
    /// </summary>
    TModel CreateModel();
    
    /// <summary>
    /// Clones this instance
    /// </summary>
    public IPortalPageUIElementViewModel<IPortalPageUIElement> Clone(); 
}
