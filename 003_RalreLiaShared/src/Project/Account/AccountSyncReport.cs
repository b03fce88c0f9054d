using System;
using System.Collections.Generic;
using System.Text;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// Outcome of syncing directory groups to role groups: the role group memberships added and
    /// removed per account, and any accounts that could not be read.
    /// </summary>
    public class AccountSyncReport
    {
        public List<string> Added { get; set; } = new List<string>();
        public List<string> Removed { get; set; } = new List<string>();
        public List<string> Errors { get; set; } = new List<string>();

        /// <summary>
        /// Plain text, one section per list, for a monospaced window.
        /// </summary>
        public string GetReport()
        {
            var sb = new StringBuilder();
            AppendSection(sb, "Added", Added);
            AppendSection(sb, "Removed", Removed);
            AppendSection(sb, "Errors", Errors);
            return sb.ToString();
        }

        private static void AppendSection(StringBuilder sb, string title, List<string> lines)
        {
            lines ??= new List<string>();
            sb.AppendLine($"{title}: {lines.Count}");
            foreach (var line in lines)
            {
                sb.AppendLine("    " + line);
            }
            sb.AppendLine();
        }
    }
}
