/*
 * Renders an img tag whose class list, optional size style and src are built from the properties.
 * The src is taken from a positive resource id, then a resource name, then a direct URL, in that
 * order. When none is set, an empty string still goes through the base wrapper. Align, read from
 * the base, adds float or centering classes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Portal
{

    public class PortalPageUIImage : PortalPageUIElementBase
    {


        public int? ImgSrcResourceId { get; set; }
        public string ImgSrcResourceName { get; set; }
        public string ImgSrcUrl { get; set; }
        public string ImgAltText { get; set; }
        public string BaseClass { get; set; }
        public int? MaxHeight { get; set; }
        public int? MaxWidth { get; set; }
        public bool ImgBorder { get; set; } = false;
        public bool Rounded { get; set; } = false;

        public override string ToHtml()
        {
            string htmlClass = "";

            if (!string.IsNullOrWhiteSpace(BaseClass))
            {
                htmlClass += $"{BaseClass} ";
            }

            // img-thumbnail is always added; without ImgBorder its border is cancelled with
            // "border border-0".
            if (ImgBorder)
            {
                htmlClass += "img-thumbnail ";
            }
            else
            {
                htmlClass += "img-thumbnail border border-0 ";
            }

            if (Rounded)
            {
                htmlClass += "rounded ";
            }

            // Align is compared case-insensitively, and a value other than Left, Right or Center
            // adds no class.
            if (!string.IsNullOrEmpty(Align))
            {
                if (Align.Equals("Left", StringComparison.OrdinalIgnoreCase))
                {
                    htmlClass += "float-start ";
                }

                if (Align.Equals("Right", StringComparison.OrdinalIgnoreCase))
                {
                    htmlClass += "float-end ";
                }

                if (Align.Equals("Center", StringComparison.OrdinalIgnoreCase))
                {
                    htmlClass += "mx-auto d-block ";
                }
            }


            // Each class was appended with a trailing space, and Trim removes the last one.
            htmlClass = htmlClass.Trim();

            string extraStyle = "";
            // The style attribute is built only when at least one bound is positive; for example,
            // MaxHeight 200 with MaxWidth null gives style="max-height:200px;".
            if ((MaxHeight != null && MaxHeight > 0) || (MaxWidth != null && MaxWidth > 0))
            {
                extraStyle = "style=\"";

                if (MaxHeight != null && MaxHeight > 0)
                {
                    extraStyle += $"max-height:{MaxHeight}px;";
                }

                if (MaxWidth != null && MaxWidth > 0)
                {
                    extraStyle += $"max-width:{MaxWidth}px;";
                }

                extraStyle += "\"";


            }

            string html;

            // A positive id wins even when a name or URL is also set, and it becomes the token
            // [Project-Url-Resource-id].
            if (ImgSrcResourceId != null && ImgSrcResourceId > 0)
            {
                html = $"<img alt=\"{ImgAltText}\" {extraStyle} class=\"{htmlClass}\" src=\"[Project-Url-Resource-{ImgSrcResourceId}]\" />";
            }
            else if (!string.IsNullOrWhiteSpace(ImgSrcResourceName))
            {

                html = "<img alt=\"" + ImgAltText + "\" " + extraStyle + " class=\"" + htmlClass + "\" src=\"[Project-Url-Resource-" + ImgSrcResourceName + "]\" />";


            }
            else if (!string.IsNullOrWhiteSpace(ImgSrcUrl))
            {

                html = "<img alt=\"" + ImgAltText + "\" " + extraStyle + " class=\"" + htmlClass + "\" src=\"" + ImgSrcUrl + "\"  />";

            }
            else
            {
                // With no source set, the empty string is still passed to AddBaseWrapper below.
                html = "";
            }


            return AddBaseWrapper(html);
        }


    }
}
