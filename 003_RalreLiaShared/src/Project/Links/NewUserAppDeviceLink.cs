/*
 * Carries one candidate link between a user migration, an app and a device. Each side is given by
 * id where known, or by descriptive fields: vendor, name and version, account, hostname and
 * domain. It also holds an optional last-used date and a pre-reject flag, and renders the whole
 * link as one line of text.
 */
using RalreLia.Shared.Enum;
using System;

namespace RalreLia.Shared.Project.Links
{
    public class NewUserAppDeviceLink
    {
        public int? MigrationId { get; set; }
        public int? AppId { get; set; }
        public int? DeviceId { get; set; }
        public bool PreReject { get; set; }

        public string AppVendor { get; set; }
        public string AppName { get; set; }
        public string AppVersion { get; set; }

        public string DomainSlashSamAcc { get; set; }
        public string Hostname { get; set; }
        public string DeviceDomain { get; set; }

        public DateTime? LastUsedDate { get; set; }

        public NewUserAppDeviceLink() { }

        /// <summary>
        /// The arguments come in the order app, migration, device, which differs from the property
        /// order. PreReject stays false and all text fields stay null.
        /// </summary>
        public NewUserAppDeviceLink(int? appId, int? migrationId, int? deviceId, DateTime? lastUsedDate)
        {
            AppId = appId;
            DeviceId = deviceId;
            MigrationId = migrationId;
            LastUsedDate = lastUsedDate;
        }

        public NewUserAppDeviceLink(int? appId, int? migrationId, int? deviceId, DateTime? lastUsedDate, bool reject)
        {
            AppId = appId;
            DeviceId = deviceId;
            MigrationId = migrationId;
            LastUsedDate = lastUsedDate;
            PreReject = reject;
        }

        /// <summary>
        /// Missing ids print as nothing. For example, AppId 7 gives "App: Id:7 V:..." while a null
        /// AppId gives "App: V:...". Null text fields and a null LastUsedDate also print empty, the
        /// date through the null-conditional call.
        /// </summary>
        public string AsString()
        {
            string appId = AppId == null ? "" : $" Id:{AppId}";
            string userId = MigrationId == null ? "" : $" Id:{MigrationId}";
            string deviceId = DeviceId == null ? "" : $" Id:{DeviceId}";

            return $"App:{appId} V:{AppVendor} N:{AppName} v:{AppVersion}. User:{userId} Acc{DomainSlashSamAcc}. Device:{deviceId} H:{Hostname} D:{DeviceDomain}. LU:{LastUsedDate?.ToString(StaticStrings.UniversalDateFormat)}. PR:{PreReject}";
        }
    }
}
