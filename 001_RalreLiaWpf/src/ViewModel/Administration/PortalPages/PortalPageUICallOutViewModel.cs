/*
 * Holds the title, text, display style and emphasis of an alert or call-out element, plus the
 * option lists for the last two. The primary constructor passes an optional model and the name
 * "Alert or Call out" to the base.
 */
using System;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages;

internal class PortalPageUICallOutViewModel(PortalPageUIAlertOrCallOut model = null) : PortalPageUIElementBaseViewModel<PortalPageUIAlertOrCallOut>("Alert or Call out", model)
{
    private string _title;
    private string _text;
    private string _displayAs = "Alert";
    private string _emphasis = "Primary";

    /// <summary>
    /// Built once per instance because it is an auto-property initializer, whereas EmphasisOptions
    /// creates a new dictionary on each read.
    /// </summary>
    public Dictionary<string, string> DisplayAsOptions { get; } = new()
    {
        { "Call out", "Callout" },
        { "Alert", "Alert" },
    };

    public string Title { get => _title; set => this.SetProperty(ref _title, value); }
    public string Text { get => _text; set => this.SetProperty(ref _text, value); }
    public string DisplayAs { get => _displayAs; set => this.SetProperty(ref _displayAs, value); }
    public string Emphasis { get => _emphasis; set => this.SetProperty(ref _emphasis, value); }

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


    protected override string CreateControlLabel()
    {
        // Takes at most 25 characters of Title.TrimSafe() and always adds "...". A 40-character
        // result keeps 25 characters, while a 10-character one keeps all 10 for a 13-character
        // label.
        return Title.TrimSafe()[..Math.Min(25, Title.TrimSafe().Length)] + "...";
    }
}
