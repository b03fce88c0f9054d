/*
 * Records the outcome of one link import: its start and end times, counters per category, and sets
 * of messages describing bad entries. From these it builds a one-line summary or a multi-section
 * text report. The constructor stamps StartTime but nothing here sets EndTime, so a caller must
 * assign EndTime before asking for a report. Otherwise the elapsed time is measured from
 * default(DateTime) and comes out negative. AddInvalidEntry raises either an Invalid or a Blocked
 * counter for the module and stores the message in that module's set.
 */
using RalreLia.Shared.Enum;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalreLia.Shared.Project.Links
{
    public class LinkImportLog
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ErrorReport { get; set; }

        public int LinksCount { get; set; }
        public int ValidLinksCount { get; set; }
        public int InvalidLinksCount { get; set; }
        public int LinksCreated { get; set; }
        public int LinksDeleted { get; set; }
        public int LinksRejected { get; set; }
        public int ExistingLinks { get; set; }
        /// <summary>
        /// Within this class, the Invalid and Blocked counters are raised only by AddInvalidEntry.
        /// A Blocked status goes to the Blocked counter and any other status goes to Invalid.
        /// </summary>
        public int InvalidAppsCount { get; set; }
        public int InvalidUsersCount { get; set; }
        public int InvalidDevicesCount { get; set; }
        public int InvalidMailboxCount { get; set; }
        public int InvalidBespokeCount { get; set; }
        public int BlockedAppsCount { get; set; }
        public int BlockedUsersCount { get; set; }
        public int BlockedDevicesCount { get; set; }
        public int BlockedMailboxCount { get; set; }
        public int BlockedBespokeCount { get; set; }
        public int CreatedAppsCount { get; set; }
        public int CreatedUsersCount { get; set; }
        public int CreatedDevicesCount { get; set; }
        public int CreatedMailboxCount { get; set; }
        public int CreatedBespokeCount { get; set; }

        /// <summary>
        /// AddInvalidEntry does not touch NotEnoughDataCount; the caller keeps it in step with the
        /// NotEnoughData set.
        /// </summary>
        public int NotEnoughDataCount { get; set; }

        /// <summary>
        /// These are HashSets, so a repeated message is stored once while its counter still rises
        /// on every call. For example, adding the same app message twice gives InvalidAppsCount 2
        /// but only one line in the report.
        /// </summary>
        public HashSet<string> InvalidApps { get; set; }
        public HashSet<string> InvalidUsers { get; set; }
        public HashSet<string> InvalidDevices { get; set; }
        public HashSet<string> InvalidMailboxes { get; set; }
        public HashSet<string> InvalidBespoke { get; set; }
        public HashSet<string> NotEnoughData { get; set; }
        /// <summary>
        /// AddInvalidEntry fills neither NotEnoughData nor BadLinksInfo; callers add to them
        /// directly.
        /// </summary>
        public HashSet<string> BadLinksInfo { get; set; }

        public LinkImportLog() 
        {
            // Uses local time, so the timing covers everything from the moment this log is
            // created.
            StartTime = DateTime.Now;
            InvalidApps = new HashSet<string>();
            InvalidUsers = new HashSet<string>();
            InvalidDevices = new HashSet<string>();
            InvalidMailboxes = new HashSet<string>();
            InvalidBespoke = new HashSet<string>();
            NotEnoughData = new HashSet<string>();
            BadLinksInfo = new HashSet<string>();
        }

        /// <summary>
        /// Builds a compact summary. For example, with 5 created, 2 existing, none rejected or
        /// deleted, and 90 seconds elapsed, it returns "Created: 5, Existing: 2, Time: 1.50. ".
        /// </summary>
        public string GetOneLineReport()
        {
            string report = $"Created: {LinksCreated}, Existing: {ExistingLinks}";
            // Rejected and Deleted are shown only when they are non-zero, which keeps the line
            // short for ordinary runs.
            if (LinksRejected > 0) report += $", Rejected: {LinksRejected}";
            if (LinksDeleted > 0) report += $", Deleted: {LinksDeleted}";

            // Minutes are shown with two decimals, so 90 seconds prints as 1.50.
            report += $", Time: {(EndTime - StartTime).TotalMinutes:0.00}. ";

            // The WARN marker appears if any of the six warning counters is positive. The Blocked
            // counters are not checked here, so a run with only blocked entries shows no warning.
            if(NotEnoughDataCount > 0 || InvalidAppsCount > 0 || InvalidUsersCount > 0 || InvalidDevicesCount > 0 || InvalidMailboxCount > 0 || InvalidBespokeCount > 0) report += " WARN: ";
            // Each warning item starts with a space, so the items follow WARN: as space-separated
            // label/count pairs.
            if (NotEnoughDataCount > 0) report += $" NED: {NotEnoughDataCount}";
            if (InvalidAppsCount > 0) report += $" Apps: {InvalidAppsCount}";
            if (InvalidUsersCount > 0) report += $" Users: {InvalidUsersCount}";
            if (InvalidDevicesCount > 0) report += $" Devices: {InvalidDevicesCount}";
            if (InvalidMailboxCount > 0) report += $" Mailboxes: {InvalidMailboxCount}";
            if (InvalidBespokeCount > 0) report += $" Bespoke: {InvalidBespokeCount}";

            return report;
        }

        /// <summary>
        /// Builds a multi-line report with \r\n line ends. It has a timing header and three fixed
        /// banner blocks, followed by the message sets when includeErrorList is true.
        /// </summary>
        public string GetImportReport(bool includeErrorList)
        {            
            string report = $"Import Results\r\nTime Taken (min): {(EndTime - StartTime).TotalMinutes:0.00}\r\n\r\n";

            // The three blocks are always written, even when every count is zero. They cover link
            // outcomes, records to create per module, and data problems per module.
            report +=
                "================================\r\n" +
                $"Links to Create: {LinksCreated}\r\n" +
                $"Links to Reject: {LinksRejected}\r\n" +
                $"Links to Delete: {LinksDeleted}\r\n" +
                $"Existing Links: {ExistingLinks}\r\n" +
                "================================\r\n\r\n" +

                "================================\r\n" +
                $"Apps to Create: {CreatedAppsCount}\r\n" +
                $"Users to Create: {CreatedUsersCount}\r\n" +
                $"Devices to Create: {CreatedDevicesCount}\r\n" +
                $"Mailboxes to Create: {CreatedMailboxCount}\r\n" +
                $"Bespoke to Create: {CreatedBespokeCount}\r\n" +
                "================================\r\n\r\n" +

                "================================\r\n" +
                $"Links without enough data: {NotEnoughDataCount}\r\n" +
                $"Invalid Apps: {InvalidAppsCount}\r\n" +
                $"Blocked Apps: {BlockedAppsCount}\r\n" +
                $"Invalid Users: {InvalidUsersCount}\r\n" +
                $"Blocked Users: {BlockedUsersCount}\r\n" +
                $"Invalid Devices: {InvalidDevicesCount}\r\n" +
                $"Blocked Devices: {BlockedDevicesCount}\r\n" +
                $"Invalid Mailboxes: {InvalidMailboxCount}\r\n" +
                $"Blocked Mailboxes: {BlockedMailboxCount}\r\n" +
                $"Invalid Bespoke: {InvalidBespokeCount}\r\n" +
                $"Blocked Bespoke: {BlockedBespokeCount}\r\n" +
                "================================\r\n\r\n";


            // The text built so far seeds the StringBuilder, so the sections are appended after
            // the banners. AppendLine uses Environment.NewLine, which may differ from the \r\n
            // used above.
            if (includeErrorList)
            {
                report += "Errors:\r\n================================\r\n";
                StringBuilder reportBuilder = new StringBuilder(report);
                // Each section is written only when its set has entries, and each is followed by a
                // blank line. The order is fixed, but the lines within a section follow HashSet
                // enumeration order, which is not guaranteed.
                if (NotEnoughData.Any())
                {
                    reportBuilder.AppendLine("Not Enough Data:");
                    foreach (string item in NotEnoughData)
                    {
                        reportBuilder.AppendLine(item);
                    }
                    reportBuilder.AppendLine("");
                }

                if (InvalidApps.Any())
                {
                    // The heading reads "Invalid/Blocked" because AddInvalidEntry puts both kinds
                    // of message into the same set.
                    reportBuilder.AppendLine("Invalid/Blocked Apps:");
                    foreach (string item in InvalidApps)
                    {
                        reportBuilder.AppendLine(item);
                    }
                    reportBuilder.AppendLine("");
                }

                if (InvalidUsers.Any())
                {
                    reportBuilder.AppendLine("Invalid/Blocked Users:");
                    foreach (string item in InvalidUsers)
                    {
                        reportBuilder.AppendLine(item);
                    }
                    reportBuilder.AppendLine("");
                }

                if (InvalidDevices.Any())
                {
                    reportBuilder.AppendLine("Invalid/Blocked Devices:");
                    foreach (string item in InvalidDevices)
                    {
                        reportBuilder.AppendLine(item);
                    }
                    reportBuilder.AppendLine("");
                }

                if (InvalidMailboxes.Any())
                {
                    reportBuilder.AppendLine("Invalid/Blocked Mailboxes:");
                    foreach (string item in InvalidMailboxes)
                    {
                        reportBuilder.AppendLine(item);
                    }
                    reportBuilder.AppendLine("");
                }

                if (InvalidBespoke.Any())
                {
                    reportBuilder.AppendLine("Invalid/Blocked Bespoke:");
                    foreach (string item in InvalidBespoke)
                    {
                        reportBuilder.AppendLine(item);
                    }
                    reportBuilder.AppendLine("");
                }

                if (BadLinksInfo.Any())
                {
                    reportBuilder.AppendLine("Invalid Links:");
                    foreach (string item in BadLinksInfo)
                    {
                        reportBuilder.AppendLine(item);
                    }
                    reportBuilder.AppendLine("");
                }

                report = reportBuilder.ToString();
            }

            return report;
        }

        /// <summary>
        /// Routes one rejected lookup to its module. Blocked raises the Blocked counter; any other
        /// status raises the Invalid counter. A module other than the five listed matches no case,
        /// so both the counter and the message are dropped.
        /// </summary>
        public void AddInvalidEntry(ModuleType module, LinkLookupStatus status, string message)
        {
            switch(module)
            {
                case ModuleType.Applications:
                    if (status == LinkLookupStatus.Blocked)
                        BlockedAppsCount++;
                    else
                        InvalidAppsCount++;

                    // The message is added whether the entry was blocked or invalid.
                    InvalidApps.Add(message);
                    break;
                case ModuleType.UserMigrations:
                    if (status == LinkLookupStatus.Blocked)
                        BlockedUsersCount++;
                    else
                        InvalidUsersCount++;

                    InvalidUsers.Add(message);
                    break;
                case ModuleType.Devices:
                    if (status == LinkLookupStatus.Blocked)
                        BlockedDevicesCount++;
                    else
                        InvalidDevicesCount++;

                    InvalidDevices.Add(message);
                    break;
                case ModuleType.Mailboxes:
                    if (status == LinkLookupStatus.Blocked)
                        BlockedMailboxCount++;
                    else
                        InvalidMailboxCount++;

                    InvalidMailboxes.Add(message);
                    break;
                case ModuleType.BespokeModule:
                    if (status == LinkLookupStatus.Blocked)
                        BlockedBespokeCount++;
                    else
                        InvalidBespokeCount++;

                    InvalidBespoke.Add(message);
                    break;
            }
        }
    }
}
