using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Portal;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Administration.Controls;
using RalreLia.Wpf.ViewModel.Administration.PortalPages;

namespace RalreLia.Wpf.ViewModel.Administration;

/// <summary>
/// The Portal Settings page: wrappers, pages, blocks and auth rules of the project's web portal as
/// one navigation tree, and the page open in the page designer.
/// </summary>
public class PortalConfigModel : ObservableObject
{
    /// <summary>
    /// One node of the portal navigation tree. WrapperId is the wrapper the node belongs to, so the
    /// tree can be filtered to one wrapper.
    /// </summary>
    public class PortalConfigNavItem : ObservableObject
    {
        private bool _isExpanded;

        public string Label { get; set; }
        public int WrapperId { get; set; }
        public object Item { get; set; }
        public ObservableCollection<PortalConfigNavItem> Children { get; } = new ObservableCollection<PortalConfigNavItem>();

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }
    }

    private readonly RalreLia.Api.Api _api;
    private ObservableCollection<PortalConfigNavItem> _navItems = new ObservableCollection<PortalConfigNavItem>();
    private List<PortalWrapper> _wrappers = new List<PortalWrapper>();
    private PortalConfigNavItem _selectedNavItem;
    private PortalPageViewModel _selectedPage;

    public PortalConfigModel(RalreLia.Api.Api api, ProjectSettings projectConfig)
    {
        _api = api;
    }

    public ObservableIsBusy IsBusy { get; } = new ObservableIsBusy();

    public ObservableCollection<PortalConfigNavItem> NavItems
    {
        get => _navItems;
        set => SetProperty(ref _navItems, value);
    }

    /// <summary>
    /// Selecting a page node loads that page into the designer; a block node opens the block
    /// editor.
    /// </summary>
    public PortalConfigNavItem SelectedNavItem
    {
        get => _selectedNavItem;
        set
        {
            SetProperty(ref _selectedNavItem, value);
            if (value?.Item is PortalPage page)
            {
                LoadPageTask(page.PageId).FireAndForgetAsync(IsBusy, "Getting Portal Page");
            }
            else if (value?.Item is PortalBlock block)
            {
                EditBlock(block);
            }
        }
    }

    public PortalPageViewModel SelectedPage
    {
        get => _selectedPage;
        set => SetProperty(ref _selectedPage, value);
    }

    /// <summary>
    /// Fetches every list of the portal again and rebuilds the tree.
    /// </summary>
    public void ReloadAll()
    {
        ReloadAllTask().FireAndForgetAsync(IsBusy, "Getting Portal Config");
    }

    private async Task ReloadAllTask()
    {
        _wrappers = await _api.Project.Portal.GetPortalWrapperListAsync();
        var pages = await _api.Project.Portal.GetPortalPageListAsync();
        var blockLists = await _api.Project.Portal.GetPortalBlocksListAsync();
        var rules = await _api.Project.Portal.GetPortalAuthRuleListAsync();

        var navItems = new ObservableCollection<PortalConfigNavItem>();
        foreach (var wrapper in _wrappers)
        {
            var wrapperItem = new PortalConfigNavItem { Label = wrapper.UiLabel, WrapperId = wrapper.WrapperId, Item = wrapper };
            foreach (var page in pages.Where(p => p.PortalWrapperId == wrapper.WrapperId))
            {
                wrapperItem.Children.Add(new PortalConfigNavItem { Label = page.UiLabel, WrapperId = wrapper.WrapperId, Item = page });
            }
            navItems.Add(wrapperItem);
        }

        // Pages without a wrapper of this project are listed on their own.
        var unwrapped = new PortalConfigNavItem { Label = "Pages without Wrapper" };
        foreach (var page in pages.Where(p => _wrappers.All(w => w.WrapperId != p.PortalWrapperId)))
        {
            unwrapped.Children.Add(new PortalConfigNavItem { Label = page.UiLabel, Item = page });
        }
        navItems.Add(unwrapped);

        var authRules = new PortalConfigNavItem { Label = "Auth Rules" };
        foreach (var rule in rules)
        {
            authRules.Children.Add(new PortalConfigNavItem { Label = rule.Label, Item = rule });
        }
        navItems.Add(authRules);

        var blocks = new PortalConfigNavItem { Label = "Blocks" };
        foreach (var block in blockLists.BannerBlocks.Concat(blockLists.NavBarBlocks).Concat(blockLists.CssBlocks)
                     .Concat(blockLists.JsBlocks).Concat(blockLists.HtmlHeadBlocks).Concat(blockLists.FooterBlocks))
        {
            blocks.Children.Add(new PortalConfigNavItem { Label = block.Label, Item = block });
        }
        navItems.Add(blocks);

        NavItems = navItems;
    }

    /// <summary>
    /// The editor saves or deletes the block itself; the tree is reloaded when it closes with
    /// either.
    /// </summary>
    private void EditBlock(PortalBlock block)
    {
        var editor = new PortalBlockEditorWindow(_api);
        editor.Init(block.BlockId, (PortalBlockTypes)block.BlockType, "");
        if (editor.ShowDialog() == true)
        {
            ReloadAll();
        }
    }

    private async Task LoadPageTask(int pageId)
    {
        var page = await _api.Project.Portal.GetPortalPageAsync(pageId);
        SelectedPage = page == null ? null : new PortalPageViewModel(page, _wrappers);
    }
}

public static class PortalConfigNavItemExtensions
{
    /// <summary>
    /// The nodes and all their descendants, parents before children.
    /// </summary>
    public static IEnumerable<PortalConfigModel.PortalConfigNavItem> Flatten(this IEnumerable<PortalConfigModel.PortalConfigNavItem> items)
    {
        foreach (var item in items)
        {
            yield return item;
            foreach (var child in item.Children.Flatten())
            {
                yield return child;
            }
        }
    }
}
