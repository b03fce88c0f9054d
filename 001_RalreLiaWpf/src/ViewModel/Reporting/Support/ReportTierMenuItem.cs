/*
 * Describes one module entry of a reporting menu: a module id, a label, icon text and a bindable
 * visibility that starts Visible.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace RalreLia.Wpf.ViewModel.Reporting.Support;

public class ReportTierMenuItem : INotifyPropertyChanged
{
    private Visibility _visibility;

    public string Label { get; set; }
    public int ModuleId { get; set; }
    public string FontIcon { get; set; }

    /// <summary>
    /// Only Visibility raises PropertyChanged. Label, ModuleId and FontIcon are plain properties,
    /// so changing them after binding does not refresh the view.
    /// </summary>
    public Visibility Visibility
    {
        get => _visibility;
        set
        {
            _visibility = value;
            OnPropertyChanged();
        }
    }

    public ReportTierMenuItem(int moduleId, string label, string fontIcon)
    {
        ModuleId = moduleId;
        Label = label;
        FontIcon = fontIcon;
        Visibility = Visibility.Visible;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
