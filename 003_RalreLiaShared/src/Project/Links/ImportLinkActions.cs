/*
 * Lists the actions for imported links, numbered from 1. Each Description gives the action's
 * display text.
 */
using System.ComponentModel;

namespace RalreLia.Shared.Project.Links
{
    public enum ImportLinkActions
    {
        [Description("Create Links")]
        Create = 1,
        [Description("Reject Links")]
        Reject = 2,
        [Description("Delete Whole Links")]
        DeleteWhole = 3,
        [Description("Delete Partial Links")]
        DeletePartial = 4,

    }
}
