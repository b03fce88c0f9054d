using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Portal;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Administration.Controls;
using RalreLia.Wpf.ViewModel.Administration.PortalPages;

namespace RalreLia.Wpf.ViewModel.Administration;

/// <summary>
/// The Portal Settings page: wrappers, pages, blocks and auth rules of the project's web portal as
/// one navigation tree, and the page, wrapper or auth rule open beside it.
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
    private PortalBlockLists _blocks = new PortalBlockLists();
    private PortalConfigNavItem _selectedNavItem;
    private object _editedItem;

    public PortalConfigModel(RalreLia.Api.Api api, ProjectSettings projectConfig)
    {
        _api = api;
        NewPageCommand = new RelayCommand(NewPage);
        NewBlockCommand = new RelayCommand<PortalBlockTypes>(NewBlock);
        DeletePageCommand = new RelayCommand(DeletePage);
        SaveCommand = new RelayCommand(() => SaveTask().FireAndForgetAsync(IsBusy, "Saving Portal Config"));
    }

    public ObservableIsBusy IsBusy { get; } = new ObservableIsBusy();

    public ObservableCollection<PortalConfigNavItem> NavItems
    {
        get => _navItems;
        set => SetProperty(ref _navItems, value);
    }

    /// <summary>
    /// The blocks of every type, with the auth rules, that a wrapper can use.
    /// </summary>
    public PortalBlockLists Blocks
    {
        get => _blocks;
        set => SetProperty(ref _blocks, value);
    }

    /// <summary>
    /// Selecting a page, wrapper or auth rule node loads it to edit; a block node opens the block
    /// editor.
    /// </summary>
    public PortalConfigNavItem SelectedNavItem
    {
        get => _selectedNavItem;
        set
        {
            SetProperty(ref _selectedNavItem, value);
            switch (value?.Item)
            {
                case PortalPage page:
                    Edit(LoadPageTask(page.PageId));
                    break;
                case PortalWrapper wrapper:
                    Edit(_api.Project.Portal.GetPortalWrapperAsync(wrapper.WrapperId));
                    break;
                case PortalAuthRule rule:
                    Edit(_api.Project.Portal.GetPortalAuthRuleAsync(rule.AuthRuleId));
                    break;
                case PortalBlock block:
                    EditBlock(block);
                    break;
            }
        }
    }

    /// <summary>
    /// The page (in the page designer), wrapper or auth rule being edited.
    /// </summary>
    public object EditedItem
    {
        get => _editedItem;
        set => SetProperty(ref _editedItem, value);
    }

    public RelayCommand NewPageCommand { get; }

    /// <summary>
    /// Opens the block editor on a new block of the given type; AuthRule opens a new auth rule.
    /// </summary>
    public RelayCommand<PortalBlockTypes> NewBlockCommand { get; }

    public RelayCommand DeletePageCommand { get; }

    /// <summary>
    /// Saves the page, wrapper or auth rule being edited and reloads the tree.
    /// </summary>
    public RelayCommand SaveCommand { get; }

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
        blockLists.AuthRules = rules;
        Blocks = blockLists;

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

    /// <summary>
    /// Shows the page, wrapper or auth rule once it has loaded.
    /// </summary>
    private void Edit<T>(Task<T> load)
    {
        EditTask(load).FireAndForgetAsync(IsBusy, "Getting Portal Config");
    }

    private async Task EditTask<T>(Task<T> load)
    {
        EditedItem = await load;
    }

    private async Task<PortalPageViewModel> LoadPageTask(int pageId)
    {
        var page = await _api.Project.Portal.GetPortalPageAsync(pageId);
        return page == null ? null : new PortalPageViewModel(page, _wrappers);
    }

    /// <summary>
    /// A new page is named first and then opened in the designer; it is stored by Save.
    /// </summary>
    private void NewPage()
    {
        if (GetInputWindow.TryGetInput("New Portal Page", "Page Name", "", false, "", null, out var label))
            EditedItem = new PortalPageViewModel(new PortalPage { Label = label.TrimSafe() }, _wrappers);
    }

    private void NewBlock(PortalBlockTypes blockType)
    {
        if (blockType == PortalBlockTypes.AuthRule)
            EditedItem = new PortalAuthRule();
        else
            EditBlock(new PortalBlock(blockType));
    }

    private void DeletePage()
    {
        if (EditedItem is PortalPageViewModel page && ConfirmWindow.ShowDelete("Delete Portal Page", $"Delete '{page.Page.Label}'", "Delete"))
            DeletePageTask(page.Page.PageId).FireAndForgetAsync(IsBusy, "Deleting Portal Page");
    }

    private async Task DeletePageTask(int pageId)
    {
        WeakReferenceMessenger.Default.Send(await _api.Project.Portal.DeletePortalPageAsync(pageId));
        EditedItem = null;
        await ReloadAllTask();
    }

    /// <summary>
    /// The server's InstanceId is the saved item's id, also for a new one.
    /// </summary>
    private async Task SaveTask()
    {
        MsMessage response;
        switch (EditedItem)
        {
            case PortalPageViewModel page:
                // The designed rows are written into the page before sending.
                page.ApplyDesign();
                response = await _api.Project.Portal.SavePortalPageAsync(page.Page);
                page.Page.PageId = response.InstanceId;
                break;
            case PortalWrapper wrapper:
                response = await _api.Project.Portal.SavePortalWrapperAsync(wrapper);
                break;
            case PortalAuthRule rule:
                response = await _api.Project.Portal.SavePortalAuthRuleAsync(rule);
                rule.AuthRuleId = response.InstanceId;
                break;
            default:
                return;
        }

        WeakReferenceMessenger.Default.Send(response);
        await ReloadAllTask();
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
