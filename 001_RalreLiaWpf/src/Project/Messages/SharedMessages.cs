/*
 * Declares data-only message classes for login, configuration loading, licence checks and data
 * mining report changes, using a file-scoped namespace. Each class is filled through its
 * constructor. DmrUpdated and DmrDeleted expose their report through get-only properties, so the
 * report cannot be swapped after construction.
 */
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.Reporting;

namespace RalreLia.Wpf.Project.Messages.SharedMessages;

        public class LoginEvent
        {
            public bool ProjectId { get; set; }
            public bool IsLoggedIn { get; set; }
            public MsShortcutFileFormat ShortcutProvided { get; set; }

            /// <summary>
            /// Creates a new MsShortcutFileFormat for ShortcutProvided, so the property is not null
            /// right after construction. ProjectId is left at its default.
            /// </summary>
            public LoginEvent(bool isLoggedIn)
            {
                IsLoggedIn = isLoggedIn;
                ShortcutProvided = new MsShortcutFileFormat();
            }
        }

        public class ConfigLoaded
        {
            public bool IsConfigLoaded { get; set; }
            public int PreNavToModuleId { get; set; }
            /// <summary>
            /// Stores both the load flag and the module id exactly as passed, without any checks.
            /// </summary>
            public ConfigLoaded(bool isConfigLoaded, int preNavToModuleId)
            {
                IsConfigLoaded = isConfigLoaded;
                PreNavToModuleId = preNavToModuleId;
            }
        }

        public class LicenseCheckResult
        {
            public MsMessage Result { get; set; }
            public LicenseCheckResult(MsMessage result)
            {
                Result = result;
            }
        }

        /// <summary>
        /// The report is set once in the constructor and exposed read-only. DmrDeleted follows the
        /// same pattern.
        /// </summary>
        public class DmrUpdated
        {
            public DmrUpdated(DataMiningReport updatedDmr)
            {
                UpdatedDmr = updatedDmr;
            }

            public DataMiningReport UpdatedDmr { get; }
        }

        public class DmrDeleted
        {
            public DmrDeleted(DataMiningReport deletedDmr)
            {
                DeletedDmr = deletedDmr;
            }

            public DataMiningReport DeletedDmr { get; }
        }
