using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.View.Defects;

/// <summary>
/// Details of one defect item, in a grid page tab or a window of its own.
/// </summary>
public class DefectDetailsView : ModuleDetailsView
{
    public DefectDetailsView() : this(true)
    {
    }

    /// <param name="showTitleBox">False in a grid page tab, whose header already names the item.</param>
    public DefectDetailsView(bool showTitleBox) : base(ModuleType.Defects, showTitleBox)
    {
    }
}
