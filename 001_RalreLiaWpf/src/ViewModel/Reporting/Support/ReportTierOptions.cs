/*
 * Represents one report option as a checkable row, pairing a display label and optional tooltip
 * with an ApiKeyword string. Each option starts unchecked and visible, and only IsChecked and
 * IsVisible raise PropertyChanged.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using System.Runtime.CompilerServices;
using System.Windows;

// ReSharper disable once CheckNamespace
namespace RalreLia.Wpf.ViewModel.Reporting.Support;

public class ReportTierOptions : INotifyPropertyChanged
{
    private Visibility _isVisible;
    private bool _isChecked;
    public string Label { get; set; }

    public string ApiKeyword { get; set; }
    public string? Tooltip { get; set; }

    /// <summary>
    /// Unlike ReportTierFields, visibility here is a WPF Visibility value rather than a bool, so it
    /// can bind straight to an element's Visibility.
    /// </summary>
    public Visibility IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            OnPropertyChanged();
        }
    }

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            OnPropertyChanged();
        }
    }

    public ReportTierOptions(String label, String apiKeyword, string? tooltip)
    {
        Label = label;
        ApiKeyword = apiKeyword;
        IsChecked = false;
        IsVisible = Visibility.Visible;
        Tooltip = tooltip;
    }
    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
