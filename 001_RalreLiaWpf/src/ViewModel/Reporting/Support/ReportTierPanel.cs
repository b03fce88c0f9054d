/*
 * Holds the state behind one reporting tier panel for a module: a header, an optional string
 * picker and free-text input, a survey filter, and three lists of options, standard fields and
 * custom tabs. Each instance gets a new Guid and the ReportingTier type. Every list starts empty,
 * except that Surveys panels seed the survey filter. The Show properties are computed on each read
 * from ModuleId or list counts and raise no PropertyChanged, so adding items to a list does not by
 * itself notify a binding of those flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using RalreLia.Shared.Enum;
using static RalreLia.Wpf.ViewModel.Reporting.Support.DataMiningUIConfig;
using JetBrains.Annotations;

// ReSharper disable once CheckNamespace
namespace RalreLia.Wpf.ViewModel.Reporting.Support;

public class ReportTierPanel : INotifyPropertyChanged, ITierPanel
{
    /// <summary>
    /// A new Guid is assigned in the constructor, so two panels for the same module still differ by
    /// PanelId.
    /// </summary>
    public Guid PanelId { get; set; }
    public DataminingTierPanelType TierType { get; set; }
    /// <summary>
    /// Never set in this class, so it stays false unless a caller sets it.
    /// </summary>
    public bool IsTopTier { get; set; }
    public int ModuleId { get; set; }

    private string _header;
    private string _moduleName;
    private string _stringListPickerLabel;
    private string _stringListPickerSelectedItem;
    private string _stringInputLabel;
    private string _stringInputWatermark;
    private string _stringInputValue;
    private int _surveyIdFilter;

    public string Header
    {
        get => _header;
        set
        {
            _header = value;
            OnPropertyChanged();
        }
    }

    public string ModuleName
    {
        get => _moduleName;
        set
        {
            _moduleName = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<KeyValuePair<string, string>> StringListPickerItems { get; set; }

    /// <summary>
    /// The picker and the text input both start Collapsed through these initializers. The
    /// constructor does not touch them, so only an explicit set shows them.
    /// </summary>
    private Visibility _stringListPickerVisibility = Visibility.Collapsed;

    public Visibility StringListPickerVisibility
    {
        get => _stringListPickerVisibility;
        set
        {
            _stringListPickerVisibility = value;
            OnPropertyChanged();
        }
    }

    public string StringListPickerLabel
    {
        get => _stringListPickerLabel;
        set
        {
            _stringListPickerLabel = value;
            OnPropertyChanged();
        }
    }

    public string StringListPickerSelectedItem
    {
        get => _stringListPickerSelectedItem;
        set
        {
            _stringListPickerSelectedItem = value;
            OnPropertyChanged();
        }
    }

    private Visibility _stringInputVisibility = Visibility.Collapsed;

    public Visibility StringInputVisibility
    {
        get => _stringInputVisibility;
        set
        {
            _stringInputVisibility = value;
            OnPropertyChanged();
        }
    }

    public string StringInputLabel
    {
        get => _stringInputLabel;
        set
        {
            _stringInputLabel = value;
            OnPropertyChanged();
        }
    }

    public string StringInputWatermark
    {
        get => _stringInputWatermark;
        set
        {
            _stringInputWatermark = value;
            OnPropertyChanged();
        }
    }

    public string StringInputValue
    {
        get => _stringInputValue;
        set
        {
            _stringInputValue = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Read fresh from ModuleId each time, and neither this property nor ModuleId raises
    /// PropertyChanged.
    /// </summary>
    public Visibility ShowSurveyFilter
    {
        get
        {
            // Both modules show the filter, but the constructor adds the "No Survey Filter" entry
            // only for Surveys. An EmailReport panel starts with an empty list.
            if (ModuleId == (int)ModuleType.Surveys || ModuleId == (int)ModuleType.EmailReport)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
    }

    public ObservableCollection<KeyValuePair<int, string>> SurveyListFilter { get; set; }

    /// <summary>
    /// Starts at 0, the same key as the No Survey Filter entry that a Surveys panel gets in the
    /// constructor, so a new Surveys panel begins matching that entry's key.
    /// </summary>
    public int SurveyIdFilter
    {
        get => _surveyIdFilter;
        set
        {
            _surveyIdFilter = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Visible once OptionsList holds at least one item. With an empty list, as right after
    /// construction, it gives Collapsed.
    /// </summary>
    public Visibility ShowOptionsList
    {
        get
        {
            if (OptionsList.Count > 0)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
    }
    public ObservableCollection<ReportTierOptions> OptionsList { get; set; }

    /// <summary>
    /// Same rule as ShowOptionsList, applied to FieldsList.
    /// </summary>
    public Visibility ShowFieldsList
    {
        get
        {
            if (FieldsList.Count > 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
    }
    public ObservableCollection<ReportTierFields> FieldsList { get; set; }

    /// <summary>
    /// Same rule as ShowOptionsList, applied to CustomTabsList.
    /// </summary>
    public Visibility ShowCustomTabsList
    {
        get
        {
            if (CustomTabsList.Count > 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
    }
    public ObservableCollection<ReportTierCustomTab> CustomTabsList { get; set; }

    public ReportTierPanel(int moduleId)
    {
        PanelId = Guid.NewGuid();
        ModuleId = moduleId;
        // The type is fixed to ReportingTier here, while TimeInProcessPanel sets TimeInProcess, so
        // the two panel classes shown carry different TierType values.
        TierType = DataminingTierPanelType.ReportingTier;

        OptionsList = new ObservableCollection<ReportTierOptions>();
        FieldsList = new ObservableCollection<ReportTierFields>();
        CustomTabsList = new ObservableCollection<ReportTierCustomTab>();


        SurveyListFilter = new ObservableCollection<KeyValuePair<int, string>>();
        if (moduleId == (int)ModuleType.Surveys)
        {
            SurveyListFilter.Add(new KeyValuePair<int, string>(0, "No Survey Filter"));
        }

        // Created empty and never filled in this class, so the picker has no items until a caller
        // adds them.
        StringListPickerItems = new ObservableCollection<KeyValuePair<string, string>>();

    }

    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
