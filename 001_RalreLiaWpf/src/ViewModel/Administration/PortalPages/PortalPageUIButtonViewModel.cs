/*
 * Holds the editable settings of a portal page button along with the option lists a view can bind
 * to. Each options dictionary maps display text to the value stored in the matching property. The
 * string defaults of ButtonType, ButtonLinkTarget and Emphasis are values in those lists, so a new
 * button starts on valid choices. The button's own text also serves as its control label.
 */
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

public class PortalPageUIButtonViewModel : PortalPageUIElementBaseViewModel<PortalPageUIButton>
{
    private string _text = "Click Here";
    private string _buttonType = "PortalPage";
    private string _buttonLinkTarget = "_self";
    private string _target;
    private string _targetName;
    private string _emphasis = "Primary";
    private bool _asBlockButton = true;
    /// <summary>
    /// Starts true for every new button.
    /// </summary>
    private bool _returnToThisPage = true;
    private string _args1;
    private string _args2;
    private string _args3;


    public PortalPageUIButtonViewModel(PortalPageUIButton? button = null) : base("Button", button)
    {
    }

    public string Text { get => _text; set => SetProperty(ref _text, value); }
    public string ButtonType { get => _buttonType; set => SetProperty(ref _buttonType, value); }
    public string ButtonLinkTarget { get => _buttonLinkTarget; set => SetProperty(ref _buttonLinkTarget, value); }
    public string Target { get => _target; set => SetProperty(ref _target, value); }
    public string TargetName { get => _targetName; set => SetProperty(ref _targetName, value); }
    public string Emphasis { get => _emphasis; set => SetProperty(ref _emphasis, value); }
    public bool AsBlockButton { get => _asBlockButton; set => SetProperty(ref _asBlockButton, value); }
    public bool ReturnToThisPage { get => _returnToThisPage; set => SetProperty(ref _returnToThisPage, value); }
    /// <summary>
    /// Three free-form argument slots that start as null. Nothing in this class links them to a
    /// particular ButtonType.
    /// </summary>
    public string Args1 { get => _args1; set => SetProperty(ref _args1, value); }
    public string Args2 { get => _args2; set => SetProperty(ref _args2, value); }
    public string Args3 { get => _args3; set => SetProperty(ref _args3, value); }

    /// <summary>
    /// Being expression-bodied, this builds a new dictionary on every read. Keys are the text shown
    /// to the user, and values are what ButtonType stores, for example "Open Url" stores "Url".
    /// </summary>
    public Dictionary<string, string> ButtonTypeOptions => new()
    {
        { "Open Portal Page", "PortalPage" },
        { "Open Portal Form", "PortalForm" },
        { "Open Self-Schedule Page", "SelfSchedule" },
        { "Open DMR Report Page", "ReportPage" },
        { "Open Dashboard Page", "Dashboard" },
        { "Execute Script", "ExecScript" },
        { "Open Url", "Url" }
    };

    public Dictionary<string, string> EmphasisOptions => new()
    {
        { "None", "None" },
        { "Muted", "Muted" },
        { "Primary", "Primary" },
        { "Secondary", "Secondary" },
        { "Success", "Success" },
        { "Info", "Info" },
        { "Warning", "Warning" },
        { "Danger", "Danger" },
        { "Light", "Light" },
        { "Dark", "Dark" }
    };

    /// <summary>
    /// Maps to the values ButtonLinkTarget takes; "_self" is the default.
    /// </summary>
    public Dictionary<string, string> TargetOptions => new()
    {
        { "Open in same Tab", "_self" },
        { "Open in new Tab", "_blank" },
    };

    protected override string CreateControlLabel()
    {
        // The label follows Text with no trimming or shortening, unlike the title-based labels.
        return this.Text;
    }
}
