/*
 * Counters and logs for one import run, turned into a plain-text summary. A run creates the
 * report, which stamps StartTime, then bumps the counters and calls AddError as rows are
 * processed. It then assigns IsSuccess, which stamps EndTime. GetReport reads both times and all
 * counters, so it should come after IsSuccess is set. DeletedOrLocked is a set of ints, so an id
 * added twice counts once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RalreLia.Shared.Project.Import
{
    public class ImportDataReport
    {
        /// <summary>
        /// Backing field so the setter can also record the finish time.
        /// </summary>
        private bool _isSuccess;

        public bool IsSuccess
        {
            get { return _isSuccess; }
            // Every assignment, true or false, moves EndTime to now, so setting it again later
            // stretches the reported duration.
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
        public int ToCreateCount { get; set; }
        public int CreatedCount { get; set; }
        /// <summary>
        /// Set semantics: adding an id that is already present is ignored, and Count is what the
        /// report shows as Locked / Deleted.
        /// </summary>
        public HashSet<int> DeletedOrLocked { get; set; }

        public int UpdatableItemsFoundCount { get; set; }
        public int UpdatableItemsMadeCount { get; set; }

        public int DetailsTotalDataCount { get; set; }
        public int DetailsNotRequiredCount { get; set; }
        public int DetailsUpdatesMadeCount { get; set; }
        public int DetailsSkippedBlanksCount { get; set; }
        public int DetailsBadDataCount { get; set; }

        /// <summary>
        /// Field-level updates that need no further action: not required plus made plus blanks
        /// skipped, so bad data is left out. With 4, 10 and 2 it returns 16, shown as Field Updates
        /// Made.
        /// </summary>
        public int DetailsDelta()
        {
            return DetailsNotRequiredCount + DetailsUpdatesMadeCount + DetailsSkippedBlanksCount;
        }

        public int CustomFieldsTotalDataCount { get; set; }
        public int CustomFieldsSkippedBlanksCount { get; set; }
        public int CustomFieldsNotRequiredCount { get; set; }
        public int CustomFieldsUpdatesMadeCount { get; set; }
        public int CustomFieldsBadDataCount { get; set; }
        /// <summary>
        /// Same sum for custom form fields; bad data is again left out.
        /// </summary>
        public int CustomFieldsDelta()
        {
            return CustomFieldsNotRequiredCount + CustomFieldsUpdatesMadeCount + CustomFieldsSkippedBlanksCount;
        }

        public int ProcessMovedCount { get; set; }
        public int DependenciesAddedCount { get; set; }
        public int AttachmentsAddedCount { get; set; }
        public int AttachmentsPresentCount { get; set; }
        public int AttachmentsFileNotFoundCount { get; set; }
        public int DefectsAddedCount { get; set; }
        public int DefectSkippedCount { get; set; }
        public int ContactsAddedCount { get; set; }
        public int ContactsSkippedCount { get; set; }
        public int BlueprintsAddedCount { get; set; }
        public int BlueprintsSkippedCount { get; set; }
        public int NotesAddedCount { get; set; }
        public int NotesSkippedCount { get; set; }
        public int ArchivedCount { get; set; }
        public int UnArchivedCount { get; set; }
        public int DeployUnitsAddedCount { get; set; }
        public int DeployUnitsSlotsUpdatedCount { get; set; }
        public string ErrorMessage { get; set; }

        public List<string> InvalidDataLog { get; set; }

        /// <summary>
        /// Builds the summary from the counters. itemsLabel prefixes the item lines, so with the
        /// default empty label they start with a space, as in " found to Create: 3, Created: 2".
        /// Time Taken is EndTime minus StartTime in minutes to two places: a start of 10:00:00 and
        /// an end of 10:03:30 give 3.50.
        /// </summary>
        public string GetReport(bool includeErrorList, string itemsLabel = "")
        {
            var reportBuilder = new StringBuilder(
                $"Import Results for '{FileName}'\r\n" +
                $"Time Taken (min): {(EndTime - StartTime).TotalMinutes:0.00}\r\n\r\n" +

                $"================================\r\n" +
                $"Rows found in import: {RowsCount}\r\n" +

                $"{itemsLabel} found to Create: {ToCreateCount}, Created: {CreatedCount}\r\n" +
                $"{itemsLabel} found to Update: {UpdatableItemsFoundCount} in {RowsCount} rows\r\n" +
                $"================================\r\n\r\n" +

                $"{itemsLabel} Updated: {UpdatableItemsMadeCount}\r\n" +
                $"{itemsLabel} Field Updates Found: {DetailsTotalDataCount}\r\n" +
                $"{itemsLabel} Field Updates Made: {DetailsDelta()}\r\n" +
                $"================================\r\n" +

                $"  Updates Made: {DetailsUpdatesMadeCount}\r\n" +
                $"  Not Required: {DetailsNotRequiredCount}\r\n" +
                $"  Blanks Skipped: {DetailsSkippedBlanksCount}\r\n" +
                $"  Locked / Deleted: {DeletedOrLocked.Count}\r\n" +
                $"  Bad Data: {DetailsBadDataCount}\r\n" +
                $"================================\r\n\r\n" +

                $"Custom Form Updates Found: {CustomFieldsTotalDataCount}\r\n" +
                $"Custom Form Updates Made: {CustomFieldsDelta()}\r\n" +
                $"================================\r\n" +
                $"  Updates Made: {CustomFieldsUpdatesMadeCount}\r\n" +
                $"  Not Required: {CustomFieldsNotRequiredCount}\r\n" +
                $"  Blanks Skipped: {CustomFieldsSkippedBlanksCount}\r\n" +
                $"  Bad Data: {CustomFieldsBadDataCount}\r\n" +

                $"================================\r\n\r\n" +
                $"---------- MISC Updates ----------\r\n" +
                $"Moved to Process: {ProcessMovedCount}\r\n" +
                $"Added to Deploy Units: {DeployUnitsAddedCount}\r\n" +
                $"Deploy Units Slots Update: {DeployUnitsSlotsUpdatedCount}\r\n" +
                $"Archived: {ArchivedCount} | Unarchived: {UnArchivedCount}\r\n" +
                $"Defects : Added: {DefectsAddedCount} | Skipped: {DefectSkippedCount}\r\n" +
                $"Contacts : Added: {ContactsAddedCount} | Skipped: {ContactsSkippedCount}\r\n" +
                $"Blueprints: Added: {BlueprintsAddedCount} | Skipped: {BlueprintsSkippedCount}\r\n" +
                $"Notes: Added: {NotesAddedCount} | Skipped: {NotesSkippedCount}\r\n" +
                $"================================\r\n\r\n");

            // Appends the row errors and then the locked or deleted ids, each joined by
            // Environment.NewLine; an empty log still leaves both headings in place.
            if (includeErrorList)
            {
                reportBuilder.Append(
                    $"Errors:\r\n" +
                    string.Join(Environment.NewLine, InvalidDataLog) +
                    $"\r\nLocked/Deleted:\r\n" +
                    string.Join(Environment.NewLine, DeletedOrLocked));
            }

            var report = reportBuilder.ToString();
            // Trim drops the trailing blank lines the summary ends with when no error list is
            // appended.
            return report.Trim();
        }

        /// <summary>
        /// Entries read like "Row: 7 Error: Missing title"; rowIndex is written as given, with no
        /// offset.
        /// </summary>
        public void AddError(int rowIndex, string message)
        {
            InvalidDataLog.Add($"Row: {rowIndex} Error: {message}");
        }

        /// <summary>
        /// Collections start empty so counting and logging need no null checks; FileName stays
        /// null, so the report title shows empty quotes.
        /// </summary>
        public ImportDataReport()
        {
            InvalidDataLog = new List<string>();
            DeletedOrLocked = new HashSet<int>();
            StartTime = DateTime.Now;
        }

        /// <summary>
        /// Keeps only the file name from the path, so "imports/apps.csv" becomes "apps.csv".
        /// </summary>
        public ImportDataReport(string filePath)
        {
            InvalidDataLog = new List<string>();
            DeletedOrLocked = new HashSet<int>();
            FileName = Path.GetFileName(filePath);
            StartTime = DateTime.Now;
        }
    }
}
