using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Project.Surveys;

namespace RalreLia.Wpf.ViewModel.Administration;

/// <summary>
/// The fields a survey or test type designer can place, grouped as the field picker lists them.
/// A new selector holds every special element; the admin pages replace the lists per module.
/// </summary>
public class SurveyFieldSelector : ObservableObject
{
    private ObservableCollection<Field> _detailFields = new ObservableCollection<Field>();
    private ObservableCollection<Field> _customFormFields = new ObservableCollection<Field>();
    private ObservableCollection<Field> _customFormTestSignOffFields = new ObservableCollection<Field>();
    private ObservableCollection<Field> _specialFields = new ObservableCollection<Field>(SurveySpecialFieldTypes.GetSpecialFields());

    public ObservableCollection<Field> DetailFields
    {
        get => _detailFields;
        set => SetProperty(ref _detailFields, value);
    }

    public ObservableCollection<Field> CustomFormFields
    {
        get => _customFormFields;
        set => SetProperty(ref _customFormFields, value);
    }

    public ObservableCollection<Field> CustomFormTestSignOffFields
    {
        get => _customFormTestSignOffFields;
        set => SetProperty(ref _customFormTestSignOffFields, value);
    }

    public ObservableCollection<Field> SpecialFields
    {
        get => _specialFields;
        set => SetProperty(ref _specialFields, value);
    }
}
