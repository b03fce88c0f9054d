using System;
using RalreLia.Shared.Extensions;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// Sent to create or update an account; the server returns it with IsSuccess and StatusMsg
    /// filled in.
    /// </summary>
    public class NewOrEditUserAccount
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

        public bool IsSuccess { get; set; }
        public string StatusMsg { get; set; }

        public void Tidy()
        {
            UserName = UserName.TrimSafe(256);
            Domain = Domain.TrimSafe(256);
            UserAdSid = UserAdSid.TrimSafe(256);
            UserAzObjectId = UserAzObjectId.TrimSafe(256);
            FirstName = FirstName.TrimSafe(256);
            LastName = LastName.TrimSafe(256);
            Email = Email.TrimSafe(256);
            Notes = Notes.TrimSafe();
        }

        /// <summary>
        /// A user name and an email are required. On failure IsSuccess is cleared, StatusMsg says
        /// what is missing and false is returned.
        /// </summary>
        public bool RequiredFieldCheck()
        {
            if (string.IsNullOrWhiteSpace(UserName))
            {
                IsSuccess = false;
                StatusMsg = "UserName is required";
                return false;
            }

            if (string.IsNullOrWhiteSpace(Email))
            {
                IsSuccess = false;
                StatusMsg = "Email is required";
                return false;
            }

            return true;
        }
    }
}
