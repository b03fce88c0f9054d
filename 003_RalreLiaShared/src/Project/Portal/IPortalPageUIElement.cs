/*
 * Combines HTML output with a render condition and adds layout settings for a portal element.
 * ControlTypeName and ControlLabel are read-only, while the other settings can be set.
 */
namespace RalreLia.Shared.Project.Portal
{
    public interface IPortalPageUIElement: IPortalPageDesignToHtml, IHasRenderIfTest
    {
        string Align { get; set; }
        bool Border { get; set; }
        bool RoundedBorder { get; set; }
        int DivPadding { get; set; }
        int DivMargin { get; set; }
        string ControlTypeName { get; }
        string ControlLabel { get; }
        string DivId { get; set; }
        string DivClass { get; set; }
    }
}
