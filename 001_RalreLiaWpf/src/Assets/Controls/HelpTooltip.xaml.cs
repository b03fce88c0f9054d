/*
 * Code-behind for a small help control whose tooltip text is exposed as a bindable dependency
 * property.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalreLia.Wpf.Assets.Controls
{
    /// <summary>
    /// Interaction logic for HelpTooltip.xaml.
    /// </summary>
    public partial class HelpTooltip : UserControl
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind or style it; with no value set it
        /// reads null.
        /// </summary>
        public static readonly DependencyProperty TooltipValueProperty = DependencyProperty.Register(nameof(TooltipValue), typeof(string), typeof(HelpTooltip), new PropertyMetadata(null));

        public string TooltipValue
        {
            get
            {
                return (string)GetValue(TooltipValueProperty);
            }
            set
            {
                SetValue(TooltipValueProperty, value);
            }
        }

        public HelpTooltip()
        {
            InitializeComponent();
        }
    }
}
