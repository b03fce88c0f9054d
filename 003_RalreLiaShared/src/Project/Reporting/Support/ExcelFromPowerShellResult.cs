namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// The workbook made from a report, or the reason it could not be made.
    /// </summary>
    public class ExcelFromPowerShellResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public string FileName { get; set; }
        public byte[] FileContent { get; set; }
    }
}
