/*
 * Renders a portal page element with two optional child elements, turning each into HTML and
 * passing both strings, along with the inherited RenderIfTest value, to a shared wrapping helper.
 */
namespace RalreLia.Shared.Project.Portal
{

    public class PortalPageUIIfElse : PortalPageUIElementBase
    {

        /// <summary>
        /// True branch
        /// </summary>
        public IPortalPageUIElement TrueUIElement { get; set; } = null;

        /// <summary>
        /// False branch
        /// </summary>
        public IPortalPageUIElement FalseUIElement { get; set; } = null;

        public override string ToHtml()
        {
            // An unset branch stays an empty string, so WrapIfTest always receives non-null HTML
            // for both sides.
            string trueUIHtml = "";
            string falseUIHtml = "";

            if (TrueUIElement != null)
            {
                trueUIHtml = TrueUIElement.ToHtml();
            }

            if (FalseUIElement != null)
            {
                falseUIHtml = FalseUIElement.ToHtml();
            }

            return PortalPageDesignTools.WrapIfTest(trueUIHtml, falseUIHtml, RenderIfTest);
        }


    }
}
