using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// One bulk action on a set of accounts. Which of StringValue, RoleIds and BlueprintRuleIds
    /// the server reads depends on ActionType.
    /// </summary>
    public class UserAccountUpdateHelper
    {
        /// <summary>
        /// Values follow declaration order, from None as 0 to RemoveUserFromProject as 20.
        /// Inserting a member shifts the number of every member after it.
        /// </summary>
        public enum AccountActions
        {
            None,
            ResetPasswordAndEmail,
            ResendWelcomeEmail,
            EnableAccount,
            DisableAccount,
            ADGroupOn,
            ADGroupOff,
            RoleGroupAdd,
            RoleGroupRemove,
            BluePrintRuleAdd,
            BluePrintRuleRemove,
            NoteSet,
            SetDomain,
            SetEmail,
            SetGroup1,
            SetGroup2,
            SetGroup3,
            SetUserAccountName,
            SendUserMessage,
            SendUserMessageAndEmail,
            RemoveUserFromProject
        }

        public List<Guid> UserIds { get; set; }
        /// <summary>
        /// Defaults to None, the zero value, when no action is set.
        /// </summary>
        public AccountActions ActionType { get; set; }
        public string StringValue { get; set; }
        public List<int> RoleIds { get; set; }
        public List<int> BlueprintRuleIds { get; set; }

        public UserAccountUpdateHelper()
        {
            UserIds = new List<Guid>();
            RoleIds = new List<int>();
            BlueprintRuleIds = new List<int>();
        }

        public UserAccountUpdateHelper(List<Guid> userIds) : this()
        {
            // Replaces the empty list from this() with the caller's list itself, not a copy.
            // Passing null leaves UserIds null.
            UserIds = userIds;
        }
    }
}
