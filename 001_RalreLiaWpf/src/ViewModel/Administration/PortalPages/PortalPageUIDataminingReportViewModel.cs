/*
 * Holds the settings for embedding a datamining report in a portal page. These cover which report,
 * how rows are limited and shown, and what data scope applies. It also implements
 * IPortalPageUIDataminingReportId. Scope starts on "ScopeOne", one of the ScopeOptions values, and
 * Compact starts true. Its label is built from the title.
 */
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

public class PortalPageUIDataminingReportViewModel : PortalPageUIElementBaseViewModel<PortalPageUIDataminingReport>, IPortalPageUIDataminingReportId
{

    private string _title;
    /// <summary>
    /// Nullable while no report has been chosen.
    /// </summary>
    private int? _reportId;
    private string _reportName;
    private bool _compact = true;
    /// <summary>
    /// Null here means no row limit value has been set.
    /// </summary>
    private int? _selectTopXRows;
    private bool _asJsTable;
    private bool _asJsFilterRow;
    private string _bootstrapStyle;
    private string _scope = "ScopeOne";
    private string _columns;
    private string _filter;

    public PortalPageUIDataminingReportViewModel(PortalPageUIDataminingReport? model = null) : base("Datamining Report", model) { }

    public string Title { get => _title; set => SetProperty(ref _title, value); }
    public int? ReportId { get => _reportId; set => SetProperty(ref _reportId, value); }
    public string ReportName { get => _reportName; set => SetProperty(ref _reportName, value); }
    public bool Compact { get => _compact; set => SetProperty(ref _compact, value); }
    public int? SelectTopXRows { get => _selectTopXRows; set => SetProperty(ref _selectTopXRows, value); }
    public bool AsJsTable { get => _asJsTable; set => SetProperty(ref _asJsTable, value); }
    public bool AsJsFilterRow { get => _asJsFilterRow; set => SetProperty(ref _asJsFilterRow, value); }
    public string BootstrapStyle { get => _bootstrapStyle; set => SetProperty(ref _bootstrapStyle, value); }
    public string Scope { get => _scope; set => SetProperty(ref _scope, value); }
    public string Columns { get => _columns; set => SetProperty(ref _columns, value); }
    public string Filter { get => _filter; set => SetProperty(ref _filter, value); }

    /// <summary>
    /// Rebuilt on every read. Keys are the descriptions shown to the user, and values are what
    /// Scope stores, for example "Reuse DMR cached on page" stores "ScopeCache".
    /// </summary>
    public Dictionary<string, string> ScopeOptions => new()
    {
        { "Results for only this User", "ScopeOne" },
        { "Original Data Source (Keep Filters)", "ScopeDmr" },
        { "Set Data Source to All (Keep filters)", "ScopeAll" },
        { "Set Data Source to All (No filters)", "ScopeAllNF" },
        { "Reuse DMR cached on page", "ScopeCache" },
    };

    protected override string CreateControlLabel()
    {
        // Shortens the same way as the other title-based labels: at most 25 characters, then
        // "...".
        return Title.TrimSafe()[..Math.Min(25, Title.TrimSafe().Length)] + "...";
    }
}
