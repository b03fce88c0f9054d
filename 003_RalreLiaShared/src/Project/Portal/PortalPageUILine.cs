/*
 * Renders a horizontal rule, passed through the base wrapper like every other portal element.
 */
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Portal
{

    public class PortalPageUILine : PortalPageUIElementBase
    {

        public override string ToHtml()
        {

            string html = "<hr>";
            return AddBaseWrapper(html);
        }


    }
}
