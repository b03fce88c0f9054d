using RalreLia.Shared.Extensions;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Portal
{
    /// <summary>
    /// For a special "control" that sits on the PortalPage design surface and will control the 
    /// redirect when user is not authenticated.
    /// </summary>
    public class PortalPageAuthRedirect : PortalPageUIElementBase
    {
        public int? WrapperId { get; set; }
        public string WrapperName { get; set; }
        public int? PortalPageId { get; set; }
        public string PortalPageName { get; set; }




        public override string ToHtml()
        {
            // Gives no markup and no base wrapper; this element only holds redirect settings for
            // the page.
            return "";

            
            
        }
    }
}
