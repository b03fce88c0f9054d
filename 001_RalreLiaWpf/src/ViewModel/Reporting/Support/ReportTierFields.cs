/*
 * Holds one standard report field as a flat checkable row with bindable visibility and history
 * flags. The visibility given at construction is kept as a fixed baseline. ShowAll recomputes
 * visibility from that baseline and the caller's flags, then derives history visibility from the
 * result.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace
namespace RalreLia.Wpf.ViewModel.Reporting.Support;

public class ReportTierFields : INotifyPropertyChanged
{
    private bool _isChecked;
    /// <summary>
    /// Set only in the constructor, this is the baseline ShowAll falls back to when showAll is
    /// false.
    /// </summary>
    private readonly bool _origIsVisible;
    private bool _isVisible;
    private bool _isHistoryVisible;
    private bool _isHistoryChecked;

    public string Label { get; set; }
    public string InternalName { get; set; }
    public string? Tooltip { get; set; }

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            OnPropertyChanged();
        }
    }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            OnPropertyChanged();
        }
    }
    public bool IsHistoryVisible
    {
        get => _isHistoryVisible;
        set
        {
            _isHistoryVisible = value;
            OnPropertyChanged();
        }
    }
    public bool IsHistoryChecked
    {
        get => _isHistoryChecked;
        set
        {
            _isHistoryChecked = value;
            OnPropertyChanged();
        }
    }

    public void ShowAll(bool showAll, bool showHistory)
    {
        // Example: a field built hidden becomes visible on ShowAll(true, x) and hidden again on
        // ShowAll(false, x), because the baseline never changes. IsChecked is not cleared when the
        // row hides.
        IsVisible = showAll || _origIsVisible;
        IsHistoryVisible = showHistory && IsVisible; 
    }

    public ReportTierFields(string label, string internalName, bool isVisible, string? tooltip = null)
    {
        Label = label;
        InternalName = internalName;
        Tooltip = tooltip;
        IsVisible = isVisible;
        _origIsVisible = isVisible;  //store original
    }

    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
