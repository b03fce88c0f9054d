using System;
using System.Collections.Generic;
using System.Linq;
using RalreLia.Shared.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// The signed-in user as returned by the login calls: identity, token, project memberships and
    /// the role names held in the current project. The role checks only read Roles, so they work
    /// offline once the account is loaded.
    /// </summary>
    public class UserAccount
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public int ProjectId { get; set; }

        [JsonConverter(typeof(VersionConverter))]
        public Version ServerVersion { get; set; }

        public LoginToken Token { get; set; }

        /// <summary>
        /// Role names held in the current project, for example "Application-Edit".
        /// </summary>
        public List<string> Roles { get; set; } = new List<string>();
        public List<int> RoleGroupIds { get; set; } = new List<int>();
        public List<ProjectMembership> ProjectMembership { get; set; } = new List<ProjectMembership>();

        /// <summary>
        /// First and last name, or the user name when neither is set.
        /// </summary>
        public string DisplayName()
        {
            var name = $"{FirstName} {LastName}".Trim();
            return string.IsNullOrWhiteSpace(name) ? UserName : name;
        }

        /// <summary>
        /// Role names are compared without regard to case.
        /// </summary>
        public bool IsInRole(string role)
        {
            if (string.IsNullOrWhiteSpace(role) || Roles == null) return false;
            return Roles.Any(x => string.Equals(x, role, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsInAnyRole(IEnumerable<string> roles)
        {
            return roles != null && roles.Any(IsInRole);
        }

        /// <summary>
        /// Full read (Edit or ReadOnly) or the module's MyOnly role.
        /// </summary>
        public bool CanRead(ModuleType module)
        {
            return IsInAnyRole(SecurityRoles.GetReadRoles(module)) || IsInMyItemsOnly(module);
        }

        /// <summary>
        /// True when the user sees only their own items: MyOnly is held without a full read role.
        /// </summary>
        public bool IsInMyItemsOnly(ModuleType module)
        {
            return !IsInAnyRole(SecurityRoles.GetReadRoles(module)) && IsInRole(SecurityRoles.GetMyOnlyRole(module));
        }

        public bool CanWrite(ModuleType module)
        {
            return IsInAnyRole(SecurityRoles.GetWriteRoles(module));
        }

        /// <summary>
        /// Write access to the module and the named role as well, e.g. "Link-Create".
        /// </summary>
        public bool CanWriteAnd(ModuleType module, string role)
        {
            return CanWrite(module) && IsInRole(role);
        }

        public bool CanCreate(ModuleType module)
        {
            return IsInRole(SecurityRoles.GetCreateRole(module));
        }

        public bool CanImport(ModuleType module)
        {
            return IsInRole(SecurityRoles.GetImporterRole(module));
        }

        public bool CanEmail(ModuleType module)
        {
            return IsInRole(SecurityRoles.GetSendEmailRole(module));
        }
    }
}
