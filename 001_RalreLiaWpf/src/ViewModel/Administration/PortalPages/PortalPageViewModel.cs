using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

/// <summary>
/// One portal page in the page designer: the page record, its design rows as view models, and the
/// row and element palettes the designer drags from.
/// </summary>
public class PortalPageViewModel : ObservableObject
{
    public PortalPageViewModel(PortalPage page, List<PortalWrapper> wrappers)
    {
        Page = page;
        Wrappers = wrappers ?? new List<PortalWrapper>();
        var design = PortalPageDesignTools.Deserialize(page.BodyDesignObjectJson);
        Rows = new ObservableCollection<PortalPageDesignRowViewModel>(design.Rows.Select(r => new PortalPageDesignRowViewModel(r)));
    }

    public PortalPage Page { get; }

    public List<PortalWrapper> Wrappers { get; }

    /// <summary>
    /// The rows of the page body, top to bottom.
    /// </summary>
    public ObservableCollection<PortalPageDesignRowViewModel> Rows { get; }

    /// <summary>
    /// Empty rows of one to six columns to drag onto the page.
    /// </summary>
    public List<PortalPageDesignRowViewModel> AvailableRows { get; } =
        Enumerable.Range(1, 6).Select(n => new PortalPageDesignRowViewModel(n)).ToList();

    /// <summary>
    /// One of each page element to drag into a cell.
    /// </summary>
    public List<IPortalPageUIElementViewModel<IPortalPageUIElement>> AvailableElements { get; } =
        PortalPageDesignTools.ControlList().Select(NewElementViewModel).Where(x => x != null).ToList();

    /// <summary>
    /// Writes the designed rows into the page's design JSON, ready to save or turn into HTML.
    /// </summary>
    public void ApplyDesign()
    {
        var design = new PortalPageDesign();
        foreach (var row in Rows)
        {
            design.Rows.Add(row.CreateModel());
        }
        Page.BodyDesignObjectJson = PortalPageDesignTools.Serialize(design);
    }

    private static IPortalPageUIElementViewModel<IPortalPageUIElement> NewElementViewModel(IPortalPageUIElement model)
    {
        return model switch
        {
            PortalPageUIText m => new PortalPageUITextViewModel(m),
            PortalPageUIButton m => new PortalPageUIButtonViewModel(m),
            PortalPageUIImage m => new PortalPageUIImageViewModel(m),
            PortalPageUIAlertOrCallOut m => new PortalPageUICallOutViewModel(m),
            PortalPageUICard m => new PortalPageUICardViewModel(m),
            PortalPageUILine m => new PortalPageUILineViewModel(m),
            PortalPageUIDataminingReport m => new PortalPageUIDataminingReportViewModel(m),
            PortalPageUIPieBarChart m => new PortalPageUIPieBarChartViewModel(m),
            _ => null
        };
    }
}
