/*
 * A WPF user control that lets the user pick the numeric id of an asset of the kind named in
 * AssetType and stores it in AssetId. SelectAsset_OnClick starts GetAssetId, which gets the API
 * from the MainViewModel in the Ioc container and fetches the list for that kind. It turns each
 * entry into a pair of display text and id, and sets up an ItemSelectorWindow. If the user
 * confirms a choice, the chosen id is written back to AssetId. LimitByModuleIds narrows the script
 * and ESM plan lists, and CalledFrom filters the portal form list. Changing DisplayMode raises
 * PropertyChanged for the three layout flags, so bindings on them update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.Assets.Controls;

public partial class AssetIdPicker : INotifyPropertyChanged
{
    /// <summary>
    /// Defaults to Horizontal. The change callback is needed because the Use*Layout flags are plain
    /// computed properties, and WPF sends no notification for them when the dependency property
    /// changes.
    /// </summary>
    public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
        nameof(DisplayMode), typeof(DisplayModes), typeof(AssetIdPicker),
        new PropertyMetadata(DisplayModes.Horizontal, DisplayModeChangedCallback));

    public static readonly DependencyProperty AssetLabelProperty = DependencyProperty.Register(
        nameof(AssetLabel), typeof(string), typeof(AssetIdPicker), new PropertyMetadata(null));

    public static readonly DependencyProperty AssetTooltipProperty = DependencyProperty.Register(
        nameof(AssetTooltip), typeof(string), typeof(AssetIdPicker), new PropertyMetadata(null));

    /// <summary>
    /// Null means no asset has been chosen. Only GetAssetId writes it, after a confirmed selection.
    /// The registration has no BindsTwoWayByDefault flag, so a binding must ask for Mode=TwoWay to
    /// receive the picked id.
    /// </summary>
    public static readonly DependencyProperty AssetIdProperty = DependencyProperty.Register(
        nameof(AssetId), typeof(int?), typeof(AssetIdPicker), new PropertyMetadata(null));

    /// <summary>
    /// Trimmed and lower-cased, then matched against the case labels in GetAssetId. A value that
    /// matches no label leaves the item list empty, so no dialog is shown.
    /// </summary>
    public static readonly DependencyProperty AssetTypeProperty = DependencyProperty.Register(
        nameof(AssetType), typeof(string), typeof(AssetIdPicker), new PropertyMetadata(null));

    /// <summary>
    /// Comma-separated module ids parsed by GetAllowedModules. They only narrow the script and ESM
    /// plan lists; other asset kinds ignore them.
    /// </summary>
    public static readonly DependencyProperty LimitByModuleIdsProperty = DependencyProperty.Register(
        nameof(LimitByModuleIds), typeof(string), typeof(AssetIdPicker), new PropertyMetadata(null));

    /// <summary>
    /// Defaults to one star, so the label column takes a proportional share of the width.
    /// </summary>
    public static readonly DependencyProperty HorizontalLabelWidthProperty = DependencyProperty.Register(
        nameof(HorizontalLabelWidth), typeof(GridLength), typeof(AssetIdPicker),
        new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

    public static readonly DependencyProperty LabelFontWeightProperty = DependencyProperty.Register(
        nameof(LabelFontWeight), typeof(FontWeight), typeof(AssetIdPicker),
        new PropertyMetadata(FontWeights.SemiBold));

    /// <summary>
    /// Only the portal form case reads this, comparing it case-insensitively with "dmr" and
    /// "pagebuilder".
    /// </summary>
    public static readonly DependencyProperty CalledFromProperty = DependencyProperty.Register(
        nameof(CalledFrom), typeof(string), typeof(AssetIdPicker), new PropertyMetadata(null));

    /// <summary>
    /// Raises all three flags whatever the old and new values are, so every binding re-reads them.
    /// </summary>
    private static void DisplayModeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = (AssetIdPicker)d;
        self.OnPropertyChanged(nameof(UseStackedLayout));
        self.OnPropertyChanged(nameof(UseHorizontalLayout));
        self.OnPropertyChanged(nameof(UseOnlyPickerLayout));
    }

    public enum DisplayModes
    {
        Stacked,
        Horizontal,
        OnlyPicker
    }

    public DisplayModes DisplayMode
    {
        get => (DisplayModes)GetValue(DisplayModeProperty);
        set => SetValue(DisplayModeProperty, value);
    }

    /// <summary>
    /// For any defined enum value exactly one of these three flags is true.
    /// </summary>
    public bool UseStackedLayout => DisplayMode == DisplayModes.Stacked;
    public bool UseHorizontalLayout => DisplayMode == DisplayModes.Horizontal;
    public bool UseOnlyPickerLayout => DisplayMode == DisplayModes.OnlyPicker;

    public string AssetLabel
    {
        get => (string)GetValue(AssetLabelProperty);
        set => SetValue(AssetLabelProperty, value);
    }

    public string AssetTooltip
    {
        get => (string)GetValue(AssetTooltipProperty);
        set => SetValue(AssetTooltipProperty, value);
    }

    public int? AssetId
    {
        get => (int?)GetValue(AssetIdProperty);
        set => SetValue(AssetIdProperty, value);
    }

    public string AssetType
    {
        get => (string)GetValue(AssetTypeProperty);
        set => SetValue(AssetTypeProperty, value);
    }

    public string LimitByModuleIds
    {
        get => (string)GetValue(LimitByModuleIdsProperty);
        set => SetValue(LimitByModuleIdsProperty, value);
    }

    public GridLength HorizontalLabelWidth
    {
        get => (GridLength)GetValue(HorizontalLabelWidthProperty);
        set => SetValue(HorizontalLabelWidthProperty, value);
    }

    public FontWeight LabelFontWeight
    {
        get => (FontWeight)GetValue(LabelFontWeightProperty);
        set => SetValue(LabelFontWeightProperty, value);
    }

    public string CalledFrom
    {
        get => (string)GetValue(CalledFromProperty);
        set => SetValue(CalledFromProperty, value);
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name when no name is passed.
    /// </summary>
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the new value equals the current one under the type's
    /// default equality comparer. Otherwise it stores the value, notifies, and returns true.
    /// </summary>
    protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    public AssetIdPicker()
    {
        InitializeComponent();
    }

    private void SelectAsset_OnClick(object sender, EventArgs e)
    {
        // The task is not awaited, so the handler returns at once while the lists load and the
        // dialog opens later.
        GetAssetId().FireAndForgetSafeAsync();
    }

    private async Task GetAssetId()
    {
        // Without an asset kind there is nothing to look up, and AssetId stays as it is.
        if (string.IsNullOrWhiteSpace(AssetType))
        {
            return;
        }

        // If MainViewModel is not registered, or it has no Api, the method returns quietly and
        // nothing is shown.
        var vm = Ioc.Default.GetService<MainViewModel>();
        var api = vm?.Api;
        if (api == null)
        {
            return;
        }

        // Computed for every asset kind, though only the script and ESM plan cases read it.
        var allowedModules = GetAllowedModules();
        var itemSelector = new ItemSelectorWindow();
        // Key holds the display text and Value holds the id. The headers below bind their columns
        // by the names "Key" and "Value".
        var items = new List<KeyValuePair<string, int>>();

        List<ItemSelectorWindow.ItemSelectorHeader> headersId;

        // ToLower uses the current culture. Each case fills items and calls SetupDialog; an
        // unmatched kind falls through with no items.
        switch (AssetType.TrimSafe().ToLower())
        {
            case "portalpage":
                // Sorted by Label. A null label is shown as an empty string.
                var pages = (await api.Project.Portal.GetPortalPageListAsync()).OrderBy(x => x.Label).ToList();
                items.AddRange(pages.Select(rpt => new KeyValuePair<string, int>(rpt.Label ?? "", rpt.PageId)));
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("Portal Page", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("Page Id", "Value", typeof(int))
                };
                itemSelector.SetupDialog("Select Portal Page", "Select Portal Page", items, headersId, false, "Select", true);
                break;

            case "portalform":
                // Forms are ordered by the numeric ModuleId, not by the module name that appears
                // in the key.
                // Surveys are listed per module, so the lists of all the project's modules are joined.
                var surveys = (await Task.WhenAll(vm.ProjectConfig.Core.Keys.Select(api.Project.Surveys.GetListSurveyConfigAsync)))
                    .SelectMany(x => x ?? []).OrderBy(x => x.ModuleId).ThenBy(x => x.SurveyName).ToList();
                // The two CalledFrom rules below run before the key is built, so skipped surveys
                // never reach the list.
                foreach (var rpt in surveys)
                {
                    // From "dmr", new-item surveys are left out.
                    if (CalledFrom.TrimSafe().ToLower() == "dmr" && rpt.IsNewItemSurvey) continue;
                    // From "pagebuilder", a survey stays only if it is a new-item survey or
                    // belongs to UserMigrations. For example, a plain survey in UserMigrations is
                    // kept, but a plain survey in any other module is dropped.
                    if (CalledFrom.TrimSafe().ToLower() == "pagebuilder" && !rpt.IsNewItemSurvey && rpt.ModuleId != (int)ModuleType.UserMigrations) continue;

                    // Casting to ModuleType prints the enum member's name. An id with no matching
                    // member prints as its number, for example "42\Survey".
                    var key = $"{(ModuleType)rpt.ModuleId}\\{rpt.SurveyName}";
                    if (rpt.IsNewItemSurvey)
                    {
                        key = key + " (New Item Form)";
                    }
                    items.Add(new KeyValuePair<string, int>(key, rpt.SurveyId));
                }
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("Portal Form", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("Form  Id", "Value", typeof(int))
                };
                itemSelector.SetupDialog("Select Portal Form", "Select Portal Form", items, headersId, false, "Select", true);
                break;

            case "dmr":
                // Every data mining report is listed, sorted by module id and then by name.
                var dmrs = (await api.Reporting.AdminDataminingReportsListAsync())
                    .OrderBy(x => x.ModuleId).ThenBy(x => x.ReportName).ToList();
                items.AddRange(dmrs.Select(rpt => new KeyValuePair<string, int>($"{(ModuleType)rpt.ModuleId}\\{rpt.ReportName}", rpt.ReportId)));
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("DMR Report", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("DMR Id", "Value", typeof(int))
                };
                itemSelector.SetupDialog("Select Datamining Report", "Select Datamining Report", items, headersId, false, "Select", true);
                break;

            case "reportpage":
                // Unlike the dmr case, only reports that have a PortalWrapperId are offered.
                var reports = (await api.Reporting.AdminDataminingReportsListAsync()).Where(x => x.PortalWrapperId.HasValue).ToList();
                reports = reports.OrderBy(x => x.ModuleId).ThenBy(x => x.ReportName).ToList();
                items.AddRange(reports.Select(rpt => new KeyValuePair<string, int>($"{(ModuleType)rpt.ModuleId}\\{rpt.ReportName}", rpt.ReportId)));
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("DMR Report", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("DMR Id", "Value", typeof(int))
                };
                itemSelector.SetupDialog("Select Datamining Report", "Select Datamining Report", items, headersId, false, "Select", true);
                break;

            case "dashboard":
                // Only dashboards with a PortalWrapperId are listed, sorted by Title, with a null
                // title shown as empty.
                var dashboards = (await api.Dashboards.GetAllDashboardListAsync()).Where(x => x.PortalWrapperId.HasValue).ToList();
                dashboards = dashboards.OrderBy(x => x.Title).ToList();
                items.AddRange(dashboards.Select(i => new KeyValuePair<string, int>(i.Title ?? "", i.DashboardId)));
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("Dashboard Page", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("Dashboard Id", "Value", typeof(int))
                };
                itemSelector.SetupDialog("Select Dashboard", "Select Dashboard", items, headersId, false, "Select", true);
                break;

            case "execscript":
            case "script":
                // Only scripts with PermitGetUrlExec are kept, sorted by Name. The module filter
                // below keeps that order.
                var scripts = (await api.Project.Registry.GetRegistryScriptsAsync())
                    .Where(x => x.PermitGetUrlExec).OrderBy(x => x.Name).ToList();
                foreach (var rpt in scripts.Where(x => allowedModules.Contains(x.ModuleId)))
                {
                    items.Add(new KeyValuePair<string, int>($"{(ModuleType)rpt.ModuleId}\\{rpt.Name}", rpt.ScriptId));
                }
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("Script Name", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("Script Id", "Value", typeof(int))
                };
                itemSelector.SetupDialog("Select Script", "Select Script", items, headersId, false, "Select", true);
                break;

            case "esm":
            case "execesmplan":
                var plans = await api.Extensions.GetServicePlansListAsync();
                // Modules come in the dictionary's own enumeration order, and modules outside
                // allowedModules are skipped whole.
                foreach (var moduleId in plans.Keys)
                {
                    if (allowedModules.Contains(moduleId))
                    {
                        // Within a module, plans are sorted by name (Value) and listed with their
                        // id (Key).
                        var servicePlans = plans[moduleId].OrderBy(x => x.Value).ToList();
                        items.AddRange(servicePlans.Select(i => new KeyValuePair<string, int>($"{(ModuleType)moduleId}\\{i.Value}", i.Key)));
                    }
                }
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("ESM Plan", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("ESM Plan Id", "Value", typeof(int))
                };

                itemSelector.SetupDialog("Select ESM Plan", "Select ESM Plan", items, headersId, false, "Select", true);
                break;

            case "wrapper":
                // Sorted by Label. A null label is shown as an empty string.
                var wrappers = (await api.Project.Portal.GetPortalWrapperListAsync()).OrderBy(x => x.Label).ToList();
                items.AddRange(wrappers.Select(rpt => new KeyValuePair<string, int>(rpt.Label ?? "", rpt.WrapperId)));
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("Wrapper", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("Wrapper Id", "Value", typeof(int))
                };
                itemSelector.SetupDialog("Select Wrapper", "Select Wrapper", items, headersId, false, "Select", true);
                break;

            case "img":
            case "resourceimage":
                // Lists every attachment of the current project; only image extensions survive the
                // filter below.
                var images = await api.Project.ResourceFiles.GetAttachmentsAsync(api.ProjectId);
                var imageExtensions = new List<string> { ".jpg", ".jpeg", ".png", ".gif" };
                foreach (var rpt in images)
                {
                    // The text between brackets in the attachment's comment, if any, becomes a
                    // folder prefix. Without one, the key is just DisplayName, otherwise it is
                    // "folder\DisplayName".
                    var folder = StringExtensionMethods.GetTextBetweenBrackets(rpt.Comment);
                    folder = !string.IsNullOrWhiteSpace(folder) ? folder + "\\" + rpt.DisplayName : rpt.DisplayName;
                    // The extension is lower-cased before the check, so ".PNG" matches ".png". The
                    // value must include the leading dot to match.
                    if (imageExtensions.Contains(rpt.FileExtension.ToLowerSafe()))
                    {
                        items.Add(new KeyValuePair<string, int>(folder, rpt.AttachmentId));
                    }
                }
                // Sorting by the full key after filtering groups images from the same folder
                // together.
                items = items.OrderBy(x => x.Key).ToList();
                headersId = new List<ItemSelectorWindow.ItemSelectorHeader>
                {
                    new ItemSelectorWindow.ItemSelectorHeader("Image Name", "Key", typeof(string)),
                    new ItemSelectorWindow.ItemSelectorHeader("Image Id", "Value", typeof(int))
                };
                itemSelector.SetupDialog("Select Image", "Select Image", items, headersId, false, "Select", true);
                break;
        }

        // An unknown kind or an empty result returns here. The selector window was created but is
        // never shown, and AssetId is unchanged.
        if (items.Count <= 0) return;

        // ShowDialog blocks until the window closes. Only a true result, meaning the user
        // confirmed, goes on to update AssetId.
        var dialogResult = itemSelector.ShowDialog();
        if (dialogResult != true) return;

        // Reads the chosen pair back as the same KeyValuePair type that was passed in, then stores
        // its id.
        var id = itemSelector.SelectedItem<KeyValuePair<string, int>>();
        AssetId = id.Value;
    }

    /// <summary>
    /// Builds the set of module ids that the script and ESM plan cases filter against.
    /// </summary>
    private HashSet<int> GetAllowedModules()
    {
        // An empty or whitespace limit means no limit, so every id from ModuleTypeHelper is
        // allowed.
        if (string.IsNullOrWhiteSpace(LimitByModuleIds))
        {
            return ModuleTypeHelper.AllModuleIds().ToHashSet();
        }
        var allowedModules = new HashSet<int>();
        // int.TryParse allows surrounding spaces and skips entries that are not numbers. For
        // example, "3, x, 7" gives {3, 7}. If every entry is invalid the set is empty, no scripts
        // or plans pass, and the dialog never opens.
        foreach (var id in LimitByModuleIds.Split(','))
        {
            if (int.TryParse(id, out int moduleId))
            {
                allowedModules.Add(moduleId);
            }
        }
        return allowedModules;
    }
}
