/*
 * Builds a card from a header, an optional image, a body paragraph and a footer. ImageCap and
 * Action render through their own ToHtml, so their wrappers nest inside this card, and the whole
 * card is then wrapped by the base.
 */
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Portal
{

    public class PortalPageUICard : PortalPageUIElementBase
    {

        public string Title { get; set; }

        public string Text { get; set; }

        public int? MinHeight { get; set; }

        public PortalPageUIImage ImageCap { get; set; } = null;

        public PortalPageUIButton Action { get; set; } = null;

        public override string ToHtml()
        {
            string html = "<div class=\"card\">";

            //heading

            string headingHtml = "<h5 class=\"card-header\">%Card_Title%</h5>";
            // The header is always emitted; a null Title gives an empty h5.
            headingHtml = headingHtml.Replace("%Card_Title%", Title ?? "");

            html += headingHtml + "\r\n";

            var imageHtml = ImageCap?.ToHtml() ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(imageHtml))
            {
                html += imageHtml + "\r\n";
            }

            string cardBodyHtml = $@"
                  <div class=""card-body"">
                    <p %INS_ARG% class=""card-text"">%Card_Text%</p>
                  </div> ";

            string insArgs = "";
            // Only a positive value adds a style; for example, 150 gives
            // style="min-height:150px;", and 0 or null leaves the placeholder empty.
            if (MinHeight != null && MinHeight > 0)
            {
                insArgs = $@"style=""min-height:{ MinHeight }px;""";
            }

            cardBodyHtml = cardBodyHtml.Replace("%INS_ARG%", insArgs);
            cardBodyHtml = cardBodyHtml.Replace("%Card_Text%", Text ?? "");

            html += cardBodyHtml + "\r\n";

            // The footer is always emitted. It is empty when Action is null or when the button's
            // type is unrecognised.
            var buttonHtml = Action?.ToHtml() ?? string.Empty;
            string footerHtml = "<div class=\"card-footer\"><small class=\"text-body-secondary\">%Card_Action%</small></div>";
            footerHtml = footerHtml.Replace("%Card_Action%", buttonHtml ?? "");
            html += footerHtml + "\r\n";
            html += "</div>\r\n";


            return AddBaseWrapper(html);
        }


    }
}
