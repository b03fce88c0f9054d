using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// A named group of roles, as edited on the account administration page.
    /// </summary>
    public class AdmRoleGroup
    {
        public int RoleGroupId { get; set; }

        /// <summary>
        /// Alias for RoleGroupId; reads and writes go to the same value.
        /// </summary>
        [JsonIgnore]
        public int Id
        {
            get => RoleGroupId;
            set => RoleGroupId = value;
        }

        public string RoleGroupName { get; set; }
        public List<string> Roles { get; set; } = new List<string>();
        public bool HasUpdates { get; set; }
        public bool DeleteThis { get; set; }
    }
}
