/*
 * Models a top tab node in the check tree, which holds sections that in turn hold fields. Setting
 * CheckState to On or Off copies that value to each section, and each section's setter repeats it
 * for its own fields, so one assignment here reaches the whole subtree. Indeterminate changes only
 * the tab itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using JetBrains.Annotations;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;


// See: https://github.com/telerik/xaml-treeview-extensions/tree/master/TreeViewCheckBox/TreeViewCheckBox

// ReSharper disable once CheckNamespace
namespace RalreLia.Wpf.ViewModel.Reporting.Support;

public class ReportTierCustomTab : ICustomFieldsSelectors, INotifyPropertyChanged
{
    private bool _isSelectable;
    private ToggleState _checkState;
    private bool _isExpanded;

    public string Label { get; set; }

    public bool IsCheckable
    {
        get => _isSelectable;
        set
        {
            _isSelectable = value;
            OnPropertyChanged();
        }
    }

    public ToggleState CheckState
    {
        get => _checkState;
        set
        {
            _checkState = IsCheckable ? value : ToggleState.Off; //if we are not selectable then always show not checked!
            OnPropertyChanged();

            // CustomSections can still be null because it has a public setter. The constructor
            // never sets CheckState, so no cascade runs during construction.
            if (_checkState == ToggleState.On && CustomSections != null)
            {
                foreach (var child in CustomSections)
                {
                    child.CheckState = ToggleState.On;
                }
            }

            if (_checkState == ToggleState.Off && CustomSections != null)
            {
                foreach (var child in CustomSections)
                {
                    child.CheckState = ToggleState.Off;
                }
            }
        }
    }
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            _isExpanded = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<ReportTierCustomSection> CustomSections { get; set; }

    public ReportTierCustomTab(string label)
    {
        Label = label;
        // Tabs start checkable and expanded, unlike sections, which start collapsed. CheckState is
        // never assigned here, so it keeps the enum default, Off.
        IsCheckable = true;
        IsExpanded = true;
        CustomSections = new ObservableCollection<ReportTierCustomSection>();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
