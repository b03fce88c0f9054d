using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

/// <summary>
/// Editor state for a pie or bar chart element of a portal page, drawn from a data-mining report
/// picked by ReportId and ReportName.
/// </summary>
public class PortalPageUIPieBarChartViewModel : PortalPageUIElementBaseViewModel<PortalPageUIPieBarChart>, IPortalPageUIDataminingReportId
{
    private string _title;
    private string _titlePosition;
    /// <summary>
    /// The model renders nothing without a chart type, so a new chart starts as a pie.
    /// </summary>
    private string _chartType = "pie";
    private string _categoryColumn;
    private string _valueColumn;
    private string _colourColumn;
    private string _valueGroupBy;
    private int? _selectTopXRows;
    private bool _legendVisible;
    private bool _labelsVisible;
    private string _labelsBackground;
    private string _labelsTemplate;
    private bool _tooltipsVisible;
    private string _tooltipsTemplate;
    private int? _reportId;
    private string _reportName;
    /// <summary>
    /// Like the chart type, the scope starts with a value rather than null.
    /// </summary>
    private string _scope = "ScopeOne";
    private string _filter;

    /// <summary>
    /// Without a model, the element starts from the field defaults above.
    /// </summary>
    public PortalPageUIPieBarChartViewModel(PortalPageUIPieBarChart model = null) : base("Pie / Bar Chart", model) { }

    public string Title { get => _title; set => SetProperty(ref _title, value); }
    public string TitlePosition { get => _titlePosition; set => SetProperty(ref _titlePosition, value); }
    public string ChartType { get => _chartType; set => SetProperty(ref _chartType, value); }
    public string CategoryColumn { get => _categoryColumn; set => SetProperty(ref _categoryColumn, value); }
    public string ValueColumn { get => _valueColumn; set => SetProperty(ref _valueColumn, value); }
    public string ColourColumn { get => _colourColumn; set => SetProperty(ref _colourColumn, value); }
    public string ValueGroupBy { get => _valueGroupBy; set => SetProperty(ref _valueGroupBy, value); }
    public int? SelectTopXRows { get => _selectTopXRows; set => SetProperty(ref _selectTopXRows, value); }
    public bool LegendVisible { get => _legendVisible; set => SetProperty(ref _legendVisible, value); }
    public bool LabelsVisible { get => _labelsVisible; set => SetProperty(ref _labelsVisible, value); }
    public string LabelsBackground { get => _labelsBackground; set => SetProperty(ref _labelsBackground, value); }
    public string LabelsTemplate { get => _labelsTemplate; set => SetProperty(ref _labelsTemplate, value); }
    public bool TooltipsVisible { get => _tooltipsVisible; set => SetProperty(ref _tooltipsVisible, value); }
    public string TooltipsTemplate { get => _tooltipsTemplate; set => SetProperty(ref _tooltipsTemplate, value); }
    public int? ReportId { get => _reportId; set => SetProperty(ref _reportId, value); }
    public string ReportName { get => _reportName; set => SetProperty(ref _reportName, value); }
    public string Scope { get => _scope; set => SetProperty(ref _scope, value); }
    public string Filter { get => _filter; set => SetProperty(ref _filter, value); }

    protected override string CreateControlLabel()
    {
        // The label is the trimmed title cut to at most 25 characters, always followed by "...". A
        // 30-character title gives its first 25 characters plus "...", and "Sales" gives
        // "Sales...". Both TrimSafe calls must return the same string for the slice to stay in
        // range.
        return Title.TrimSafe()[..Math.Min(25, Title.TrimSafe().Length)] + "...";
    }
}
