/*
 * A data form field that edits its bound member in a wrapping, multi-line TextBox. The form uses
 * GetControlBindingProperty for the target property and GetControl for the editor itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.Assets.Controls
{
    public class DataFormMultilineTextBox : DataFormDataField
    {
        /// <summary>
        /// Text is the property that DataMemberBinding is applied to in GetControl.
        /// </summary>
        protected override DependencyProperty GetControlBindingProperty()
        {
            return TextBox.TextProperty;
        }

        protected override Control GetControl()
        {
            var property = this.GetControlBindingProperty();

            // AcceptsReturn lets Return insert a newline, and the box shows three to five lines
            // before it scrolls.
            var textBox = new TextBox
            {
                AcceptsReturn = true,
                MaxLines = 5,
                MinLines = 3,
                VerticalContentAlignment = VerticalAlignment.Top,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                TextWrapping = TextWrapping.Wrap,
            };

            // With no member binding the editor is left unbound.
            if (this.DataMemberBinding != null)
            {
                var binding = this.DataMemberBinding;
                textBox.SetBinding(property, binding);
            }

            // Binds the field's IsReadOnly through an inverter, so when it is true the box is
            // disabled.
            textBox.SetBinding(
                IsEnabledProperty,
                new Binding("IsReadOnly") { Source = this, Converter = new InvertedBooleanConverter() });

            return textBox;
        }
    }
}
