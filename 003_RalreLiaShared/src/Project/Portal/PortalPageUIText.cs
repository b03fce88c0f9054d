/*
 * Renders text as a paragraph whose Bootstrap typography classes come from DisplayAs, TextSize,
 * Emphasis and Align. When DisplayAs is RawHtml, the Text itself is used with no paragraph. Either
 * way the result goes through AddBaseWrapper.
 */
using RalreLia.Shared.Extensions;
using System;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalPageUIText : PortalPageUIElementBase
    {        
        //------ Text Properties ---------
        public string Text { get; set; }
        public int TextSize { get; set; }
        public string DisplayAs { get; set; }
        public string Emphasis { get; set; }

        public override string ToHtml()
        {
            string textClasses = "";

            //Force default of 1 if value not set yet or is actually 0 or negative
            if (TextSize <= 0)
            {
                // This writes back to the property, so the element keeps 1 after rendering.
                TextSize = 1;
            }

            if (!string.IsNullOrEmpty(DisplayAs))
            {
                if (DisplayAs.Equals("RawHtml", StringComparison.OrdinalIgnoreCase))
                {
                    // Returns before any class is built, so TextSize, Emphasis and the text-
                    // alignment class have no effect on raw HTML.
                    return AddBaseWrapper(Text);
                }

                // An unrecognised DisplayAs adds no size class. Example: Heading with TextSize 2
                // gives "h2 ", and Lead with 3 gives "lead fs-3 ".
                if (DisplayAs.Equals("Heading", StringComparison.OrdinalIgnoreCase))
                {
                    textClasses += string.Format("h{0} ", TextSize);
                }
                if (DisplayAs.Equals("Display", StringComparison.OrdinalIgnoreCase))
                {
                    textClasses += string.Format("display-{0} ", TextSize);
                }
                if (DisplayAs.Equals("Lead", StringComparison.OrdinalIgnoreCase))
                {
                    textClasses += "lead ";
                    textClasses += string.Format("fs-{0} ", TextSize);
                }
                if (DisplayAs.Equals("Text", StringComparison.OrdinalIgnoreCase))
                {
                    textClasses += string.Format("fs-{0} ", TextSize);
                }
            }

            //Emphasis "None" means no emphasis class
            if (!string.IsNullOrEmpty(Emphasis) && !Emphasis.Equals("None", StringComparison.OrdinalIgnoreCase))
            {
                string tc = PortalPageDesignTools.GetEmphasis(Emphasis, "text");
                
                textClasses += tc;
            }


            //Var just allocated to null/emptystring do safer equals empty string method
            if (!string.IsNullOrEmpty(Align))
            {
                // Example: Align "Center" gives "text-center ". AddBaseWrapper also reads Align
                // and adds its own float or mx-auto classes to the outer div.
                string tc = "text-" + Align.ToLowerInvariant().Trim() + " ";                
                textClasses += tc;                
            }


            // Removes the trailing space each piece added. With nothing set, this leaves an empty
            // class attribute.
            textClasses = textClasses.Trim();

            var html = "<p class=\"" + textClasses + "\">\r\n";

            if (Text != null)
            {
                html += Text;
            }
                

            html += "\r\n</p>";

            return AddBaseWrapper(html);
        }
    }
}
