namespace RalreLia.Shared.Project.Reporting.Support
{
    /// <summary>
    /// Asks the server to run a data-mining report and save the result as an Excel workbook.
    /// </summary>
    public class ExcelFromPowerShellRequest
    {
        public DataMiningReport Report { get; set; }
        public string HeaderFormat { get; set; }
        public string FileName { get; set; }
    }
}
