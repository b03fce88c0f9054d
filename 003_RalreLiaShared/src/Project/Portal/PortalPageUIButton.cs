/*
 * Turns a configured portal button into an HTML snippet whose link is mostly a bracketed
 * placeholder token chosen by the button type. ToHtml first picks a centred or full-width layout
 * with a %BTN_HREF% slot. It then works out the href from ButtonType, Target/TargetName and, for
 * scripts, the three Args values, and puts it into that slot. The result goes through the base
 * class's AddBaseWrapper.
 */
using RalreLia.Shared.Extensions;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Portal
{

    /// <summary>
    /// Target is preferred over TargetName in every type except self-schedule, which uses neither.
    /// When both are blank the href stays empty.
    /// </summary>
    public class PortalPageUIButton : PortalPageUIElementBase
    {


        /// <summary>
        /// Portal Element, Form / External URL / Self Schedule 
        /// </summary>
        [Required]
        public string ButtonType { get; set; }


        [Required]
        public string Text { get; set; }
        public string Target { get; set; }
        public string TargetName { get; set; }
        public string ButtonLinkTarget { get; set; }
        public string Emphasis { get; set; }  // we give the option to make the button bolder ( btn-primary )
        public bool AsBlockButton { get; set; } = false;
        public bool ReturnToThisPage { get; set; } = false;

        //args
        public string Args1 { get; set; }
        public string Args2 { get; set; }
        public string Args3 { get; set; }


        public override string ToHtml()
        {
            // Lowercasing makes the type match case-insensitive, so "PortalForm" and "portalform"
            // both reach the same case.
            string lowerCaseButtonType = ButtonType.TrimSafe().ToLowerInvariant();

            // This writes "_self" back into the property, so after the first render the object
            // itself holds the default.
            if (string.IsNullOrWhiteSpace(ButtonLinkTarget))
            {
                ButtonLinkTarget = "_self";
            }

            string url = string.Empty;
            // Emphasis is optional: a button without one gets no emphasis class.
            string emphasis = string.IsNullOrEmpty(Emphasis) ? "" : PortalPageDesignTools.GetEmphasis(Emphasis, "btn");

            // Both layouts share the same anchor markup and the %BTN_HREF% slot. Only the outer
            // div class differs.
            var html = AsBlockButton ? "<div class=\"d-grid\"><a href=\"%BTN_HREF%\" class=\"btn " + emphasis  +" \" type=\"button\" target=\"" + ButtonLinkTarget + "\">" + Text + "</a></div>"
                : "<div class=\"d-flex justify-content-center\"><a href=\"%BTN_HREF%\" class=\"btn " + emphasis  +" \" type=\"button\" target=\"" + ButtonLinkTarget + "\">" + Text + "</a></div>";

            switch (lowerCaseButtonType)
            {
                case "portalpage":

                    if (!string.IsNullOrWhiteSpace(Target))
                    {
                        url = $"[MS-Url-Page-{Target}]";
                    }
                    else if (!string.IsNullOrWhiteSpace(TargetName))
                    {
                        url = $"[MS-Url-Page-{TargetName}]";
                    }

                    break;

                case "portalform":

                    if (!string.IsNullOrWhiteSpace(Target))
                    {
                        url = $"[MS-Url-Survey-{Target}]";
                    }
                    else if (!string.IsNullOrWhiteSpace(TargetName))
                    {
                        url = $"[MS-Url-Survey-{TargetName}]";
                    }

                    // Example: Target "42" with ReturnToThisPage gives
                    // "[MS-Url-Survey-42]&rturl=[ReturnToThisPortalPage]".
                    if (ReturnToThisPage)
                    {
                        url += "&rturl=[ReturnToThisPortalPage]";
                    }

                    break;

                case "selfschedule":

                    url = "[MS-Url-SS]";

                    if (ReturnToThisPage)
                    {
                        // Only this case joins the return parameter with "?". The form and script
                        // cases join it with "&".
                        url += "?rturl=[ReturnToThisPortalPage]";
                    }

                    break;

                case "reportpage":

                    if (!string.IsNullOrWhiteSpace(Target))
                    {
                        url = $"[MS-Url-DMR-{Target}]";
                    }
                    else if (!string.IsNullOrWhiteSpace(TargetName))
                    {
                        url = $"[MS-Url-DMR-{TargetName}]";
                    }

                    break;

                case "dashboard":

                    if (!string.IsNullOrWhiteSpace(Target))
                    {
                        url = $"[MS-Url-Dash-{Target}]";
                    }
                    else if (!string.IsNullOrWhiteSpace(TargetName))
                    {
                        url = $"[MS-Url-Dash-{TargetName}]";
                    }
                    break;

                case "execscript":

                    if (!string.IsNullOrWhiteSpace(Target))
                    {
                        // Null Args concatenate as empty text. For example, Target "run" with no
                        // args gives "[MS-Url-Script-run-NA---]", so the dash-separated positions
                        // are kept.
                        url = "[MS-Url-Script-" + Target + "-NA-" + Args1 + "-" + Args2 + "-" + Args3 + "]";

                    }
                    else if (!string.IsNullOrWhiteSpace(TargetName))
                    {
                        url = "[MS-Url-Script-" + TargetName + "-NA-" + Args1 + "-" + Args2 + "-" + Args3 + "]";
                    }

                    if (ReturnToThisPage)
                    {
                        url += "&rturl=[ReturnToThisPortalPage]";
                    }

                    break;

                case "url":

                    if (!string.IsNullOrWhiteSpace(Target))
                    {
                        // The url type uses the raw value as the href, with no placeholder token.
                        url = Target;
                    }
                    else if (!string.IsNullOrWhiteSpace(TargetName))
                    {
                        url = TargetName;
                    }

                    break;

                default:
                    // An unrecognised type yields an empty string and skips AddBaseWrapper
                    // entirely, so nothing is rendered for it.
                    return "";
            }



            // Both the block and centred templates hold %BTN_HREF% once, so one replace fills the
            // href.
            html = html.Replace("%BTN_HREF%", url);

            return AddBaseWrapper(html);
        }


    }
}
