/*
 * Renders a Bootstrap alert or a callout box from Title, Text and Emphasis, chosen by DisplayAs.
 * The markup then goes through AddBaseWrapper for layout classes and the RenderIfTest condition.
 */
using RalreLia.Shared.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalPageUIAlertOrCallOut : PortalPageUIElementBase
    {
        //------ Text Properties ---------
        public string Title { get; set; }
        public string Text { get; set; }
        public string DisplayAs { get; set; }
        public string Emphasis { get; set; }

      

        

        public override string ToHtml()
        {
            ////https://getbootstrap.com/docs/5.1/components/alerts/
            //-- At getbootstrap in the docs, in the codetab, select a darkmode and then view source to get the dom element



            string dtype = (DisplayAs ?? "").ToLowerInvariant().Trim();
            // Example: Emphasis "Warning" gives "warning ", so the class reads "alert
            // alert-warning ". A null Emphasis leaves "alert-" with no suffix.
            string ustyle = (Emphasis ?? "").ToLowerInvariant().Trim() + " ";

            var html = "";

            // DisplayAs is matched after lowercasing and trimming. Any value other than alert or
            // callout leaves html empty, which AddBaseWrapper still wraps in a div.
            if (dtype == "alert")
            {
                if (!string.IsNullOrWhiteSpace(Title))
                {
                    html = "<div class=\"alert alert-"+ustyle+"\" role=\"alert\">\r\n" +
                        "<h5>"+Title+"</h5>"+Text+"\r\n" +
                        "</div>";
                }
                else
                {
                    html = "<div class=\"alert alert-" + ustyle + "\" role=\"alert\">\r\n" + Text + "\r\n</div>";
                }

                
            }


            // Unlike the alert branch, the callout always writes the h5 heading, which is empty
            // when Title is blank.
            if (dtype == "callout")
            {
                //https://getbootstrap.com/docs/5.1/examples/callouts/ - callout class taken from the bootstrap docs demo
                html = "<div class=\"ms-callout ms-callout-" + ustyle + "\">\r\n"+
                    "<h5>"+Title+"</h5>\r\n"+
                    "<p>"+Text+"</p>\r\n"+
                    "</div>";
            }




            return AddBaseWrapper(html);
        }
    }
}
