using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.View.Applications;

/// <summary>
/// Details of one application item, in a grid page tab or a window of its own.
/// </summary>
public class ApplicationDetailsView : ModuleDetailsView
{
    public ApplicationDetailsView() : this(true)
    {
    }

    /// <param name="showTitleBox">False in a grid page tab, whose header already names the item.</param>
    public ApplicationDetailsView(bool showTitleBox) : base(ModuleType.Applications, showTitleBox)
    {
    }
}
