/*
 * Wraps a WPF Thickness so each side can be edited as its own double property, for example through
 * separate bindings. Each side setter builds a new Thickness from the current one with only that
 * side replaced, then assigns it through ThicknessProperty. That assignment raises PropertyChanged
 * under the name ThicknessProperty only, so no notification is raised under the side names.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace RalreLia.Wpf.Assets.Controls
{
    public class ThicknessEditorProperty : INotifyPropertyChanged
    {

        /// <summary>
        /// Setting All puts the same value on every side, but reading it returns only Top. For
        /// example, after Left = 5 on a zero thickness, All still reads 0.
        /// </summary>
        public double All
        {
            get { return ThicknessProperty.Top; }
            set { ThicknessProperty = new Thickness(value); }
        }
        public double Left
        {
            get { return ThicknessProperty.Left; }
            set { ThicknessProperty = new Thickness(value, ThicknessProperty.Top, ThicknessProperty.Right, ThicknessProperty.Bottom); }
        }
        public double Top
        {
            get { return ThicknessProperty.Top; }
            set { ThicknessProperty = new Thickness(ThicknessProperty.Left, value, ThicknessProperty.Right, ThicknessProperty.Bottom); }
        }
        public double Right
        {
            get { return ThicknessProperty.Right; }
            set { ThicknessProperty = new Thickness(ThicknessProperty.Left, ThicknessProperty.Top, value, ThicknessProperty.Bottom); }
        }
        public double Bottom
        {
            get { return ThicknessProperty.Bottom; }
            set { ThicknessProperty = new Thickness(ThicknessProperty.Left, ThicknessProperty.Top, ThicknessProperty.Right, value); }
        }

        /// <summary>
        /// Sides are assigned one at a time, each replacing the whole Thickness. Each int widens to
        /// double.
        /// </summary>
        public ThicknessEditorProperty(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public ThicknessEditorProperty(int val)
        {
            Left = val;
            Top = val;
            Right = val;
            Bottom = val;
        }

        public Thickness ThicknessProperty
        {
            get { return _thicknessProperty; }
            set { _thicknessProperty = value; OnPropertyChanged(); }
        }
        private Thickness _thicknessProperty;

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
