/*
 * Holds update settings: an enabled switch, an optional schedule id and service start time, a
 * Flags number, three folder paths and a Logs string.
 */
using System;
using System.Collections.Generic;
namespace RalreLia.Shared.Project.Configuration
{
    public class MicroUpdateConfig
    {
        public bool IsEnabled { get; set; }
        public int? ScheduleId { get; set; }
        public DateTime? ServiceStartTime { get; set; }
        public int Flags { get; set; }
        public string FldrPath1 { get; set; }
        public string FldrPath2 { get; set; }
        public string FldrPath3 { get; set; }
        public string Logs { get; set; }

        /// <summary>
        /// Returns the folder paths in slot order 1, 2, 3, skipping null or blank ones and leaving
        /// the rest untrimmed: "A", " ", "C" gives ["A", "C"].
        /// </summary>
        public List<string> GetFolders()
        {
            var results = new List<string>();

            if (!string.IsNullOrWhiteSpace(FldrPath1))
            {
                results.Add(FldrPath1);
            }

            if (!string.IsNullOrWhiteSpace(FldrPath2))
            {
                results.Add(FldrPath2);
            }

            if (!string.IsNullOrWhiteSpace(FldrPath3))
            {
                results.Add(FldrPath3);
            }

            return results;
        }
    }
}
