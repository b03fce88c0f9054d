using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// An account as listed on the administration page, with the role groups and blueprint rules
    /// it holds in this project.
    /// </summary>
    public class AdmUserAccount
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
        public string UserAdSid { get; set; }
        public string UserAzObjectId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public bool UseAdGroupsForRoles { get; set; }
        public bool IsEnabled { get; set; }
        public List<AdmRoleGroup> RoleGroups { get; set; } = new List<AdmRoleGroup>();
        public List<AdmBlueprintRule> BlueprintRules { get; set; } = new List<AdmBlueprintRule>();

        /// <summary>
        /// First and last name, or the user name when neither is set.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var name = $"{FirstName} {LastName}".Trim();
                return string.IsNullOrWhiteSpace(name) ? UserName : name;
            }
        }
    }
}
