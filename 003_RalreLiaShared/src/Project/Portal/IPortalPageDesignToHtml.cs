/*
 * Defines a portal page design that can produce its own HTML string.
 */
namespace RalreLia.Shared.Project.Portal
{
    public interface IPortalPageDesignToHtml
    {
        public string ToHtml();
    }
}
