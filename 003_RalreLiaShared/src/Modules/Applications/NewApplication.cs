using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Applications
{
    /// <summary>
    /// Incoming application row used by import and create flows; the status fields record the
    /// outcome for this one row.
    /// </summary>
    public class NewApplication : INewModuleItem, IImportModuleDetails {
        /// <summary>
        /// Id of the Application
        /// </summary>
        public int AppId { get; set; }

        /// <summary>
        /// Legacy Id of the Application in LivePro
        /// </summary>
        public int? LegacyId { get; set; }

        /// <summary>
        /// A CustomerID for the Application (Defined By Client) Always start with Sys_ the reset is defined by the client admin and has no restrictions on operating characters to allow you to "brand" the CustomerId to the customer so that Level 1 helpdesk operator recognise what organisation it's associated with
        /// </summary>
        [StringLength(256, ErrorMessage = "CustomerId Max Length is 256")]
        public string CustomerId { get; set; }

        /// <summary>
        /// The name of the application
        /// </summary>
        [StringLength(256, ErrorMessage = "AppName Max Length is 256")]
        public string AppName { get; set; }

        /// <summary>
        /// The application vendor
        /// </summary>
        [StringLength(256, ErrorMessage = "AppVendor Max Length is 256")]
        public string AppVendor { get; set; }

        /// <summary>
        /// The application version
        /// </summary>
        [StringLength(256, ErrorMessage = "AppVersion Max Length is 256")]
        public string AppVersion { get; set; }

        /// <summary>
        /// The application Intune id from Intune / Microsoft Store
        /// </summary>
        [StringLength(256, ErrorMessage = "InTuneId Max Length is 256")]
        public string InTuneId { get; set; }

        /// <summary>
        /// The application status Id
        /// </summary>
        public int? AppStatus { get; set; }

        /// <summary>
        /// The Process the app is attached to
        /// </summary>
        public string Process { get; set; }

        /// <summary>
        /// The SubProcess the app is attached to
        /// </summary>
        public string SubProcess { get; set; }

        /// <summary>
        /// Additional properties for app
        /// </summary>
        public object Properties { get; set; }

        /// <summary>
        /// Property names shown when a new item is created from a window.
        /// </summary>
        [JsonIgnore] public static readonly List<string> NewItemWindowFields = new List<string> { "AppVendor", "AppName", "AppVersion" };

        public int Id => AppId;
        public string StatusMsg { get; set; }
        public bool IsSuccess { get; set; }
        public bool IsNewCreated { get; set; }
        public bool IsDuplicate { get; set; }
        public string ImportReference { get; set; }

        /// <summary>
        /// Builds the lower-cased, trimmed value used to match this row against existing records by
        /// the chosen key; an unknown key throws ArgumentException.
        /// </summary>
        public string GetLookup(string key)
        {
            switch (key.ToLower())
            {
                case "id":
                    return Id.ToString().ToLowerSafe() ?? "";
                case "legacyid":
                    // A null LegacyId gives an empty string, so rows without one all share the
                    // same lookup value.
                    return LegacyId.ToString().ToLowerSafe() ?? "";
                case "intuneid":
                    return InTuneId.ToLowerSafe() ?? "";
                case "customerid":
                    return CustomerId.ToLowerSafe() ?? "";
                case "appname":
                    // Matches on vendor, name and version together, for example "acme-editor-2.0";
                    // with all three empty this is "--".
                    var appname = (AppVendor.ToLowerSafe() + "-" + AppName.ToLowerSafe() + "-" + AppVersion.ToLowerSafe());
                    // When all three parts are empty the row has no name key at all, so it returns
                    // empty rather than "--".
                    if (appname == "--")
                        return "";
                    else
                        return appname;
                default:
                    throw new ArgumentException("Invalid Key: " + key);
            };
        }

        /// <summary>
        /// Turns nulls into empty strings and trims; the length-capped fields fit their
        /// 256-character StringLength limits.
        /// </summary>
        public void Tidy()
        {
            AppName = AppName.TrimSafe(256);
            AppVendor = AppVendor.TrimSafe(256);
            AppVersion = AppVersion.TrimSafe(256);
            CustomerId = CustomerId.TrimSafe(256);
            InTuneId = InTuneId.TrimSafe(256);
            Process = Process.TrimSafe();
            SubProcess = SubProcess.TrimSafe();
        }

        /// <summary>
        /// Only AppName is required; on failure the row is marked as neither successful nor
        /// created, with a message for the caller.
        /// </summary>
        public bool RequiredFieldCheck()
        {
            if (!string.IsNullOrEmpty(AppName))
                return true;

            IsSuccess = false;
            IsNewCreated = false;
            StatusMsg = "AppName is required";
            return false;
        }

        public void SetId(int id)
        {
            AppId = id;
        }

        public NewApplication()
        {
        }

        public NewApplication(string appName)
        {
            AppName = appName;
        }

        /// <summary>
        /// Rebuilds an import row from a stored application, marked as created successfully and
        /// given a fresh ImportReference.
        /// </summary>
        public NewApplication(ApplicationDetails app)
        {
            IsSuccess = true;
            IsNewCreated = true;
            AppId = app.AppId;
            LegacyId = app.LegacyId;
            CustomerId = app.CustomerId;
            InTuneId = app.InTuneId;
            AppName = app.AppName;
            AppVendor = app.AppVendor;
            AppVersion = app.AppVersion;
            AppStatus = app.AppStatusId;
            Process = app.Process;
            SubProcess = app.SubProcess;
            ImportReference = Guid.NewGuid().ToString();
        }
    }
}
