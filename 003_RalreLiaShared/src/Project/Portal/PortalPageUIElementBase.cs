using RalreLia.Shared.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RalreLia.Shared.Project.Portal
{
    public abstract class PortalPageUIElementBase : IPortalPageUIElement, IPortalPageDesignToHtml, IHasRenderIfTest
    {
        /// <summary>
        /// Would be unusual for any class to inherit from here unless it needs either nothing or
        ///     align, border, roundedborder, divpadding, divmargin attributes
        /// If that is the case, inhrit from this and override the tohtml method
        /// </summary>
        public abstract string ToHtml();

        //These are properties used by the Razor .cshtml files for serialisation / deserialisation and user display        
        public string ControlTypeName
        {
            get; set;
        }

        public string ControlLabel
        {
            get; set;
        }

        public bool Border { get;  set; }
        public bool RoundedBorder { get; set; }
        public int DivPadding { set; get; }
        public int DivMargin { set; get; }
        public string DivId { get; set; }
        public string DivClass { get; set; }
        public string Align { get;  set;}

        public string RenderIfTest { get; set; }


        /// <summary>
        /// Call at the end of anything that inherits from PortalPageUIElementBase from its ToHtml method as this will add the 
        /// containing div that will handle things like alignment, border, padding, margin and element id or class
        /// </summary>
        /// <param name="html">The html so far</param>
        /// <returns>THe html passed in, now with wrapping div</returns>
        public string AddBaseWrapper(string html)
        {
            // The id attribute comes first, and the class attribute is added only if some class
            // results.
            string stubDiv = "";
            
            if (!string.IsNullOrWhiteSpace(DivId))
            {
                // Trimming, the align classes and the border and spacing classes are written back
                // into DivClass. The class list therefore grows each time ToHtml runs on the same
                // instance.
                DivId = DivId.Trim();
                stubDiv = stubDiv + "id=\"" + DivId + "\"";
            }


            if (string.IsNullOrWhiteSpace(DivClass))
            {
                DivClass = "";
            }

            if (!string.IsNullOrEmpty(Align))
            {
                //Only need aligns for these
                if (Align.Equals("Left",StringComparison.OrdinalIgnoreCase))
                {
                    DivClass += " float-start";
                }
                if (Align.Equals("Right", StringComparison.OrdinalIgnoreCase))
                {
                    DivClass += " float-end";
                }
                if (Align.Equals("Center", StringComparison.OrdinalIgnoreCase))
                {
                    DivClass += " mx-auto d-block";
                }                
            }

            if (Border)
            {
                DivClass += " border";
                if (RoundedBorder)
                {
                    DivClass += " rounded";
                }
            }

            // Only 1 to 5 are emitted, the Bootstrap spacing scale. Zero, negative values and 6 or
            // more add no class.
            if (DivPadding > 0 && DivPadding < 6)
            {                
                DivClass += string.Format(" p-{0}", DivPadding);
            }

            if (DivMargin > 0 && DivMargin < 6)
            {
                DivClass += string.Format(" m-{0}", DivMargin);
            }

       

           

            if (!string.IsNullOrWhiteSpace( DivClass))
            {
                DivClass = DivClass.Trim();
                stubDiv = stubDiv + " class=\"" + DivClass + "\""; 
            }

            html = "<div " + stubDiv + ">" + html + "</div>";

            
            // The show-if test wraps outside the div, so when the test is false the whole element,
            // wrapper included, is left out.
            return PortalPageDesignTools.WrapIfTest(html, RenderIfTest);
        }
    }
}
