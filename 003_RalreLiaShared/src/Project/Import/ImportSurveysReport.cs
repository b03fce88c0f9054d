/*
 * Smaller run report for survey imports. It counts rows and created test sign-offs and logs
 * invalid rows. It stamps StartTime on construction and EndTime whenever IsSuccess is assigned.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RalreLia.Shared.Project.Import
{
    public class ImportSurveysReport
    {
        private bool _isSuccess;
        public bool IsSuccess
        {
            get { return _isSuccess; }
            set
            {
                _isSuccess = value;
                EndTime = DateTime.Now;
            }
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string FileName { get; set; }
        public int RowsCount { get; set; }
        public int NotFoundCount { get; set; }
        public int NewTestSignOffCreatedCount { get; set; }
        public int NewTestSignOffFailedCount { get; set; }
        public string ErrorMessage { get; set; }
        public List<string> InvalidDataLog { get; set; }

        public ImportSurveysReport()
        {
            InvalidDataLog = new List<string>();
            StartTime = DateTime.Now;
        }

        /// <summary>
        /// Keeps only the file name from the path, as the data import report does.
        /// </summary>
        public ImportSurveysReport(string filePath)
        {
            InvalidDataLog = new List<string>();
            FileName = Path.GetFileName(filePath);
            StartTime = DateTime.Now;
        }

        /// <summary>
        /// Returns the row count and NewTestSignOffCreatedCount as two lines, then each
        /// InvalidDataLog entry when asked, joined by Environment.NewLine with no trailing break. A
        /// RowsCount of 10, 8 created and one logged error give three lines.
        /// </summary>
        public string GetReport(bool includeErrorList, string itemsLabel = "")
        {
            var report = new List<string> {
                $"Rows to import: {RowsCount}",
                $"Rows imported: {NewTestSignOffCreatedCount}",
            };
            if (includeErrorList)
            {
                foreach (var entry in InvalidDataLog)
                {
                    report.Add(entry);
                }
            }

            return string.Join(Environment.NewLine, report.ToArray());
        }
    }
}
