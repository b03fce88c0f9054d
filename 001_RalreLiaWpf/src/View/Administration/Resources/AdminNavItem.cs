using System.Collections.ObjectModel;
using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.View.Administration.Resources;

/// <summary>
/// One entry of the administration navigation tree. Page names the settings page the entry opens,
/// ModuleId (and AltId for custom forms) the data that page edits.
/// </summary>
public class AdminNavItem
{
    public AdminNavItem(string title, string category, int orderBy, string page, int moduleId, string icon, string description = "")
    {
        Title = title;
        Category = category;
        OrderBy = orderBy;
        Page = page;
        ModuleId = moduleId;
        Icon = icon;
        Description = description;
    }

    public string Title { get; set; }
    public string Category { get; set; }
    public int OrderBy { get; set; }
    public string Page { get; set; }
    public int ModuleId { get; set; }
    public string Icon { get; set; }
    public string Description { get; set; }

    /// <summary>
    /// Second id of the page, e.g. the custom form id of a "CustomForms" entry.
    /// </summary>
    public int AltId { get; set; }

    /// <summary>
    /// Free text handed to the page, e.g. the registry areas "Scripts|Emails|Buttons".
    /// </summary>
    public string Tag { get; set; }

    public string HelpTopicId { get; set; }
    public bool IsHelpIconVisible { get; set; } = true;

    public ModuleType ModuleType => (ModuleType)ModuleId;

    public ObservableCollection<AdminNavItem> Children { get; } = new ObservableCollection<AdminNavItem>();
}
