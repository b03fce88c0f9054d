/*
 * Holds a user's login details and per-project UI preferences. Getters create any missing entry on
 * demand and store it. General preferences are keyed by project id, then module id. Grid column
 * and sort preferences are keyed by project id, then an upper-cased grid id. The page to restore
 * is keyed by project id. Password and remember-me expiry are kept encrypted with a key built from
 * the current Windows user name and machine name, so stored values are tied to that user and
 * machine name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RalreLia.Shared.Enum; // ✅ for ModuleTypeHelper
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Models.PortalConfig;
using RalreLia.Shared.Project;
using RalreLia.Shared.Security;

namespace RalreLia.Wpf.Assets.Controls
{
    public class UserPrefsStore
    {
        #region Candidate Values

        public string ServerUrl { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// Holds the encrypted text written by SetExpiry, not a readable date.
        /// </summary>
        public string RememberMeExpiry { get; set; }
        public bool RememberMe { get; set; } = true;
        public bool AutoLogin { get; set; } = true;
        public bool WindowsAuth { get; set; }
        public bool AzureAuth { get; set; }
        public DateTime LastLogin { get; set; }
        public bool NavBarIsExpanded { get; set; }
        /// <summary>
        /// Last page per project id; GetRestoreLastPage fills in "Dashboard" for projects not yet
        /// seen.
        /// </summary>
        public Dictionary<int, string> RestoreLastPage { get; set; }
        /// <summary>
        /// Project id, then module id, then general prefs. The public setter can leave it null,
        /// which GetPreferences and Repair tolerate.
        /// </summary>
        public Dictionary<int, Dictionary<int, UserGeneralPrefs>> Preferences { get; set; }
        public Dictionary<int, Dictionary<string, UserGridPrefs>> GridPreferences { get; set; }

        #endregion Candidate Values

        #region constructors

        /// <summary>
        /// Leaves all three dictionaries empty, with no project entries.
        /// </summary>
        public UserPrefsStore()
        {
            Init();
        }

        public UserPrefsStore(int projectId)
        {
            Init(projectId);
        }

        private void Init()
        {
            RestoreLastPage = [];
            Preferences = [];
            GridPreferences = [];
        }

        /// <summary>
        /// Seeds the given project with default general prefs for a fixed set of module ids. Other
        /// module ids are added later by GetPreferences or Repair.
        /// </summary>
        private void Init(int projectId)
        {
            Init();

            Preferences.Add(projectId, []);

            Preferences[projectId].Add(1, new UserGeneralPrefs());
            Preferences[projectId].Add(2, new UserGeneralPrefs());
            Preferences[projectId].Add(3, new UserGeneralPrefs());
            Preferences[projectId].Add(4, new UserGeneralPrefs());
            Preferences[projectId].Add(5, new UserGeneralPrefs());
            Preferences[projectId].Add(6, new UserGeneralPrefs());
            Preferences[projectId].Add(8, new UserGeneralPrefs());
            Preferences[projectId].Add(14, new UserGeneralPrefs());

            GridPreferences = [];
            // The project starts with no grid entries; each grid gets one on its first
            // GetGridPreferences call.
            GridPreferences.Add(projectId, new Dictionary<string, UserGridPrefs>());
        }

        #endregion constructors

        #region preferences management

        /// <summary>
        /// Never returns null. Missing project or module entries are created and stored, so the
        /// caller gets the live object and changes to it persist in this store. An entry whose
        /// GridLinkCounts was set to null gets a fresh one.
        /// </summary>
        public UserGeneralPrefs GetPreferences(int projectId, int moduleId)
        {
            Preferences ??= new Dictionary<int, Dictionary<int, UserGeneralPrefs>>();

            if (!Preferences.ContainsKey(projectId))
            {
                Preferences.Add(projectId, []);
            }

            if (!Preferences[projectId].ContainsKey(moduleId))
            {
                Preferences[projectId].Add(moduleId, new UserGeneralPrefs());
            }

            Preferences[projectId][moduleId].GridLinkCounts ??= new GridLinkCounts();

            return Preferences[projectId][moduleId];
        }

        #region GridPreferences

        /// <summary>
        /// Ids are normalized with TrimSafe and ToUpper, so "gridA" and "GRIDA" share one entry. A
        /// blank id throws here, while the setter and remover return silently. A missing or null
        /// entry is replaced by a new UserGridPrefs, so the result is never null.
        /// </summary>
        public UserGridPrefs GetGridPreferences(int projectId, string gridId)
        {
            gridId = gridId
                        .TrimSafe()
                        .ToUpper();

            if (string.IsNullOrWhiteSpace(gridId))
            {
                throw new ArgumentException("Invalid Grid ID");
            }

            GridPreferences ??= new Dictionary<int, Dictionary<string, UserGridPrefs>>();

            if (!GridPreferences.ContainsKey(projectId))
            {
                GridPreferences.Add(projectId, new Dictionary<string, UserGridPrefs>());
            }

            if (!GridPreferences[projectId].ContainsKey(gridId))
            {
                GridPreferences[projectId].Add(gridId, new UserGridPrefs());
            }

            GridPreferences[projectId][gridId] ??= new UserGridPrefs();

            return GridPreferences[projectId][gridId];
        }

        /// <summary>
        /// Normalizes the id the same way, so a later Get with any casing finds it. The call below
        /// creates the project map first. The passed object is stored as is; a null is replaced
        /// with a fresh one by the next Get.
        /// </summary>
        public void SetGridPreferences(int projectId, string gridId, UserGridPrefs preferences)
        {
            gridId = gridId
                        .TrimSafe()
                        .ToUpper();

            if (string.IsNullOrWhiteSpace(gridId))
            {
                return;
            }

            // Ensure structure exists
            GetGridPreferences(projectId, gridId);

            GridPreferences[projectId][gridId] = preferences;
        }

        public void RemoveGridPreferences(int projectId, string gridId)
        {
            gridId = gridId
                        .TrimSafe()
                        .ToUpper();

            if (string.IsNullOrWhiteSpace(gridId))
            {
                return;
            }

            // Removing an id that is not present does nothing; the next Get recreates default
            // prefs for it.
            if (GridPreferences.ContainsKey(projectId) && GridPreferences[projectId].ContainsKey(gridId))
            {
                GridPreferences[projectId].Remove(gridId);
            }
        }

        #endregion GridPreferences

        #region RestoreLastPage

        /// <summary>
        /// An unknown project gets "Dashboard", which is also stored.
        /// </summary>
        public string GetRestoreLastPage(int projectId)
        {
            RestoreLastPage ??= new Dictionary<int, string>();

            if (!RestoreLastPage.ContainsKey(projectId))
            {
                RestoreLastPage.Add(projectId, "Dashboard");
            }

            return RestoreLastPage[projectId];
        }

        /// <summary>
        /// The Get call ensures the dictionary exists; the indexer then overwrites or adds the
        /// entry.
        /// </summary>
        public void SetRestoreLastPage(int projectId, string lastPage)
        {
            GetRestoreLastPage(projectId);

            RestoreLastPage[projectId] = lastPage;
        }

        #endregion RestoreLastPage

        #endregion preferences management

        #region security Helpers

        /// <summary>
        /// Saves only the date part, formatted yyyy-MM-dd, encrypted with a key made of the user
        /// name, machine name and a fixed suffix. If encryption throws, RememberMeExpiry keeps its
        /// old value.
        /// </summary>
        internal void SetExpiry(DateTime expiryTime)
        {
            try
            {
                string encryptedValue = StringCipher.Encrypt(expiryTime.ToString("yyyy-MM-dd"), Environment.UserName + "-" + Environment.MachineName + "-YOUR_CIPHER_SALT");
                RememberMeExpiry = encryptedValue;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The stored date counts as expired once it is earlier than the current UTC time. The time
        /// of day is dropped, so an expiry on a given date is past from that date's midnight. If
        /// decryption throws, it returns true. If the text does not parse, TryParse leaves
        /// DateTime.MinValue, which also reads as expired.
        /// </summary>
        internal bool IsExpired()
        {
            try
            {
                _ = DateTime.TryParse(StringCipher.Decrypt(RememberMeExpiry, Environment.UserName + "-" + Environment.MachineName + "-YOUR_CIPHER_SALT"), out DateTime result);

                return result < DateTime.UtcNow;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Uses the same key as SetExpiry. If encryption throws, Password keeps its previous value.
        /// </summary>
        internal void SetPassword(string password)
        {
            try
            {
                password = StringCipher.Encrypt(password, Environment.UserName + "-" + Environment.MachineName + "-YOUR_CIPHER_SALT");
                Password = password;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns an empty string rather than throwing when the stored value cannot be decrypted
        /// with this user and machine key.
        /// </summary>
        internal string GetPassword()
        {
            try
            {
                return StringCipher.Decrypt(Password, Environment.UserName + "-" + Environment.MachineName + "-YOUR_CIPHER_SALT");
            }
            catch (Exception)
            {
                return "";
            }
        }

        #endregion security Helpers

        // NOTE TO USERS:
        //  When adding new Key/values, be sure to add them to this method so that they are created in the new UserPrefsStore

        public void Repair()
        {
            // Adds default general prefs for each id in ModuleTypeHelper.CoreEightModuleIds to
            // every project already present. It does not add projects, or touch grid prefs or the
            // last-page map.
            if (Preferences == null)
            {
                Preferences = [];
            }

            foreach (var projectId in Preferences.Keys)
            {
                foreach (var module in ModuleTypeHelper.CoreEightModuleIds)
                {
                    // Existing entries are kept, so running Repair again changes nothing.
                    if (!Preferences[projectId].ContainsKey(module))
                    {
                        Preferences[projectId].Add(module, new UserGeneralPrefs());
                    }
                }
            }
        }
    }

    [SuppressMessage("Usage", "CA2227:Collection properties should be read only")]
    public class UserGeneralPrefs
    {
        public bool SimplifiedRibbon { get; set; }
        public bool ExpandSidePanel { get; set; }
        public bool ExpandNotesPanel { get; set; }
        public GridLinkCounts GridLinkCounts { get; set; }

        /// <summary>
        /// Defaults are ribbon not simplified, side panel expanded, notes panel collapsed, and all
        /// link-count flags false.
        /// </summary>
        public UserGeneralPrefs()
        {
            SimplifiedRibbon = false;
            ExpandSidePanel = true;
            ExpandNotesPanel = false;
            GridLinkCounts = new();
        }
    }

    /// <summary>
    /// Column layout and sort order saved for one grid. Both lists start empty rather than null.
    /// </summary>
    public class UserGridPrefs
    {
        public List<SortDescriptor> SortDescriptors { get; set; }

        public List<ColumnInfo> ColumnInfos { get; set; }

        public UserGridPrefs()
        {
            SortDescriptors = [];
            ColumnInfos = [];
        }

        public class SortDescriptor
        {
            public string ColumnName { get; set; }

            public int SortDirection { get; set; }
        }

        public class ColumnInfo
        {
            public string ColumnName { get; set; }
            public int DisplayIndex { get; set; }
            public bool IsVisible { get; set; }
        }
    }

    /// <summary>
    /// Seven on/off flags. The parameterless constructor leaves all of them false.
    /// </summary>
    public class GridLinkCounts
    {
        public bool AppCount { get; set; }
        public bool UserCount { get; set; }
        public bool DeviceCount { get; set; }
        public bool MailCount { get; set; }
        public bool BespokeCount { get; set; }
        public bool TaskCount { get; set; }
        public bool DefectCount { get; set; }

        public GridLinkCounts() { }

        /// <summary>
        /// Copies each flag from the given LinkCountsExt; a null argument throws on the first
        /// property access.
        /// </summary>
        public GridLinkCounts(Shared.Modules.GridViewExtensions.LinkCountsExt counts)
        {
            AppCount = counts.AppCount;
            UserCount = counts.UserCount;
            DeviceCount = counts.DeviceCount;
            MailCount = counts.MailCount;
            BespokeCount = counts.BespokeCount;
            TaskCount = counts.TaskCount;
            DefectCount = counts.DefectCount;
        }
    }
}
