/*
 * Holds a customer's license as settable data, plus display strings derived from it: a license
 * type name, universal and per-module ticket counts with optional expiry dates, connector
 * entitlements and per-project caps. Each label property is computed from the stored fields and
 * the current clock every time it is read, so there is no refresh step. The nested SyncKey and
 * Consumption types carry a customer id, free-text fields, a project dictionary and module usage
 * counts. Compare checks the fields that define a license against another instance, then matches
 * that instance's connector and project lists by id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Project
{
    public class ActiveLicense
    {
        /// <summary>
        /// Because it is static, one value is shared by every instance, and Compare does not check
        /// it.
        /// </summary>
        public static int LicenseVersion = 1;
        public Guid CustomerGuid { get; set; }
        public int LicenseTypeId { get; set; }
        public string LicenseType
        {
            get
            {
                // Any id outside 1 to 3, including 0, reads as Unknown. The constructor starts new
                // licenses at 1.
                switch (LicenseTypeId)
                {
                    case 1:
                        return "Proof of Concept";
                    case 2:
                        return "Perpetual";
                    case 3:
                        return "Subscription";
                    default:
                        return "Unknown";
                }
            }
        }
        /// <summary>
        /// This is computed on each read and never stored. For example, 100 tickets with 30
        /// consumed gives 70. Nothing clamps the result, so consumption above the total gives a
        /// negative count.
        /// </summary>
        public int UniversalTicketsRemaining { get { return UniversalTickets - UniversalTicketsConsumed; } }
        public int UniversalTicketsConsumed { get; set; }
        public int UniversalTickets { get; set; }
        public int MaxProjects { get; set; }
        public DateTime? MaintenanceExpiry { get; set; }
        public string MaintenanceLabel
        {
            get
            {
                if (MaintenanceExpiry != null)
                {
                    // The day count is the expiry minus today's date at midnight. With the
                    // constructor's default expiry (midnight seven days ahead), the label ends in
                    // 7 Days Remaining on the day of creation. A past expiry gives a negative
                    // number, and an expiry with a time of day gives a fractional count.
                    return $"{MaintenanceExpiry?.ToString("dd/MM/yyyy")}. {(MaintenanceExpiry.Value - DateTime.Now.Date).TotalDays} Days Remaining";
                }
                else return "";
            }
        }

        public bool HasModuleSpecificTickets
        {
            get
            {
                // The non-short-circuit | operator reads all five counts. The result is true when
                // any module count is above zero, so zero and negative counts both mean absent.
                // Consumed counts play no part.
                return ApplicationTickets > 0 |
                    UserMigrationTickets > 0 |
                    DeviceTickets > 0 |
                    MailboxTickets > 0 |
                    BespokeTickets > 0;
            }
        }

        public bool HasMultiProjectInfo { get; set; }
        /// <summary>
        /// The consumed counts for each module, including the XProject variants, are only stored
        /// here. No label uses them, and Compare does not check them.
        /// </summary>
        public int ApplicationsConsumed { get; set; }
        public int ApplicationsConsumedXProject { get; set; }
        public int ApplicationTickets { get; set; }
        public DateTime? ApplicationExpiry { get; set; }
        public string ApplicationTicketsLabel
        {
            get
            {
                // Any non-zero count, including a negative one, is shown. For example, 1500
                // tickets with an expiry renders as 1,500, then two spaces and Expires: with the
                // date as dd/MM/yyyy. The group separator comes from the current culture. A count
                // of zero gives N/A.
                if (ApplicationTickets != 0)
                {
                    if (ApplicationExpiry != null)
                    {
                        return $"{ApplicationTickets:#,0}  Expires: {ApplicationExpiry?.ToString("dd/MM/yyyy")}";
                    }
                    return $"{ApplicationTickets:#,0}";
                }
                else return "N/A";
            }
        }
        public int UserMigrationsConsumed { get; set; }
        public int UserMigrationsConsumedXProject { get; set; }
        public int UserMigrationTickets { get; set; }
        public DateTime? UserMigrationExpiry { get; set; }
        public string UserMigrationTicketsLabel
        {
            get
            {
                // Follows the same rules as the application label: a non-zero count with digit
                // grouping, the expiry appended only when set, and N/A for zero.
                if (UserMigrationTickets != 0)
                {
                    if (UserMigrationExpiry != null)
                    {
                        return $"{UserMigrationTickets:#,0}  Expires: {UserMigrationExpiry?.ToString("dd/MM/yyyy")}";
                    }
                    return $"{UserMigrationTickets:#,0}";
                }
                else return "N/A";
            }
        }
        public int DevicesConsumed { get; set; }
        public int DevicesConsumedXProject { get; set; }
        public int DeviceTickets { get; set; }
        public DateTime? DeviceExpiry { get; set; }
        public string DeviceTicketsLabel
        {
            get
            {
                // Same count, expiry and N/A rules as the other module labels.
                if (DeviceTickets != 0)
                {
                    if (DeviceExpiry != null)
                    {
                        return $"{DeviceTickets:#,0}  Expires: {DeviceExpiry?.ToString("dd/MM/yyyy")}";
                    }
                    return $"{DeviceTickets:#,0}";
                }
                else return "N/A";
            }
        }
        public int MailboxesConsumed { get; set; }
        public int MailboxesConsumedXProject { get; set; }
        public int MailboxTickets { get; set; }
        public DateTime? MailboxExpiry { get; set; }
        public string MailboxTicketsLabel
        {
            get
            {
                // Same count, expiry and N/A rules as the other module labels.
                if (MailboxTickets != 0)
                {
                    if (MailboxExpiry != null)
                    {
                        return $"{MailboxTickets:#,0}  Expires: {MailboxExpiry?.ToString("dd/MM/yyyy")}";
                    }
                    return $"{MailboxTickets:#,0}";
                }
                else return "N/A";
            }
        }
        public int BespokeConsumed { get; set; }
        public int BespokeConsumedXProject { get; set; }
        public int BespokeTickets { get; set; }
        public DateTime? BespokeExpiry { get; set; }
        public string BespokeTicketsLabel
        {
            get
            {
                // Same count, expiry and N/A rules as the other module labels.
                if (BespokeTickets != 0)
                {
                    if (BespokeExpiry != null)
                    {
                        return $"{BespokeTickets:#,0}  Expires: {BespokeExpiry?.ToString("dd/MM/yyyy")}";
                    }
                    return $"{BespokeTickets:#,0}";
                }
                else return "N/A";
            }
        }

        /// <summary>
        /// The constructor creates this list empty, and Compare matches its entries by ConnectorId.
        /// </summary>
        public List<ConnectorRow> Connectors { get; set; }

        /// <summary>
        /// The label maps the flag to Not Licensed or Available. The parameterless constructor
        /// leaves ConnectorId as Guid.Empty and Name as null.
        /// </summary>
        public class ConnectorRow
        {
            public Guid ConnectorId { get; set; }
            public string Name { get; set; }
            public bool IsEnabled { get; set; }
            public string IsEnabledLabel
            {
                get
                {
                    if (!IsEnabled)
                    {
                        return "Not Licensed";
                    }
                    return "Available";
                }
            }

            public ConnectorRow()
            {
            }

            public ConnectorRow(Guid connectorId, string name, bool isEnabled)
            {
                ConnectorId = connectorId;
                Name = name;
                IsEnabled = isEnabled;
            }
        }

        /// <summary>
        /// The constructor creates this list empty, and Compare matches its entries by ProjectId.
        /// </summary>
        public List<ProjectRow> ProjectCaps { get; set; }

        /// <summary>
        /// Caps apply only when IsCapped is true. In that case each cap label shows its number with
        /// digit grouping; otherwise it shows N/A, so even a cap of 0 on an uncapped row reads N/A.
        /// </summary>
        public class ProjectRow
        {
            public int ProjectId { get; set; }
            public string ProjectName { get; set; }
            public bool IsCapped { get; set; }
            public string IsCappedLabel
            {
                get
                {
                    if (!IsCapped)
                    {
                        return "No";
                    }
                    return "Yes";
                }
            }
            public bool IsEnabled { get; set; }
            public string IsEnabledLabel
            {
                get
                {
                    if (!IsEnabled)
                    {
                        return "No";
                    }
                    return "Yes";
                }
            }
            public int ApplicationCap { get; set; }
            public string ApplicationCapLabel
            {
                get
                {
                    if (IsCapped)
                    {
                        return ApplicationCap.ToString("#,0");
                    }
                    return "N/A";
                }
            }
            public int UserMigrationCap { get; set; }
            public string UserMigrationLabel
            {
                get
                {
                    if (IsCapped)
                    {
                        return UserMigrationCap.ToString("#,0");
                    }
                    return "N/A";
                }
            }
            public int DeviceCap { get; set; }
            public string DeviceLabel
            {
                get
                {
                    if (IsCapped)
                    {
                        return DeviceCap.ToString("#,0");
                    }
                    return "N/A";
                }
            }
            public int MailboxCap { get; set; }
            public string MailboxLabel
            {
                get
                {
                    if (IsCapped)
                    {
                        return MailboxCap.ToString("#,0");
                    }
                    return "N/A";
                }
            }
            public int BespokeModuleCap { get; set; }
            public string BespokeModuleLabel
            {
                get
                {
                    if (IsCapped)
                    {
                        return BespokeModuleCap.ToString("#,0");
                    }
                    return "N/A";
                }
            }
            public DateTime? ExpiryDate { get; set; }
            public string ExpiryDateLabel
            {
                get
                {
                    if (ExpiryDate != null)
                    {
                        // The comparison uses the current time including time of day. An expiry
                        // set to midnight reads Expired On from that midnight onward. A missing
                        // date gives NA.
                        if(ExpiryDate < DateTime.Now)
                        {
                            return "Expired On: " + ExpiryDate?.ToString("dd/MM/yyyy");
                        }
                        else
                        {
                            return "Expires On: " + ExpiryDate?.ToString("dd/MM/yyyy");
                        }
                        
                    }
                    return "NA";
                }
            }

            public ProjectRow()
            {

            }

            /// <summary>
            /// ProjectName is not a parameter here, so it stays null until set separately.
            /// </summary>
            public ProjectRow(int pId, bool isEnabled, DateTime? expiry, bool isCapped, int appCap, int userCap, int deviceCap, int mailCap, int bespokeCap)
            {
                ProjectId = pId;
                IsCapped = isCapped;
                IsEnabled = isEnabled;
                ExpiryDate = expiry;
                ApplicationCap = appCap;
                UserMigrationCap = userCap;
                DeviceCap = deviceCap;
                MailboxCap = mailCap;
                BespokeModuleCap = bespokeCap;
            }
        }

        /// <summary>
        /// The constructor creates the Projects dictionary and the Consumption object, so a fresh
        /// key has both non-null. The string properties start as null.
        /// </summary>
        public class SyncKey
        {
            public Guid CustomerGuid { get; set; }
            public string? Comment { get; set; }
            public string? Version { get; set; }
            public string? LicenseAccepted { get; set; }
            public Consumption Consumption { get; set; } // module consumption
            public Dictionary<int, string?> Projects { get; set; }

            public SyncKey()
            {
                Projects = new Dictionary<int, string?>();
                Consumption = new Consumption();
            }

        }
        /// <summary>
        /// These are plain counters that start at zero. Nothing in this class links them to the
        /// license's ticket or consumed properties.
        /// </summary>
        public class Consumption
        {
            //connector wide 
            public int Apps { get; set; }
            public int Users { get; set; }
            public int Devices { get; set; }
            public int Mailboxes { get; set; }
            public int Bespoke { get; set; }

            //out of scope 
            public int Tasks { get; set; }
            public int Defects { get; set; }
            public int UserAccs { get; set; }
            public int UniqueLogins { get; set; }

            public Consumption() { }
        }

        /// <summary>
        /// The defaults describe a minimal license: type 1, one project, 100 universal tickets,
        /// maintenance expiring at midnight seven days after the creation date, and empty connector
        /// and project lists. The empty lists let Compare and callers iterate without null checks.
        /// CustomerGuid stays Guid.Empty and every module ticket count stays 0.
        /// </summary>
        public ActiveLicense()
        {
            LicenseTypeId = 1;
            MaxProjects = 1;
            UniversalTickets = 100;
            MaintenanceExpiry = DateTime.Now.AddDays(7).Date;
            Connectors = new List<ConnectorRow>();
            ProjectCaps = new List<ProjectRow>();
        }

        /// <summary>
        /// Returns true only when every checked field matches, and returns false at the first
        /// difference. The checked fields are the customer, type, universal ticket total,
        /// maintenance expiry, max projects, and each module's ticket count and expiry. Consumed
        /// counts, HasMultiProjectInfo and LicenseVersion are not compared.
        /// </summary>
        public bool Compare(ActiveLicense license)
        {
            if (license == null)
            {
                return false;
            }

            if (license.CustomerGuid != this.CustomerGuid)
            {
                return false;
            }


            if (license.LicenseTypeId != this.LicenseTypeId)
            {
                return false;
            }


            if (license.UniversalTickets != this.UniversalTickets)
            {
                return false;
            }


            // Nullable DateTime equality treats two nulls as equal and a null against a value as
            // different. Set values must match to the tick, including time of day.
            if (license.MaintenanceExpiry != this.MaintenanceExpiry)
            {
                return false;
            }
           
            if (license.MaxProjects != this.MaxProjects)
            {
                return false;
            }

            if (license.ApplicationTickets != this.ApplicationTickets)
            {
                return false;
            }

            if (license.ApplicationExpiry != this.ApplicationExpiry)
            {
                return false;
            }

            if (license.UserMigrationTickets != this.UserMigrationTickets)
            {
                return false;
            }

            if (license.UserMigrationExpiry != this.UserMigrationExpiry)
            {
                return false;
            }
            
            if (license.DeviceTickets != this.DeviceTickets)
            {
                return false;
            }

            if (license.DeviceExpiry != this.DeviceExpiry)
            {
                return false;
            }

            if (license.BespokeTickets != this.BespokeTickets)
            {
                return false;
            }

            if (license.BespokeExpiry != this.BespokeExpiry)
            {
                return false;
            }

            if (license.MailboxTickets != this.MailboxTickets)
            {
                return false;
            }

            if (license.MailboxExpiry != this.MailboxExpiry)
            {
                return false;
            }



            // Each connector in the argument is looked up here by ConnectorId. Every argument
            // entry must find at least one match, and every match must agree on IsEnabled and
            // Name. The walk starts only from the argument, so entries that exist only in this
            // instance do not affect the result. List order does not matter.
            foreach (var c in license.Connectors)
            {
                bool found = false;
                foreach (var c2 in this.Connectors)
                {
                    if (c.ConnectorId == c2.ConnectorId)
                    {
                        found = true; //connector with same id found in the two licences so should be the same, otherwise massively outdated/incorrect license formats
                        
                        if (c.IsEnabled != c2.IsEnabled)
                        {
                            return false;
                        }

                        if (c.Name != c2.Name)
                        {
                            return false;
                        }
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            // Projects use the same one-way matching by ProjectId, checking the enable flag,
            // expiry, capped flag and all five caps. ProjectName is not compared.
            foreach (var p in license.ProjectCaps)
            {
                bool found = false;
                foreach (var p2 in this.ProjectCaps)
                {
                    if (p.ProjectId == p2.ProjectId)
                    {
                        found = true; //project with same id found in the two licences so should be the same, otherwise massively outdated/incorrect license format
                        
                        if (p.IsEnabled != p2.IsEnabled)
                        {
                            return false;
                        }
                        if (p.ExpiryDate != p2.ExpiryDate)
                        {
                            return false;
                        }
                        if (p.IsCapped != p2.IsCapped)
                        {
                            return false;
                        }
                        if (p.ApplicationCap != p2.ApplicationCap)
                        {
                            return false;
                        }
                        if (p.UserMigrationCap != p2.UserMigrationCap)
                        {
                            return false;
                        }
                        if (p.DeviceCap != p2.DeviceCap)
                        {
                            return false;  
                        }
                        if (p.MailboxCap != p2.MailboxCap)
                        {
                            return false;
                        }
                        if (p.BespokeModuleCap != p2.BespokeModuleCap)
                        {
                            return false;
                        }
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            // This line is reached only when every scalar field matched and every connector and
            // project in the argument found an agreeing entry here. Two empty lists pass.
            return true; 
        }
    }
}
