using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Settings;

namespace RalreLia.Wpf.Assets.Controls;

/// <summary>
/// The tree beside the registry grids: one branch each for PowerShell scripts, email templates
/// and UI buttons, a node per module under each branch and a node per category under each module.
/// Selecting a node filters the grids to that module or category.
/// </summary>
public class RegistryTreeView : ObservableObject
{
    public enum BranchType
    {
        PowerShell,
        Email,
        Button
    }

    /// <summary>
    /// A category node; also the base of the module and branch nodes.
    /// </summary>
    public class RegistryTreeItem : ObservableObject
    {
        private bool _isExpanded;

        public string Label { get; set; }
        public string Category { get; set; }

        /// <summary>
        /// The module node a category sits under; null on module and branch nodes.
        /// </summary>
        public RegistryTreeModule Parent { get; set; }

        /// <summary>
        /// Number of registry rows counted into this node.
        /// </summary>
        public int Count { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public virtual IEnumerable<RegistryTreeItem> Children => [];

        /// <summary>
        /// The module a new registry row created under this node belongs to.
        /// </summary>
        public virtual int GetModuleId() => Parent == null ? 0 : (int)Parent.ModuleType;
    }

    public class RegistryTreeModule : RegistryTreeItem
    {
        public ModuleType ModuleType { get; set; }
        public RegistryTreeTop ParentModule { get; set; }
        public ObservableCollection<RegistryTreeItem> Categories { get; } = new ObservableCollection<RegistryTreeItem>();

        public override IEnumerable<RegistryTreeItem> Children => Categories;
        public override int GetModuleId() => (int)ModuleType;
    }

    public class RegistryTreeTop : RegistryTreeItem
    {
        public RegistryTreeTop(BranchType branchType, string label, bool canManage)
        {
            BranchType = branchType;
            Label = label;
            CanManage = canManage;
        }

        public BranchType BranchType { get; }
        public bool CanManage { get; }
        public ObservableCollection<RegistryTreeModule> ModuleItems { get; } = new ObservableCollection<RegistryTreeModule>();

        public override IEnumerable<RegistryTreeItem> Children => ModuleItems;

        /// <summary>
        /// Counts one registry row into its module node, and into its category node when it has a
        /// category; missing nodes are created.
        /// </summary>
        public void AddItem(ModuleType module, string category)
        {
            var moduleItem = GetOrAddModule(module, module.ToString());
            moduleItem.Count++;
            if (string.IsNullOrWhiteSpace(category))
                return;

            var categoryItem = moduleItem.Categories.FirstOrDefault(x => x.Category == category);
            if (categoryItem == null)
            {
                categoryItem = new RegistryTreeItem { Label = category, Category = category, Parent = moduleItem };
                moduleItem.Categories.Add(categoryItem);
            }
            categoryItem.Count++;
        }

        internal RegistryTreeModule GetOrAddModule(ModuleType module, string label)
        {
            var moduleItem = ModuleItems.FirstOrDefault(x => x.ModuleType == module);
            if (moduleItem == null)
            {
                moduleItem = new RegistryTreeModule { ModuleType = module, Label = label, ParentModule = this };
                ModuleItems.Add(moduleItem);
            }
            return moduleItem;
        }
    }

    private object _selectedViewItem;
    private ObservableCollection<RegistryTreeTop> _branches = new ObservableCollection<RegistryTreeTop>();

    public RegistryTreeView(bool canManageScripts, bool canManageEmailTemplates, bool canManageButtons)
    {
        PowerShellScripts = new RegistryTreeTop(BranchType.PowerShell, "PowerShell Scripts", canManageScripts);
        EmailTemplates = new RegistryTreeTop(BranchType.Email, "Email Templates", canManageEmailTemplates);
        UIButtons = new RegistryTreeTop(BranchType.Button, "UI Buttons", canManageButtons);
    }

    public RegistryTreeTop PowerShellScripts { get; }
    public RegistryTreeTop EmailTemplates { get; }
    public RegistryTreeTop UIButtons { get; }

    /// <summary>
    /// The branches shown, as chosen by SetBranchVisibility.
    /// </summary>
    public ObservableCollection<RegistryTreeTop> Branches
    {
        get => _branches;
        private set => SetProperty(ref _branches, value);
    }

    public event EventHandler<RegistryTreeItem> SelectedItemChanged;

    public object SelectedViewItem
    {
        get => _selectedViewItem;
        set
        {
            SetProperty(ref _selectedViewItem, value);
            TriggerSelectedItemChanged();
        }
    }

    public void TriggerSelectedItemChanged()
    {
        SelectedItemChanged?.Invoke(this, _selectedViewItem as RegistryTreeItem);
    }

    /// <summary>
    /// Empties every branch and adds the module nodes rows can be added under: the given module,
    /// or with module 0 the project level and every module of the project.
    /// </summary>
    public void Reset(ProjectSettings projectConfig, int moduleId)
    {
        var modules = moduleId == 0 ? new[] { 0 }.Concat(projectConfig.Core.Keys.Where(x => x != 0)).ToList() : new List<int> { moduleId };
        foreach (var top in new[] { PowerShellScripts, EmailTemplates, UIButtons })
        {
            top.ModuleItems.Clear();
            foreach (var id in modules)
            {
                var label = id == 0 ? "RalreLia" : projectConfig.Core.TryGetValue(id, out var settings) ? settings.ModuleSettings.PluralName : ((ModuleType)id).ToString();
                top.GetOrAddModule((ModuleType)id, label);
            }
        }
    }

    /// <summary>
    /// Drops category nodes that no registry row was counted into.
    /// </summary>
    public void RemoveZeroCategories()
    {
        foreach (var module in new[] { PowerShellScripts, EmailTemplates, UIButtons }.SelectMany(x => x.ModuleItems))
        {
            foreach (var category in module.Categories.Where(x => x.Count == 0).ToList())
            {
                module.Categories.Remove(category);
            }
        }
    }

    /// <summary>
    /// Shows the branches named in view ("Scripts", "Emails", "Buttons", joined by '|') that the
    /// user may manage, expanded when the page belongs to one module.
    /// </summary>
    public void SetBranchVisibility(string view, ModuleType module)
    {
        var names = (view ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        var branches = new ObservableCollection<RegistryTreeTop>();
        if (names.Contains("Scripts") && PowerShellScripts.CanManage) branches.Add(PowerShellScripts);
        if (names.Contains("Emails") && EmailTemplates.CanManage) branches.Add(EmailTemplates);
        if (names.Contains("Buttons") && UIButtons.CanManage) branches.Add(UIButtons);
        foreach (var branch in branches)
        {
            branch.IsExpanded = module != ModuleType.RalreLia || branches.Count == 1;
        }
        SelectedViewItem = null;
        Branches = branches;
    }
}
