/*
 * Holds a single value of type T, calls a callback after each assignment, and returns that value
 * as an object from GetModel.
 */
using System.ComponentModel;
using System.Windows;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

// Generic Viewmodel to simplify implementing generic Type editor
public class PropertyValueStyleViewModel<T> : StyleViewModelBase
{
    private T _value;
    private Action _updated;
    public PropertyValueStyleViewModel(Action updated)
    {
        _updated = updated;
    }
    
    [Browsable(false)]
    public T Value
    {
        get => _value;
        set
        {
            SetProperty(ref _value, value);
            
            // Called even when SetProperty found the value unchanged. A null callback is skipped.
            _updated?.Invoke();
        }
    }
    
    public override object GetModel()
    {
        return Value;
    }
}
