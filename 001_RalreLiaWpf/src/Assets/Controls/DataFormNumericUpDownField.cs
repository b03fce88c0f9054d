/*
 * A data form field that edits its bound member with a RadNumericUpDown set to whole numbers.
 * GetControl binds DataMemberBinding to the Value property named by GetControlBindingProperty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.Assets.Controls
{
    public class DataFormNumericUpDownField : DataFormDataField
    {
        protected override DependencyProperty GetControlBindingProperty()
        {
            return RadRangeBase.ValueProperty;
        }

        protected override Control GetControl()
        {
            var property = this.GetControlBindingProperty();

            // UpdateValueEvent is PropertyChanged, IsInteger is true and content is left-aligned.
            var control = new RadNumericUpDown
            {
                UpdateValueEvent = UpdateValueEvent.PropertyChanged,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                IsInteger = true
            };

            // With no member binding the control is left unbound.
            if (this.DataMemberBinding != null)
            {
                var binding = this.DataMemberBinding;
                control.SetBinding(property, binding);
            }

            // The control is disabled whenever the field's IsReadOnly is true, through the
            // inverted converter.
            control.SetBinding(
                IsEnabledProperty,
                new Binding("IsReadOnly") { Source = this, Converter = new InvertedBooleanConverter() });

            return control;
        }
    }
}
