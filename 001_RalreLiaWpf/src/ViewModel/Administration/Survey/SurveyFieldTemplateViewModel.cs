/*
 * Editor item for one field in a survey layout designer. It wraps a SurveyDisplayField and
 * classifies it as a display field, a custom form field or a special control. For fields with a
 * special control, SpecialFieldArgs edits the arguments and writes each change back into the
 * field's args text. Items that share a parent list are laid out together on a 12-column grid.
 * Changes to the field, or setting a parent list that contains the item, recompute RightPad for
 * every item in the list, and OnNewLine changes also update the Wrap flags of neighbouring items.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Project.Surveys;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;

namespace RalreLia.Wpf.ViewModel.Administration.Survey;

public class SurveyFieldTemplateViewModel : ObservableObject
{
    private bool _isSelected;
    private SurveyControlArgsViewModel _specialFieldArgs;
    private Field _selectedFieldSelector;
    private IList<SurveyFieldTemplateViewModel> _parentCollection;
    private bool _wrap;
    private int _rightPad;
    public FieldType FieldType { get; }
    public SurveyDisplayField Field { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public SurveyControlArgsViewModel SpecialFieldArgs
    {
        get => _specialFieldArgs;
        set
        {
            SetProperty(ref _specialFieldArgs, value);
            // An edited arg is written back to the field's args text, which is what is saved.
            foreach (var arg in value?.Args ?? [])
                arg.PropertyChanged += (s, e) => Field.SpecialControlArgs = value.Serialize();
        }
    }

    public Field SelectedFieldSelector
    {
        get => _selectedFieldSelector;
        set
        {
            SetProperty(ref _selectedFieldSelector, value);
        }
    }

    public IList<SurveyFieldTemplateViewModel> ParentCollection
    {
        get => _parentCollection;
        set
        {
            SetProperty(ref _parentCollection, value);
            // If this item is not in the list, its Wrap flag and the positions are left unchanged.
            var index = _parentCollection.IndexOf(this);
            if (index < 0)
            {
                return;
            }

            var after = _parentCollection.ElementAtOrDefault(index + 1);
            // An item wraps when the next item starts a new line, so the last item never wraps.
            Wrap = after?.Field?.OnNewLine ?? false;
            RefreshDisplayFieldPositions();
        }
    }

    public string Name
    {
        get
        {
            return FieldType switch
            {
                FieldType.DisplayField => "Details Field",
                FieldType.CustomFormField => "Custom Form Field",
                FieldType.SpecialControl => "Special Control",
                _ => ""
            };
        }
    }

    public string Description
    {
        get
        {
            return FieldType switch
            {
                FieldType.DisplayField => "e.g. First Name, Last Name, App Vendor, App Name etc",
                FieldType.CustomFormField => "Fields from Discovery, Custom Tab 1/2, Connector tabs etc.",
                FieldType.SpecialControl => "e.g. Headers, Spacers, Blueprints, Links etc",
                _ => ""
            };
        }
    }

    /// <summary>
    /// A new brush is converted from the hex text on every read, and any other FieldType gets
    /// white.
    /// </summary>
    public System.Windows.Media.Brush HeaderBackground
    {
        get
        {
            return FieldType switch
            {
                FieldType.DisplayField => (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#A1EEBD")!,
                FieldType.CustomFormField => (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#7BD3EA")!,
                FieldType.SpecialControl => (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#EFBC9B")!,
                _ => (System.Windows.Media.SolidColorBrush)new System.Windows.Media.BrushConverter().ConvertFrom("#FFFFFF")!
            };
        }
    }

    public bool Wrap
    {
        get => _wrap;
        set => SetProperty(ref _wrap, value);
    }

    public int RightPad
    {
        get => _rightPad;
        set => SetProperty(ref _rightPad, value);
    }

    /// <summary>
    /// A fresh SurveyDisplayField is created here, and SpecialFieldArgs stays null.
    /// </summary>
    public SurveyFieldTemplateViewModel(FieldType fieldType)
        : this()
    {
        FieldType = fieldType;
        Field = new SurveyDisplayField();
        Field.PropertyChanged += Field_PropertyChanged;
    }

    public SurveyFieldTemplateViewModel(SurveyDisplayField field)
        : this()
    {
        Field = field;
        Field.PropertyChanged += Field_PropertyChanged;
        // Custom form fields get an args editor only for the SHOWHIDECHECKBOX and
        // CASCADINGDROPDOWN controls; any other special control on them gets none.
        if (field.IsCustomFormField())
        {
            FieldType = FieldType.CustomFormField;
            if (!string.IsNullOrWhiteSpace(field.SpecialControl) &&
                field.SpecialControl == "SHOWHIDECHECKBOX")
            {
                var argsType = GetSpecialFieldControlArgs();
                SpecialFieldArgs = new SurveyControlArgsViewModel(Field.SpecialControlArgs, argsType);
            }

            if (!string.IsNullOrWhiteSpace(field.SpecialControl) &&
                field.SpecialControl == "CASCADINGDROPDOWN")
            {
                var argsType = GetSpecialFieldControlArgs();
                SpecialFieldArgs = new SurveyControlArgsViewModel(Field.SpecialControlArgs, argsType);
            }

            return;
        }

        // A detail field with CASCADINGDROPDOWN stays a display field with args. A detail field
        // with any other special control falls through and becomes a special control.
        if (field.IsDetailField())
        {
            if (!string.IsNullOrWhiteSpace(field.SpecialControl) &&
                field.SpecialControl == "CASCADINGDROPDOWN")
            {
                FieldType = FieldType.DisplayField;
                var argsType = GetSpecialFieldControlArgs();
                SpecialFieldArgs = new SurveyControlArgsViewModel(Field.SpecialControlArgs, argsType);
                return;
            }
        }

        if (!string.IsNullOrWhiteSpace(field.SpecialControl))
        {
            FieldType = FieldType.SpecialControl;
            var args = GetSpecialFieldControlArgs();
            SpecialFieldArgs = new SurveyControlArgsViewModel(Field.SpecialControlArgs, args);
            return;
        }

        FieldType = FieldType.DisplayField;
    }
    /// <summary>
    /// Field initializers run before any constructor body, so the public constructors can already
    /// look up special fields through this.
    /// </summary>
    private readonly SurveyFieldSelector _surveyFieldSelector = new();

    private SurveyFieldTemplateViewModel()
    {
        WireCommands();
    }
    private void WireCommands()
    {
        // Width is allowed from 1 to 12 columns, and each button is disabled when the width
        // reaches its bound.
        DecreaseWidthCommand = new RelayCommand(DecreaseWidth, () => Field.Width > MinWith);
        IncreaseWidthCommand = new RelayCommand(IncreaseWidth, () => Field.Width < MaxWidth);
    }

    public RelayCommand DecreaseWidthCommand { get; private set; }
    private void DecreaseWidth()
    {
        if (Field.Width <= MinWith)
            return;

        Field.Width--;
        // Both commands are re-queried because a step away from one bound re-enables the other
        // button.
        DecreaseWidthCommand?.NotifyCanExecuteChanged();
        IncreaseWidthCommand?.NotifyCanExecuteChanged();
    }

    public RelayCommand IncreaseWidthCommand { get; private set; }
    private void IncreaseWidth()
    {
        if (Field.Width >= MaxWidth)
            return;

        Field.Width++;
        DecreaseWidthCommand?.NotifyCanExecuteChanged();
        IncreaseWidthCommand?.NotifyCanExecuteChanged();
    }
    private List<SurveyFieldControlArgs> GetSpecialFieldControlArgs()
    {
        // Matched on InternalName with exact casing. No match, including a null SpecialControl,
        // gives an empty list and so an args editor with no args.
        var specialField = _surveyFieldSelector.SpecialFields.FirstOrDefault(f => f.InternalName.Equals(Field.SpecialControl));
        return specialField == null
            ? new List<SurveyFieldControlArgs>()
            : SurveySpecialFieldTypes.GetSpecialFieldControlArgs(specialField);
    }

    private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // While the item has no parent list, or that list is empty, everything below is skipped,
        // including rebuilding the args after a SpecialControl change.
        if (ParentCollection == null || !ParentCollection.Any())
        {
            return;
        }

        RefreshDisplayFieldPositions();

        if (e.PropertyName.Equals("OnNewLine") || e.PropertyName.Equals("AltAlignLabels"))
        {
            var index = ParentCollection.IndexOf(this);
            if (index < 0)
            {
                return;
            }

            var before = ParentCollection.ElementAtOrDefault(index - 1);
            var after = ParentCollection.ElementAtOrDefault(index + 1);
            Wrap = after?.Field?.OnNewLine ?? false;
            if (before != null)
            {
                // The previous item wraps exactly when this one starts a new line.
                before.Wrap = Field?.OnNewLine ?? false;
            }
        }

        if (e.PropertyName.Equals("SpecialControl"))
        {
            var argsType = GetSpecialFieldControlArgs();
            // The old args text is cleared first, so the new editor holds each possible arg of the
            // new control at its default value.
            Field.SpecialControlArgs = string.Empty;
            SpecialFieldArgs = new SurveyControlArgsViewModel(Field.SpecialControlArgs, argsType);
            base.OnPropertyChanged(nameof(SpecialFieldArgs));
        }
    }

    private const int MinWith = 1;

    private const int MaxWidth = 12;
    public void RefreshDisplayFieldPositions()
    {
        if (ParentCollection == null || !ParentCollection.Any())
        {
            return;
        }

        // Walks all items in order along a 12-column row, tracking how many columns are left. An
        // item that fits takes the leftover columns as its RightPad and zeroes the previous item's
        // pad, so only the last item in a row carries the gap. For example, widths 4, 5 and 6 give
        // pads 0, 3 and 6, because the 6 does not fit in the 3 columns left and opens a new row.
        var remaning = MaxWidth;
        SurveyFieldTemplateViewModel prev = null;
        foreach (var field in ParentCollection)
        {
            if (field.Field.OnNewLine)
            {
                remaning = MaxWidth;
                field.RightPad = remaning - field.Field.Width;
                remaning -= field.Field.Width;
                prev = field;
            }
            else if (field.Field.AltAlignLabels)
            {
                // A field with alternate label alignment fills its row. Setting the remaining
                // columns to 0 makes the next item, if its width is 1 or more, open a new row.
                field.RightPad = MaxWidth - field.Field.Width;
                prev = field;
                remaning = 0;
            }
            else if (remaning >= field.Field.Width)
            {
                field.RightPad = remaning - field.Field.Width;
                remaning -= field.Field.Width;
                if (prev != null)
                {
                    prev.RightPad = 0;
                }

                prev = field;
            }
            else
            {
                remaning = MaxWidth;
                field.RightPad = remaning - field.Field.Width;
                remaning -= field.Field.Width;
                prev = field;
            }
        }
    }
}
