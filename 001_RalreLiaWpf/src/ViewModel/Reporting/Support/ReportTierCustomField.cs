/*
 * Holds one custom field, the leaf of a tab, section and field check tree, and exposes its label,
 * id, visibility, check and history flags as bindable properties that raise PropertyChanged when
 * set. The constructor builds a backslash path from three internal names. ShowHistory derives
 * history visibility from the field's current visibility, and that result is not recomputed when
 * IsVisible changes later.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;

// See: https://github.com/telerik/xaml-treeview-extensions/tree/master/TreeViewCheckBox/TreeViewCheckBox

// ReSharper disable once CheckNamespace
namespace RalreLia.Wpf.ViewModel.Reporting.Support;

public class ReportTierCustomField : ICustomFieldsSelectors, INotifyPropertyChanged
{
    private bool _isCheckable;
    private ToggleState _checkState;
    private bool _isExpanded;
    private Visibility _isVisible;
    private bool _isHistoryVisible;
    private bool _isHistoryChecked;

    public string Label { get; set; }
    public int CustomFieldId { get; set; }
    public string ShortInternalFieldPath { get; set; }

    public bool IsCheckable
    {
        get => _isCheckable;
        set
        {
            _isCheckable = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Clearing IsCheckable later does not reset a state already stored, because only this setter
    /// applies the checkable rule.
    /// </summary>
    public ToggleState CheckState
    {
        get => _checkState;
        set
        {
            _checkState = IsCheckable ? value : ToggleState.Off; //if we are not selectable then always show not checked!
            OnPropertyChanged();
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

    public void ShowHistory(bool showHistory)
    {
        // Example: ShowHistory(true) on a field built with isVisible false leaves IsHistoryVisible
        // false, and IsHistoryChecked keeps its value either way.
        IsHistoryVisible = showHistory && IsVisible == Visibility.Visible;
    }

    public ReportTierCustomField(string label, int fieldId, bool isVisible, bool isSelectable, 
                                string tabIntName, string sectionIntName, string fieldIntName)
    {
        Label = label;
        CustomFieldId = fieldId;
        // Example: names T, S and F give T\[S]\[F], and the verbatim string keeps each backslash
        // literal.
        ShortInternalFieldPath = $@"{tabIntName}\[{sectionIntName}]\[{fieldIntName}]";
        IsVisible = isVisible ? Visibility.Visible : Visibility.Collapsed;
        // Runs before IsCheckable is assigned, while its backing flag is still false, so the
        // setter stores Off whatever value is passed.
        CheckState = ToggleState.Off;
        IsCheckable = isSelectable;
    }

    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

}
