using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// A user-interface button of a module. It runs one action: send an email, run a script, run
    /// an action or run a plan. Optional user input is asked for first; access is limited to up to
    /// three role groups. Items holds the buttons grouped under this one.
    /// </summary>
    public class MsButton : MsRegistryItem
    {
        public int ButtonId { get; set; }

        [Required(ErrorMessage = "Button Label is required")]
        [StringLength(256, ErrorMessage = "Button Label Max Length is 256")]
        public string ButtonLabel { get; set; }

        [StringLength(1000, ErrorMessage = "Button ToolTip Max Length is 1000")]
        public string ButtonToolTip { get; set; }
        public string FontIcon { get; set; }
        public bool IsEnabled { get; set; }

        public int? UserInputTypeId { get; set; }
        public string UserInputLabel { get; set; }
        public string UserInputControlArgs { get; set; }

        public int? SendEmailId { get; set; }
        public int? RunScriptId { get; set; }
        public int? RunActionId { get; set; }
        public int? RunEsmPlanId { get; set; }

        public int? GrantRoleGroup1Id { get; set; }
        public int? GrantRoleGroup2Id { get; set; }
        public int? GrantRoleGroup3Id { get; set; }

        /// <summary>
        /// The most items the button may be run on at once; null or 0 means no limit.
        /// </summary>
        public int? LimitNumItems { get; set; }
        public bool AreYouSure { get; set; }
        public bool WaitForComplete { get; set; }

        public List<MsButton> Items { get; set; } = new List<MsButton>();

        /// <summary>
        /// True when more than one of the email, script, action and plan targets is set.
        /// </summary>
        public bool HasMultipleActions()
        {
            var count = 0;
            if (SendEmailId != null) count++;
            if (RunScriptId != null) count++;
            if (RunActionId != null) count++;
            if (RunEsmPlanId != null) count++;
            return count > 1;
        }
    }
}
