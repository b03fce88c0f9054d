/*
 * Models one section node in the check tree, which holds its child fields and pushes its check
 * state down to them. Setting CheckState to On or Off sets every child to the same value. Each
 * child's own setter then turns On into Off where that child is not checkable, so a checked
 * section can hold unchecked children. Indeterminate is stored without touching the children.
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

public class ReportTierCustomSection : ICustomFieldsSelectors, INotifyPropertyChanged
{
    private bool _isSelectable;
    private ToggleState _checkState;
    private bool _isExpanded;
    private Visibility _isVisible;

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
            // The section's PropertyChanged fires before the children are updated, so a handler on
            // this event still sees the children in their previous states.
            OnPropertyChanged();

            // The null check matters because the constructor sets CheckState before it creates
            // CustomFields, and CustomFields also has a public setter.
            if (_checkState == ToggleState.On && CustomFields != null)
            {
                foreach (var child in CustomFields)
                {
                    child.CheckState = ToggleState.On;
                }
            }

            if (_checkState == ToggleState.Off && CustomFields != null)
            {
                foreach (var child in CustomFields)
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
    public Visibility IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<ReportTierCustomField> CustomFields { get; set; }

    public ReportTierCustomSection(string label, bool isVisible)
    {
        Label = label;
        // Sections start checkable, so the Off assigned next is stored as given and cascades over
        // the still-null field list without effect.
        IsCheckable = true;
        CheckState = ToggleState.Off;
        IsExpanded = false;
        IsVisible = isVisible ? Visibility.Visible : Visibility.Collapsed;
        CustomFields = new ObservableCollection<ReportTierCustomField>();
    }

    public event PropertyChangedEventHandler PropertyChanged;


    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
