using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Modules.Contacts
{
    /// <summary>
    /// Create a new Contact for incoming data to save
    /// </summary>
    public class NewContact: INewModuleItem, IImportModuleDetails
    {
        /// <summary>
        /// Instance Id
        /// </summary>
        public int InstanceId { get; set; }

        /// <summary>
        /// Contact Id
        /// </summary>
        public int ContactId { get; set; }

        /// <summary>
        /// LegacyId
        /// </summary>
        public int? LegacyId { get; set; }

        /// <summary>
        /// First Name of the Contact
        /// </summary>
        [StringLength(256, ErrorMessage = "FirstName Max Length is 256")]
        public string? FirstName { get; set; }

        /// <summary>
        /// Last Name of the Contact
        /// </summary>
        [StringLength(256, ErrorMessage = "LastName Max Length is 256")]
        public string? LastName { get; set; }

        /// <summary>
        /// Contact Email
        /// </summary>
        [StringLength(256, ErrorMessage = "Email Max Length is 256")]
        public string? Email { get; set; }

        /// <summary>
        /// Main Work Phone Number
        /// </summary>
        [StringLength(256, ErrorMessage = "PhoneWork Max Length is 256")]
        public string? PhoneWork { get; set; }

        /// <summary>
        /// Process
        /// </summary>
        public string? Process { get; set; }

        /// <summary>
        /// Sub Process
        /// </summary>
        public string? SubProcess { get; set; }

        /// <summary>
        /// Allow additional Web service properties to be set
        /// </summary>
        public object? Properties { get; set; }

        /// <summary>
        /// For importing to achieve a uniq reference
        /// </summary>
        public string? ImportReference { get; set; }

        /// <summary>
        /// Outputs Included a Allow Updates list of fields
        /// </summary>
        [JsonIgnore]
        public static readonly List<string> NewItemWindowFields = new List<string> {"FirstName", "LastName", "Email", "PhoneWork"};

        /// <summary>
        /// Id
        /// </summary>
        public int Id => ContactId;

        /// <inheritdoc />
        public string GetLookup(string key)
        {
            // Matching is case-insensitive on the key name. Only "id" and "legacyid" are accepted,
            // and any other key throws.
            switch (key.ToLower())
            {
                case "id":
                    return Id.ToString().ToLowerSafe()??"";
                case "legacyid":
                    // A null LegacyId gives an empty string from ToString(), so contacts without a
                    // legacy id all share the lookup value "".
                    return LegacyId.ToString().ToLowerSafe()??"";
               
                default:
                    throw new ArgumentException($"Invalid Key: {key}. #2480d");
            }
        }

       
        /// <summary>
        /// Override ContactId
        /// </summary>
        /// <param name="id"></param>
        public void SetId(int id)
        {
            // This is the only place ContactId changes after construction, and Id reads from it.
            // Call it once the saved row's id is known.
            ContactId = id;
        }

        /// <inheritdoc />
        public string? StatusMsg { get; set; }

        /// <inheritdoc />
        public bool IsSuccess { get; set; }

        /// <inheritdoc />
        public bool IsNewCreated { get; set; }

        /// <inheritdoc />
        public bool IsDuplicate { get; set; }

        /// <inheritdoc />
        public void Tidy()
        {
            // Each field is trimmed to the 256 limit declared in its StringLength attribute.
            // Process and SubProcess have no declared limit and are left unchanged.
            FirstName = FirstName.TrimSafe(256);
            LastName = LastName.TrimSafe(256);
            Email = Email.TrimSafe(256);
            PhoneWork = PhoneWork.TrimSafe(256);
        }

        /// <inheritdoc />
        public bool RequiredFieldCheck()
        {
            // Both names are required, and Email and PhoneWork may be empty. Run Tidy first so
            // that whitespace-only names are trimmed before this check. On failure only StatusMsg
            // is set, and IsSuccess is not changed.
            if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
            {
                StatusMsg = "First Name and Last Name are required";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Values are trimmed here in the same way as in Tidy, so a contact built this way is
        /// already within the field limits.
        /// </summary>
        public NewContact(string firstName, string lastName, string email, string phoneWork)
        {
            FirstName = firstName.TrimSafe(256);
            LastName = lastName.TrimSafe(256);
            Email = email.TrimSafe(256);
            PhoneWork = phoneWork.TrimSafe(256);
        }

        /// <summary>
        /// Parameterless constructor for deserialization. Nothing is trimmed until Tidy is called.
        /// </summary>
        public NewContact() { }

        /// <summary>
        /// From a Contact Details
        /// </summary>
        /// <param name="item"></param>
        public NewContact(ContactDetails item)
        {
            // ContactId is not copied and stays 0 until SetId is called. Copied values are not
            // trimmed, so call Tidy before saving.
            LegacyId = item.LegacyId;
            FirstName = item.FirstName;
            LastName = item.LastName;
            Email = item.Email;
            PhoneWork = item.PhoneWork;

            Process = item.Process;
            SubProcess = item.SubProcess;
            // A new Guid is created on every conversion. This gives each pending import row a
            // reference that no other row shares.
            ImportReference = Guid.NewGuid().ToString();
        }
    }
}
