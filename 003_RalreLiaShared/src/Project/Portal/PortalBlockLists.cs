/*
 * Groups a project's portal blocks by type into six lists, plus the list of auth rules; every list
 * starts empty, so a fresh instance never returns null from them.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalBlockLists
    {
        public List<PortalBlock> BannerBlocks { get; set; } = new List<PortalBlock>();
        public List<PortalBlock> NavBarBlocks { get; set; } = new List<PortalBlock>();
        public List<PortalBlock> CssBlocks { get; set; } = new List<PortalBlock>();
        public List<PortalBlock> JsBlocks { get; set; } = new List<PortalBlock>();
        public List<PortalBlock> HtmlHeadBlocks { get; set; } = new List<PortalBlock>();
        public List<PortalBlock> FooterBlocks { get; set; } = new List<PortalBlock>();
        public List<PortalAuthRule> AuthRules { get; set; } = new List<PortalAuthRule>();
    }
}
