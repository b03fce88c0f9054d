/*
 * Holds one task being created or imported, plus status fields that report how that went. It can
 * be built empty, from a subject, or from a TaskDetails item. Tidy passes the text fields through
 * TrimSafe, and RequiredFieldCheck records a failure when Subject is missing. SetId fills TaskId,
 * which Id then returns, and GetLookup yields lowercase values keyed by name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Modules.Tasks
{
    public class NewTask : INewModuleItem, IImportModuleDetails
    {
        public int TaskId { get; set; }

        public int? LegacyId { get; set; }

        [StringLength(256, ErrorMessage = "Title Max Length is 256")]
        public string Subject { get; set; }

        public string Description { get; set; }

        public string TagList { get; set; }

        public string Process { get; set; }

        public string SubProcess { get; set; }

        public dynamic Properties { get; set; }

        public int? LinkedModuleId { get; set; }

        public List<int> LinkedInstanceIds { get; set; }

        #region Interface Items

        /// <summary>
        /// Read-only mirror of TaskId, so both SetId and the TaskId setter change what Id returns.
        /// </summary>
        public int Id { get { return this.TaskId; } }

        public string StatusMsg { get; set; }
        public bool IsSuccess { get; set; }
        public bool IsNewCreated { get; set; }
        public bool IsDuplicate { get; set; }

        public string ImportReference { get; set; }

        public string GetLookup(string key)
        {
            // The key is lowered first, so matching ignores case: "LegacyID" hits the legacyid
            // case. A null key throws before the switch, and any unlisted key throws
            // ArgumentException.
            switch (key.ToLower())
            {
                case "id": return this.Id.ToString().ToLowerSafe() ?? "";
                // A null LegacyId gives an empty string from ToString, so a task with no legacy id
                // looks up as "".
                case "legacyid": return this.LegacyId.ToString().ToLowerSafe() ?? "";
                case "subject": return Subject.ToLowerSafe() ?? "";
                default: throw new System.ArgumentException("Invalid Key: " + key);
            }
        }

        public void Tidy()
        {
            // The 256 here matches the StringLength limit declared on Subject.
            this.Subject = this.Subject.TrimSafe(256);
            this.Description = this.Description.TrimSafe();
            this.Process = this.Process.TrimSafe();
            this.SubProcess = this.SubProcess.TrimSafe();
        }

        public bool RequiredFieldCheck()
        {
            // Only null and empty fail; a whitespace-only Subject passes. On failure the status
            // fields carry the reason, and on success they are left as they were.
            if (string.IsNullOrEmpty(this.Subject))
            {
                this.IsSuccess = false;
                this.IsNewCreated = false;
                this.StatusMsg = "Subject is required";
                return false;
            }

            return true;
        }

        public void SetId(int id)
        {
            this.TaskId = id;
        }

        #endregion

        #region Constructors

        public NewTask()
        {
            this.LinkedInstanceIds = new List<int>();
        }

        public NewTask(string subject)
        {
            this.LinkedInstanceIds = new List<int>();
            this.Subject = subject;
        }

        public NewTask(TaskDetails item)
        {
            // The status starts as success and newly created, and ImportReference gets a fresh
            // GUID string. TaskId stays 0 until SetId is called, and Properties and LinkedModuleId
            // are not copied.
            this.IsSuccess = true;
            this.IsNewCreated = true;
            this.LegacyId = item.LegacyId;
            this.Subject = item.Subject;
            this.Description = item.Description;
            this.TagList = item.TagList;
            this.Process = item.Process;
            this.SubProcess = item.SubProcess;
            this.ImportReference = Guid.NewGuid().ToString();
        }
        #endregion

        [JsonIgnore]
        public static readonly List<string> NewItemWindowFields = new List<string>
        {
            "Subject",
            "Description"
        };
    }
}
