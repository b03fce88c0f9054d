/*
 * Specialises the value holder for strings and passes the change callback straight to the base
 * constructor.
 */
using System.Windows;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class StringPropertyValueStyleViewModel : PropertyValueStyleViewModel<string>
{
    public StringPropertyValueStyleViewModel(Action updated) : base(updated)
    {
    }
}
