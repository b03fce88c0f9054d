/*
 * Keeps one boolean style value for the editor. Load copies the model's flag into BoolValue, and
 * each set raises a change notification for bindings. GetModel builds a new BoolValueStyle from
 * the current value on every call.
 */
using RalreLia.Wpf.Project.EmailBuilder.Attributes;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Enums;
using System.ComponentModel;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

/// <summary>
/// Style that has a 'bool' value
/// </summary>
public class BoolValueStyleViewModel : StyleViewModel<BoolValueStyle>
{
    private bool _boolValue;
    /// <summary>
    /// Browsable(false) keeps this property out of property-grid style browsers.
    /// </summary>
    [BrowsableAttribute(false)]
    public bool BoolValue
    {
        get { return _boolValue; }
        set 
        {
            _boolValue = value;
            OnPropertyChanged("BoolValue");
        }
    }

    public void Load(BoolValueStyle boolValueStyle)
    {
        BoolValue = boolValueStyle.BoolValue;
    }

    public override BoolValueStyle GetModel()
    {
        return new BoolValueStyle(BoolValue);
    }
}
