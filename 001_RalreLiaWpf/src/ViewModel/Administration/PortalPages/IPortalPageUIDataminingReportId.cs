namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

/// <summary>
/// Some IPortalPageUIElementViewModel's have a reportId, which is the id of the dataminingreport the element is displaying in some way.
/// </summary>
public interface IPortalPageUIDataminingReportId
{
    /// <summary>
    /// The report datamining id
    /// </summary>
    int? ReportId { get; set; }
}
