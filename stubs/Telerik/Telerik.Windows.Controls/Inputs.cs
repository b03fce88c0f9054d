// Stand-in for Telerik UI for WPF, written from this program's calls: text, password, numeric,
// combo, auto-complete and date/time inputs, on WPF's TextBox, PasswordBox, ComboBox and DatePicker.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>A text box that shows WatermarkContent while it is empty.</summary>
    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register(nameof(WatermarkContent), typeof(object), typeof(RadWatermarkTextBox), new PropertyMetadata(null));

        internal const string WatermarkTemplate =
            "<ControlTemplate TargetType=\"TextBox\"><Border Background=\"{TemplateBinding Background}\" BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"{TemplateBinding BorderThickness}\">"
            + "<Grid><ScrollViewer x:Name=\"PART_ContentHost\" Focusable=\"False\" HorizontalScrollBarVisibility=\"Hidden\" VerticalScrollBarVisibility=\"Hidden\"/>"
            + "<ContentPresenter x:Name=\"Watermark\" Margin=\"3,1\" IsHitTestVisible=\"False\" Opacity=\"0.5\" Visibility=\"Collapsed\" Content=\"{Binding WatermarkContent, RelativeSource={RelativeSource TemplatedParent}}\"/>"
            + "</Grid></Border><ControlTemplate.Triggers><Trigger Property=\"Text\" Value=\"\"><Setter TargetName=\"Watermark\" Property=\"Visibility\" Value=\"Visible\"/></Trigger>"
            + "<Trigger Property=\"IsEnabled\" Value=\"False\"><Setter Property=\"Opacity\" Value=\"0.6\"/></Trigger></ControlTemplate.Triggers></ControlTemplate>";

        public RadWatermarkTextBox()
        {
            Template = TemplateFactory.Parse(WatermarkTemplate);
            BorderBrush = SystemColors.ControlDarkBrush;
            BorderThickness = new Thickness(1);
            Background = SystemColors.WindowBrush;
        }

        public object WatermarkContent
        {
            get => GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }
    }

    /// <summary>A masked input; the stand-in takes free text.</summary>
    public class RadMaskedTextInput : TextBox
    {
    }

    /// <summary>When the password box offers a button that shows the password.</summary>
    public enum ShowPasswordButtonVisibilityMode
    {
        Never,
        Always,
    }

    /// <summary>
    /// A control hosting a PasswordBox, with a watermark, PasswordChanged, and an optional button
    /// that shows the typed password while held down.
    /// </summary>
    public class RadPasswordBox : Control
    {
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register(nameof(WatermarkContent), typeof(object), typeof(RadPasswordBox), new PropertyMetadata(null));

        public static readonly RoutedEvent PasswordChangedEvent =
            EventManager.RegisterRoutedEvent("PasswordChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadPasswordBox));

        private readonly PasswordBox _box = new();
        private readonly ContentPresenter _watermark = new() { IsHitTestVisible = false, Opacity = 0.5, Margin = new Thickness(3, 1, 3, 1) };
        private readonly Grid _root = new();
        private readonly RepeatButton _show = new() { Content = "\U0001F441", Padding = new Thickness(2, 0, 2, 0), Focusable = false, Visibility = Visibility.Collapsed, HorizontalAlignment = HorizontalAlignment.Right };
        private readonly TextBlock _plain = new() { Visibility = Visibility.Collapsed, Margin = new Thickness(3, 1, 24, 1), IsHitTestVisible = false, Background = SystemColors.WindowBrush };

        public RadPasswordBox()
        {
            _root.Children.Add(_box);
            _root.Children.Add(_watermark);
            _root.Children.Add(_plain);
            _root.Children.Add(_show);
            _show.PreviewMouseLeftButtonDown += (s, e) =>
            {
                _plain.Text = _box.Password;
                _plain.Visibility = Visibility.Visible;
            };
            _show.PreviewMouseLeftButtonUp += (s, e) => _plain.Visibility = Visibility.Collapsed;
            _show.MouseLeave += (s, e) => _plain.Visibility = Visibility.Collapsed;
            AddVisualChild(_root);
            _watermark.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(WatermarkContent)) { Source = this });
            _box.PasswordChanged += (s, e) =>
            {
                UpdateWatermark();
                RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, this));
            };
            IsKeyboardFocusWithinChanged += (s, e) => UpdateWatermark();
            Focusable = false;
        }

        public object WatermarkContent
        {
            get => GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }

        public string Password
        {
            get => _box.Password;
            set => _box.Password = value ?? string.Empty;
        }

        /// <summary>The text shown: one mask character per password character; setting it sets the password.</summary>
        public string Text
        {
            get => new(_box.PasswordChar, _box.Password.Length);
            set => Password = value;
        }

        public bool IsReadOnly
        {
            get => !_box.IsEnabled;
            set => _box.IsEnabled = !value;
        }

        public ShowPasswordButtonVisibilityMode ShowPasswordButtonVisibility
        {
            get => _show.Visibility == Visibility.Visible ? ShowPasswordButtonVisibilityMode.Always : ShowPasswordButtonVisibilityMode.Never;
            set => _show.Visibility = value == ShowPasswordButtonVisibilityMode.Always ? Visibility.Visible : Visibility.Collapsed;
        }

        public event RoutedEventHandler PasswordChanged
        {
            add => AddHandler(PasswordChangedEvent, value);
            remove => RemoveHandler(PasswordChangedEvent, value);
        }

        public void Clear() => _box.Clear();

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _root;

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private void UpdateWatermark()
        {
            _watermark.Visibility = _box.Password.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>When a numeric editor pushes its value: on focus loss or at every change.</summary>
    public enum UpdateValueEvent
    {
        LostFocus,
        PropertyChanged,
    }

    /// <summary>Base of range editors: a nullable Value within Minimum and Maximum.</summary>
    public abstract class RadRangeBase : Control
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double?), typeof(RadRangeBase),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(RadRangeBase), new PropertyMetadata(double.MinValue, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(RadRangeBase), new PropertyMetadata(double.MaxValue, OnRangeChanged));

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>The step of the up and down buttons.</summary>
        protected const double SmallChange = 1;

        protected virtual void OnValueChanged(double? oldValue, double? newValue)
        {
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadRangeBase)d).OnValueChanged((double?)e.OldValue, (double?)e.NewValue);
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var range = (RadRangeBase)d;
            if (value is double v)
            {
                return Math.Min(Math.Max(v, range.Minimum), range.Maximum);
            }

            return value;
        }
    }

    /// <summary>A text box with up/down buttons editing a nullable number.</summary>
    public class RadNumericUpDown : RadRangeBase
    {
        private readonly TextBox _text = new() { BorderThickness = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
        private readonly Border _root;
        private readonly UniformGrid _buttons;
        private NumberFormatInfo _numberFormatInfo = NumberFormatInfo.CurrentInfo;
        private bool _updating;

        public RadNumericUpDown()
        {
            var up = new RepeatButton { Content = "\u25B4", Padding = new Thickness(2, 0, 2, 0), Focusable = false, FontSize = 8 };
            var down = new RepeatButton { Content = "\u25BE", Padding = new Thickness(2, 0, 2, 0), Focusable = false, FontSize = 8 };
            // The step is fixed at 1 in this stub; Telerik's range controls expose SmallChange as
            // a settable property.
            up.Click += (s, e) => Step(SmallChange);
            down.Click += (s, e) => Step(-SmallChange);
            _buttons = new UniformGrid { Rows = 2, Columns = 1 };
            _buttons.Children.Add(up);
            _buttons.Children.Add(down);
            DockPanel.SetDock(_buttons, Dock.Right);
            var dock = new DockPanel();
            dock.Children.Add(_buttons);
            dock.Children.Add(_text);
            _root = new Border { BorderBrush = SystemColors.ControlDarkBrush, BorderThickness = new Thickness(1), Background = SystemColors.WindowBrush, Child = dock };
            AddVisualChild(_root);
            ShowValue();
            _text.LostKeyboardFocus += (s, e) => CommitText();
            _text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    CommitText();
                }
                else if (e.Key == Key.Up)
                {
                    Step(SmallChange);
                }
                else if (e.Key == Key.Down)
                {
                    Step(-SmallChange);
                }
            };
            _text.TextChanged += (s, e) =>
            {
                if (UpdateValueEvent == UpdateValueEvent.PropertyChanged && !_updating)
                {
                    CommitText(false);
                }
            };
            _text.SetBinding(TextBox.HorizontalContentAlignmentProperty, new Binding(nameof(HorizontalContentAlignment)) { Source = this });
        }

        public int NumberDecimalDigits { get; set; } = 2;

        public bool IsInteger { get; set; }

        public UpdateValueEvent UpdateValueEvent { get; set; } = UpdateValueEvent.LostFocus;

        /// <summary>True stops typing and the up/down buttons.</summary>
        public bool IsReadOnly
        {
            get => _text.IsReadOnly;
            set
            {
                _text.IsReadOnly = value;
                _buttons.IsEnabled = !value;
            }
        }

        public bool ShowButtons
        {
            get => _buttons.Visibility == Visibility.Visible;
            set => _buttons.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>The number format the value is shown and read with.</summary>
        public NumberFormatInfo NumberFormatInfo
        {
            get => _numberFormatInfo;
            set
            {
                _numberFormatInfo = value ?? NumberFormatInfo.CurrentInfo;
                ShowValue();
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _root;

        protected override Size MeasureOverride(Size constraint)
        {
            _root.Measure(constraint);
            return _root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnValueChanged(double? oldValue, double? newValue)
        {
            if (!_updating)
            {
                ShowValue();
            }

            base.OnValueChanged(oldValue, newValue);
        }

        private void Step(double delta)
        {
            var current = Value ?? Math.Max(0, Minimum);
            Value = Round(current + delta);
        }

        private double Round(double value) => IsInteger ? Math.Round(value) : Math.Round(value, NumberDecimalDigits);

        private void CommitText(bool reformat = true)
        {
            var text = _text.Text.Trim();
            _updating = true;
            try
            {
                if (text.Length == 0)
                {
                    Value = null;
                }
                else if (double.TryParse(text, NumberStyles.Any, _numberFormatInfo, out var parsed))
                {
                    Value = Round(parsed);
                }
            }
            finally
            {
                _updating = false;
            }

            if (reformat)
            {
                ShowValue();
            }
        }

        private void ShowValue()
        {
            _updating = true;
            var digits = IsInteger ? 0 : NumberDecimalDigits;
            _text.Text = Value?.ToString("N" + digits, _numberFormatInfo) ?? string.Empty;
            _updating = false;
        }
    }

    /// <summary>A star rating from 0 to NumberOfItems.</summary>
    public class RadRating : RadRangeBase
    {
        private readonly StackPanel _stars = new() { Orientation = Orientation.Horizontal };

        public RadRating()
        {
            Minimum = 0;
            Maximum = 5;
            AddVisualChild(_stars);
            Build();
        }

        public bool IsReadOnly { get; set; }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _stars;

        protected override Size MeasureOverride(Size constraint)
        {
            _stars.Measure(constraint);
            return _stars.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _stars.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnValueChanged(double? oldValue, double? newValue)
        {
            Paint();
            base.OnValueChanged(oldValue, newValue);
        }

        private void Build()
        {
            _stars.Children.Clear();
            // The stars are built once, from the Maximum of 5 set in the constructor, so a later
            // change to Maximum adds or removes no stars; Telerik's RadRating takes its star count
            // from its NumberOfItems property.
            for (var i = 1; i <= (int)Maximum; i++)
            {
                var star = new TextBlock { Text = "\u2605", FontSize = 16, Cursor = Cursors.Hand, Tag = i };
                star.MouseLeftButtonUp += (s, e) =>
                {
                    if (!IsReadOnly)
                    {
                        Value = (int)((TextBlock)s).Tag;
                    }
                };
                _stars.Children.Add(star);
            }

            Paint();
        }

        private void Paint()
        {
            foreach (TextBlock star in _stars.Children)
            {
                star.Foreground = (int)star.Tag <= (Value ?? 0) ? Brushes.Goldenrod : Brushes.LightGray;
            }
        }
    }

    public class RadProgressBar : ProgressBar
    {
    }

    /// <summary>
    /// A combo box with a text shown while nothing is selected, and a SelectedItems list that
    /// follows the selection (several items when AllowMultipleSelection is on).
    /// </summary>
    public class RadComboBox : ComboBox
    {
        /// <summary>
        /// Nothing in this stub shows EmptyText, so an empty selection looks blank; Telerik's
        /// RadComboBox shows this text while nothing is selected.
        /// </summary>
        public static readonly DependencyProperty EmptyTextProperty =
            DependencyProperty.Register(nameof(EmptyText), typeof(string), typeof(RadComboBox), new PropertyMetadata(null));

        private readonly ObservableCollection<object> _selectedItems = new();
        private bool _syncing;

        public RadComboBox()
        {
            _selectedItems.CollectionChanged += OnSelectedItemsChanged;
        }

        public string EmptyText
        {
            get => (string)GetValue(EmptyTextProperty);
            set => SetValue(EmptyTextProperty, value);
        }

        public bool AllowMultipleSelection { get; set; }

        public bool OpenDropDownOnFocus { get; set; }

        /// <summary>
        /// This stub only maps IsFilteringEnabled onto WPF's text search, which jumps to a matching
        /// item, and never narrows the list; Telerik's RadComboBox filters the drop-down items to
        /// those matching the typed text.
        /// </summary>
        public bool IsFilteringEnabled
        {
            get => IsTextSearchEnabled;
            set => IsTextSearchEnabled = value;
        }

        /// <summary>
        /// TextSearchMode is stored and never read, so matching stays WPF's prefix search whatever
        /// is set; in Telerik's RadComboBox this mode decides how typed text is matched.
        /// </summary>
        public TextSearchMode TextSearchMode { get; set; }

        /// <summary>
        /// The clear-selection button's content and visibility are stored but no button is ever
        /// shown; Telerik's RadComboBox shows a button with this content that clears the selection.
        /// </summary>
        public object ClearSelectionButtonContent { get; set; }

        public Visibility ClearSelectionButtonVisibility { get; set; } = Visibility.Collapsed;

        public IList SelectedItems => _selectedItems;

        protected override DependencyObject GetContainerForItemOverride() => new RadComboBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ComboBoxItem;

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (OpenDropDownOnFocus && !IsDropDownOpen)
            {
                IsDropDownOpen = true;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (!_syncing)
            {
                _syncing = true;
                if (!AllowMultipleSelection)
                {
                    _selectedItems.Clear();
                }

                foreach (var removed in e.RemovedItems)
                {
                    if (!AllowMultipleSelection)
                    {
                        break;
                    }

                    _selectedItems.Remove(removed);
                }

                if (SelectedItem != null && !_selectedItems.Contains(SelectedItem))
                {
                    _selectedItems.Add(SelectedItem);
                }

                _syncing = false;
            }

            base.OnSelectionChanged(e);
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncing)
            {
                return;
            }

            _syncing = true;
            SelectedItem = _selectedItems.Count > 0 ? _selectedItems[_selectedItems.Count - 1] : null;
            _syncing = false;
        }
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    /// <summary>How a TextSearch matches typed text.</summary>
    public enum TextSearchMode
    {
        StartsWith,
        Contains,
        StartsWithCaseSensitive,
        ContainsCaseSensitive,
    }

    /// <summary>Event data of a selection change whose added and removed items are reported.</summary>
    public class SelectionChangeEventArgs : RadRoutedEventArgs
    {
        public SelectionChangeEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems ?? Array.Empty<object>();
            AddedItems = addedItems ?? Array.Empty<object>();
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }
    }

    /// <summary>A list with several selected items, reporting selection as SelectionChangeEventArgs.</summary>
    public class RadMultiColumnComboBox : ListBox
    {
        public RadMultiColumnComboBox()
        {
            SelectionMode = SelectionMode.Extended;
        }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.RemovedItems, e.AddedItems));
        }
    }

    /// <summary>
    /// A text box that suggests matching items in a drop-down; picking one selects it (adding it
    /// to SelectedItems when SelectionMode is Multiple).
    /// </summary>
    public class RadAutoCompleteBox : ComboBox
    {
        private readonly ObservableCollection<object> _selectedItems = new();

        public RadAutoCompleteBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
            StaysOpenOnEdit = true;
        }

        public AutoCompleteSelectionMode SelectionMode { get; set; } = AutoCompleteSelectionMode.Multiple;

        public string TextSearchPath
        {
            get => System.Windows.Controls.TextSearch.GetTextPath(this);
            set => System.Windows.Controls.TextSearch.SetTextPath(this, value);
        }

        /// <summary>The picked items; setting a list picks its items, setting null clears the picks.</summary>
        public IList SelectedItems
        {
            get => _selectedItems;
            set
            {
                if (ReferenceEquals(value, _selectedItems))
                {
                    return;
                }

                _selectedItems.Clear();
                foreach (var item in value ?? Array.Empty<object>())
                {
                    _selectedItems.Add(item);
                }
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            if (SelectionMode == AutoCompleteSelectionMode.Single)
            {
                _selectedItems.Clear();
            }

            foreach (var added in e.AddedItems)
            {
                if (!_selectedItems.Contains(added))
                {
                    _selectedItems.Add(added);
                }
            }

            base.OnSelectionChanged(e);
        }
    }

    public enum AutoCompleteSelectionMode
    {
        Single,
        Multiple,
    }

    /// <summary>Which parts a date/time picker edits.</summary>
    public enum InputMode
    {
        DatePicker,
        TimePicker,
        DateTimePicker,
        DateTime = DateTimePicker,
    }

    /// <summary>
    /// A date picker whose SelectedValue is the full date and time. Beside the date box a time box
    /// lists the times from StartTime to EndTime every TimeInterval (and takes typed times);
    /// InputMode shows the date part, the time part or both. SelectionChanged reports changes.
    /// </summary>
    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register(nameof(SelectedValue), typeof(DateTime?), typeof(RadDateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadDateTimePicker));

        private ComboBox _time;
        private FrameworkElement _datePart;
        private InputMode _inputMode = InputMode.DateTimePicker;
        private TimeSpan _timeInterval = TimeSpan.FromMinutes(60);
        private TimeSpan _startTime = TimeSpan.Zero;
        private TimeSpan _endTime = new(23, 59, 0);
        private bool _syncing;

        public RadDateTimePicker()
        {
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"DatePicker\"><DockPanel>"
                + "<ComboBox x:Name=\"PART_Time\" DockPanel.Dock=\"Right\" IsEditable=\"True\" MinWidth=\"80\"/>"
                + "<Grid x:Name=\"PART_DatePart\"><Grid.ColumnDefinitions><ColumnDefinition/><ColumnDefinition Width=\"Auto\"/></Grid.ColumnDefinitions>"
                + "<Border BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"{TemplateBinding BorderThickness}\" Background=\"{TemplateBinding Background}\">"
                + "<DatePickerTextBox x:Name=\"PART_TextBox\" VerticalContentAlignment=\"Center\"/></Border>"
                + "<Button x:Name=\"PART_Button\" Grid.Column=\"1\" Content=\"&#x25BE;\" Padding=\"3,0\" Focusable=\"False\"/>"
                + "<Popup x:Name=\"PART_Popup\" AllowsTransparency=\"True\" Placement=\"Bottom\" PlacementTarget=\"{Binding ElementName=PART_TextBox}\" StaysOpen=\"False\"/>"
                + "</Grid></DockPanel></ControlTemplate>");
            BorderBrush = SystemColors.ControlDarkBrush;
            BorderThickness = new Thickness(1);
            Background = SystemColors.WindowBrush;
            SelectedDateChanged += (s, e) =>
            {
                if (_syncing)
                {
                    return;
                }

                var time = _inputMode == InputMode.DatePicker ? TimeSpan.Zero : SelectedValue?.TimeOfDay ?? TimeSpan.Zero;
                SelectedValue = SelectedDate?.Date + time;
            };
        }

        public DateTime? SelectedValue
        {
            get => (DateTime?)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        public InputMode InputMode
        {
            get => _inputMode;
            set
            {
                _inputMode = value;
                UpdateParts();
            }
        }

        public TimeSpan TimeInterval
        {
            get => _timeInterval;
            set
            {
                _timeInterval = value;
                FillTimes();
            }
        }

        public TimeSpan StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                FillTimes();
            }
        }

        public TimeSpan EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                FillTimes();
            }
        }

        public DateTime? SelectableDateStart
        {
            get => DisplayDateStart;
            set => DisplayDateStart = value;
        }

        public DateTime? SelectableDateEnd
        {
            get => DisplayDateEnd;
            set => DisplayDateEnd = value;
        }

        /// <summary>True shows the value but takes no input.</summary>
        public bool IsReadOnly
        {
            get => !IsHitTestVisible;
            set
            {
                IsHitTestVisible = !value;
                Focusable = !value;
            }
        }

        public CultureInfo Culture
        {
            get => Language.GetSpecificCulture();
            set => Language = System.Windows.Markup.XmlLanguage.GetLanguage(value.IetfLanguageTag);
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _datePart = GetTemplateChild("PART_DatePart") as FrameworkElement;
            _time = GetTemplateChild("PART_Time") as ComboBox;
            if (_time != null)
            {
                _time.SelectionChanged += (s, e) =>
                {
                    if (!_syncing && _time.SelectedItem is string text)
                    {
                        CommitTime(text);
                    }
                };
                _time.LostKeyboardFocus += (s, e) => CommitTime(_time.Text);
                _time.KeyDown += (s, e) =>
                {
                    if (e.Key == Key.Enter)
                    {
                        CommitTime(_time.Text);
                    }
                };
            }

            FillTimes();
            UpdateParts();
            ShowTime();
        }

        private void CommitTime(string text)
        {
            if (_syncing)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                if (_inputMode == InputMode.TimePicker)
                {
                    SelectedValue = null;
                }

                return;
            }

            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out var parsed))
            {
                SelectedValue = (SelectedValue?.Date ?? SelectedDate ?? DateTime.Today).Date + parsed.TimeOfDay;
            }
        }

        private void FillTimes()
        {
            if (_time == null)
            {
                return;
            }

            var times = new System.Collections.Generic.List<string>();
            var step = _timeInterval > TimeSpan.Zero ? _timeInterval : TimeSpan.FromMinutes(60);
            for (var t = _startTime; t <= _endTime; t += step)
            {
                times.Add(DateTime.Today.Add(t).ToString("t", CultureInfo.CurrentCulture));
            }

            _syncing = true;
            _time.ItemsSource = times;
            _syncing = false;
            ShowTime();
        }

        private void UpdateParts()
        {
            if (_datePart != null)
            {
                _datePart.Visibility = _inputMode == InputMode.TimePicker ? Visibility.Collapsed : Visibility.Visible;
            }

            if (_time != null)
            {
                _time.Visibility = _inputMode == InputMode.DatePicker ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void ShowTime()
        {
            if (_time == null)
            {
                return;
            }

            _syncing = true;
            _time.Text = SelectedValue == null ? string.Empty : SelectedValue.Value.ToString("t", CultureInfo.CurrentCulture);
            _syncing = false;
        }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            picker._syncing = true;
            picker.SelectedDate = ((DateTime?)e.NewValue)?.Date;
            picker._syncing = false;
            picker.ShowTime();
            picker.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent,
                e.OldValue == null ? Array.Empty<object>() : new[] { e.OldValue },
                e.NewValue == null ? Array.Empty<object>() : new[] { e.NewValue }));
        }
    }

    public class RadDatePicker : RadDateTimePicker
    {
        public RadDatePicker()
        {
            InputMode = InputMode.DatePicker;
        }
    }

    public class RadTimePicker : RadDateTimePicker
    {
        public RadTimePicker()
        {
            InputMode = InputMode.TimePicker;
        }
    }

    /// <summary>Picks a colour from a palette of named colours.</summary>
    public class RadColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(Color), typeof(RadColorPicker),
                new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public RadColorPicker()
        {
            var template = new DataTemplate();
            var swatch = new FrameworkElementFactory(typeof(Border));
            swatch.SetValue(WidthProperty, 16.0);
            swatch.SetValue(HeightProperty, 16.0);
            swatch.SetBinding(Border.BackgroundProperty, new Binding());
            template.VisualTree = swatch;
            ItemTemplate = template;
            ItemsSource = typeof(Colors).GetProperties()
                .Select(p => new SolidColorBrush((Color)p.GetValue(null)))
                .ToList();
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public event EventHandler SelectedColorChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is SolidColorBrush brush)
            {
                SelectedColor = brush.Color;
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadColorPicker)d).SelectedColorChanged?.Invoke(d, EventArgs.Empty);
        }
    }
}
