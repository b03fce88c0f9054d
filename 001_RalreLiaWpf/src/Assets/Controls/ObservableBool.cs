/*
 * Provides small bindable wrappers, each holding one value (ObservableIsBusy holds two), that
 * raise PropertyChanged on every assignment. WPF bindings can target the wrapper's property and
 * refresh whenever code replaces the value. None of the setters compare old and new values, so
 * assigning the same value still notifies listeners. The classes share no state; each instance
 * owns its own field and event.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalreLia.Wpf.Assets.Controls
{
    /// <summary>
    /// Wraps a bool behind Bool so a binding refreshes when it is reassigned.
    /// </summary>
    public class ObservableBool : INotifyPropertyChanged
    {
        private bool _bool;

        public bool Bool
        {
            get
            {
                return _bool;
            }
            set
            {
                // No equality check: setting true over true still raises PropertyChanged and
                // refreshes any bound targets.
                _bool = value;
                OnPropertyChanged(nameof(Bool));
            }
        }

        public ObservableBool(bool thisBool)
        {
            // Goes through the setter, so the event fires, but a freshly built object has no
            // subscribers yet.
            Bool = thisBool;
        }

        public ObservableBool()
        {

        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Setters pass the name explicitly with nameof, so CallerMemberName only matters for
        /// callers that omit it.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // With no subscribers the null-conditional makes this a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Wraps a WPF Color; the parameterless constructor leaves the struct's default value.
    /// </summary>
    public class ObservableColor : INotifyPropertyChanged
    {
        private System.Windows.Media.Color _color;

        public System.Windows.Media.Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
                OnPropertyChanged(nameof(Color));
            }
        }

        public ObservableColor(System.Windows.Media.Color thisColor)
        {
            Color = thisColor;
        }

        public ObservableColor()
        {

        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Has no value constructor, so CustomForm starts null until assigned.
    /// </summary>
    public class ObservableCustomForm : INotifyPropertyChanged
    {
        private RalreLia.Shared.Project.CustomForms.CustomFormClientFull? _customForm;

        public RalreLia.Shared.Project.CustomForms.CustomFormClientFull? CustomForm
        {
            get
            {
                return _customForm;
            }
            set
            {
                _customForm = value;
                OnPropertyChanged(nameof(CustomForm));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Holds an ExtensionCustomForm that starts null, with the same notify-on-every-set behaviour
    /// as the other wrappers.
    /// </summary>
    public class ObservableServiceAdminPlans : INotifyPropertyChanged
    {
        private RalreLia.Shared.Project.Extensions.ExtensionCustomForm? _extensionCustomForm;


        public RalreLia.Shared.Project.Extensions.ExtensionCustomForm? ExtensionCustomForm
        {
            get
            {
                return _extensionCustomForm;
            }
            set
            {
                _extensionCustomForm = value;
                OnPropertyChanged(nameof(ExtensionCustomForm));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Wraps an int; the parameterless constructor leaves it at 0.
    /// </summary>
    public class ObservableInt : INotifyPropertyChanged
    {
        private int _int;

        public int Int
        {
            get
            {
                return _int;
            }
            set
            {
                _int = value;
                OnPropertyChanged(nameof(Int));
            }
        }

        public ObservableInt(int thisInt)
        {
            Int = thisInt;
        }

        public ObservableInt()
        {

        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Tracks a busy flag and its message separately; each setter raises only its own property
    /// name.
    /// </summary>
    public class ObservableIsBusy : INotifyPropertyChanged
    {
        private bool _isBusy;
        private string? _busyContent;

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));

            }
        }

        public string? BusyContent
        {
            get
            {
                return _busyContent;
            }
            set
            {
                _busyContent = value;
                OnPropertyChanged(nameof(BusyContent));

            }
        }


        public ObservableIsBusy()
        {
            // The message starts as "Busy" so a busy indicator has text even if none is set.
            BusyContent = "Busy";
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Wraps a SolidColorBrush that stays null after the parameterless constructor until Brush is
    /// assigned.
    /// </summary>
    public class ObservableSolidBrush : INotifyPropertyChanged
    {
        private System.Windows.Media.SolidColorBrush _brush;

        public System.Windows.Media.SolidColorBrush Brush
        {
            get
            {
                return _brush;
            }
            set
            {
                _brush = value;
                OnPropertyChanged(nameof(Brush));
            }
        }

        public ObservableSolidBrush(System.Windows.Media.SolidColorBrush thisBrush)
        {
            Brush = thisBrush;
        }

        public ObservableSolidBrush()
        {

        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Wraps a nullable string; the parameterless constructor leaves it null.
    /// </summary>
    public class ObservableString : INotifyPropertyChanged
    {
        private string? _string;

        public string? String
        {
            get
            {
                return _string;
            }
            set
            {
                _string = value;
                OnPropertyChanged(nameof(String));
            }
        }

        public ObservableString(string thisString)
        {
            String = thisString;
        }

        public ObservableString()
        {

        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
