using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.View.Bespoke;

/// <summary>
/// Details of one bespoke item, in a grid page tab or a window of its own.
/// </summary>
public class BespokeDetailsView : ModuleDetailsView
{
    public BespokeDetailsView() : this(true)
    {
    }

    /// <param name="showTitleBox">False in a grid page tab, whose header already names the item.</param>
    public BespokeDetailsView(bool showTitleBox) : base(ModuleType.BespokeModule, showTitleBox)
    {
    }
}
