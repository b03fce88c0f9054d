using System;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// A PowerShell script of a module, run as the RunAsUserId account. PermitGetUrlExec lets it
    /// be started from a web address.
    /// </summary>
    public class MsScript : MsRegistryItem
    {
        public int ScriptId { get; set; }

        [Required(ErrorMessage = "Script Name is required")]
        [StringLength(256, ErrorMessage = "Script Name Max Length is 256")]
        public string Name { get; set; }
        public string ScriptText { get; set; }
        public Guid? RunAsUserId { get; set; }
        public bool PermitGetUrlExec { get; set; }
        public int? GrantRoleGroup1Id { get; set; }
        public int? GrantRoleGroup2Id { get; set; }
        public int? GrantRoleGroup3Id { get; set; }
    }
}
