// Stand-in for Telerik UI for WPF, written from this program's calls: RadWindow as a WPF Window,
// its alert/confirm dialogs as message boxes, desktop alerts, themes and tooltip helpers.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>Data of a closed RadWindow or dialog.</summary>
    public class WindowClosedEventArgs : EventArgs
    {
        public bool? DialogResult { get; set; }
    }

    /// <summary>Data of a RadWindow about to close; Cancel = true keeps it open.</summary>
    public class WindowPreviewClosedEventArgs : EventArgs
    {
        public bool? Cancel { get; set; }
    }

    /// <summary>What RadWindow.Alert and Confirm show.</summary>
    public class DialogParameters
    {
        public object Content { get; set; }

        public object Header { get; set; }

        public ContentControl Owner { get; set; }

        public WindowStartupLocation? DialogStartupLocation { get; set; }

        public Style WindowStyle { get; set; }

        public EventHandler<WindowClosedEventArgs> Closed { get; set; }
    }

    /// <summary>
    /// A top-level window. Header is the title, Owner takes any content control inside the owner
    /// window, DialogResult may be set at any time, and closing raises PreviewClosed (cancellable)
    /// then Closed with the dialog result. A closed window can be shown again: it only hides,
    /// except the application's main window, whose close ends the program; shown again, it starts
    /// with the dialog result last set while it was hidden (none if never) and raises Loaded.
    /// </summary>
    public class RadWindow : Window
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(object), typeof(RadWindow), new PropertyMetadata(null, OnHeaderChanged));

        private ContentControl _owner;
        private object _icon;
        private bool _closingForGood;
        private bool? _dialogResult;
        private bool? _resultSetWhileHidden;

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>The window owning this one, given as the window or any control in it.</summary>
        public new ContentControl Owner
        {
            get => _owner ?? base.Owner;
            set
            {
                _owner = value;
                TryApplyOwner();
            }
        }

        /// <summary>The result reported to ShowDialog and Closed; setting it does not close.</summary>
        public new bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                if (!IsVisible)
                {
                    _resultSetWhileHidden = value;
                }
            }
        }

        /// <summary>Any content for the icon; an image source also becomes the window icon.</summary>
        public new object Icon
        {
            get => _icon ?? base.Icon;
            set
            {
                _icon = value;
                if (value is ImageSource source)
                {
                    base.Icon = source;
                }
                else if (value is Image { Source: { } imageSource })
                {
                    base.Icon = imageSource;
                }
            }
        }

        public event EventHandler<WindowPreviewClosedEventArgs> PreviewClosed;

        public new event EventHandler<WindowClosedEventArgs> Closed;

        public new void Show()
        {
            Open();
            base.Show();
        }

        public new bool? ShowDialog()
        {
            Open();
            base.ShowDialog();
            return DialogResult;
        }

        public void BringToFront()
        {
            if (IsVisible)
            {
                Activate();
            }
        }

        public static void Alert(object content)
        {
            Alert(new DialogParameters { Content = content });
        }

        public static void Alert(DialogParameters parameters)
        {
            ShowMessage(parameters, MessageBoxButton.OK);
            parameters.Closed?.Invoke(null, new WindowClosedEventArgs { DialogResult = true });
        }

        public static void Confirm(DialogParameters parameters)
        {
            var result = ShowMessage(parameters, MessageBoxButton.OKCancel);
            parameters.Closed?.Invoke(null, new WindowClosedEventArgs { DialogResult = result == MessageBoxResult.OK });
        }

        private static MessageBoxResult ShowMessage(DialogParameters parameters, MessageBoxButton buttons)
        {
            var text = parameters.Content?.ToString() ?? string.Empty;
            var caption = parameters.Header?.ToString() ?? string.Empty;
            var owner = parameters.Owner == null ? null : GetWindow(parameters.Owner);
            return owner != null
                ? MessageBox.Show(owner, text, caption, buttons)
                : MessageBox.Show(text, caption, buttons);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // A hidden window was closed already; when the program ends it goes unasked.
            if (e.Cancel || !IsVisible)
            {
                return;
            }

            var args = new WindowPreviewClosedEventArgs();
            PreviewClosed?.Invoke(this, args);
            if (args.Cancel == true)
            {
                e.Cancel = true;
                return;
            }

            if (!ReferenceEquals(Application.Current?.MainWindow, this))
            {
                e.Cancel = true;
                Hide();
                Closed?.Invoke(this, new WindowClosedEventArgs { DialogResult = DialogResult });
                return;
            }

            _closingForGood = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (_closingForGood)
            {
                Closed?.Invoke(this, new WindowClosedEventArgs { DialogResult = DialogResult });
            }
        }

        /// <summary>Each opening starts as a new window's: the dialog result set before showing, and Loaded raised once shown again.</summary>
        private void Open()
        {
            TryApplyOwner();
            if (IsLoaded && !IsVisible)
            {
                DialogResult = _resultSetWhileHidden;
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () => RaiseEvent(new RoutedEventArgs(LoadedEvent, this)));
            }
        }

        private void TryApplyOwner()
        {
            var window = _owner == null ? null : _owner as Window ?? GetWindow(_owner);
            if (window == null || ReferenceEquals(window, this))
            {
                return;
            }

            if (new WindowInteropHelper(window).Handle != IntPtr.Zero)
            {
                base.Owner = window;
            }
        }

        private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Window)d).Title = e.NewValue?.ToString() ?? string.Empty;
        }
    }

    /// <summary>Theme a control is drawn in; the stand-in keeps WPF's own look.</summary>
    public class Theme
    {
    }

    public class VisualStudio2013Theme : Theme
    {
    }

    /// <summary>Holds the theme set on a control.</summary>
    public static class StyleManager
    {
        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(StyleManager), new PropertyMetadata(null));

        public static void SetTheme(DependencyObject element, Theme value) => element.SetValue(ThemeProperty, value);
    }

    /// <summary>Tooltip settings, done through WPF's ToolTipService.</summary>
    public static class RadToolTipService
    {
        public static readonly DependencyProperty ToolTipContentTemplateProperty =
            DependencyProperty.RegisterAttached("ToolTipContentTemplate", typeof(DataTemplate), typeof(RadToolTipService), new PropertyMetadata(null, OnTemplateChanged));

        public static void SetInitialShowDelay(DependencyObject element, int value) => ToolTipService.SetInitialShowDelay(element, value);

        public static void SetShowDuration(DependencyObject element, int value) => ToolTipService.SetShowDuration(element, value);

        public static void SetToolTipContent(DependencyObject element, object value)
        {
            var toolTip = GetOrCreateToolTip(element);
            toolTip.Content = value;
        }

        public static void SetToolTipContentTemplate(DependencyObject element, DataTemplate value) => element.SetValue(ToolTipContentTemplateProperty, value);

        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GetOrCreateToolTip(d).ContentTemplate = (DataTemplate)e.NewValue;
        }

        private static ToolTip GetOrCreateToolTip(DependencyObject element)
        {
            if (ToolTipService.GetToolTip(element) is ToolTip existing)
            {
                return existing;
            }

            var toolTip = new ToolTip { ContentTemplate = (DataTemplate)element.GetValue(ToolTipContentTemplateProperty) };
            ToolTipService.SetToolTip(element, toolTip);
            return toolTip;
        }
    }

    /// <summary>A toast: header, icon and content shown by RadDesktopAlertManager.</summary>
    public class RadDesktopAlert : ContentControl
    {
        public object Header { get; set; }

        public object Icon { get; set; }

        public double IconColumnWidth { get; set; } = double.NaN;

        public Thickness IconMargin { get; set; }

        public int ShowDuration { get; set; } = 5000;

        public bool ShowCloseButton { get; set; } = true;

        public bool ShowInTaskSwitcher { get; set; }

        public event EventHandler<RadRoutedEventArgs> Click;

        public event EventHandler<RadRoutedEventArgs> Closed;

        internal void RaiseClick() => Click?.Invoke(this, new RadRoutedEventArgs());

        internal void RaiseClosed() => Closed?.Invoke(this, new RadRoutedEventArgs());
    }

    /// <summary>Shows desktop alerts in small windows stacked at the bottom right of the screen.</summary>
    public class RadDesktopAlertManager
    {
        private const double AlertWidth = 340;
        private const double Gap = 8;
        private int _openCount;

        public void ShowAlert(RadDesktopAlert alert, bool useAnimation)
        {
            var iconColumn = new ColumnDefinition { Width = double.IsNaN(alert.IconColumnWidth) ? GridLength.Auto : new GridLength(alert.IconColumnWidth) };
            var body = new Grid { Margin = new Thickness(8) };
            body.ColumnDefinitions.Add(iconColumn);
            body.ColumnDefinitions.Add(new ColumnDefinition());
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            body.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            body.RowDefinitions.Add(new RowDefinition());

            var icon = new ContentPresenter { Content = alert.Icon, Margin = alert.IconMargin };
            Grid.SetRowSpan(icon, 2);
            var header = new TextBlock { Text = alert.Header?.ToString(), FontWeight = FontWeights.SemiBold };
            Grid.SetColumn(header, 1);
            Grid.SetColumn(alert, 1);
            Grid.SetRow(alert, 1);
            body.Children.Add(icon);
            body.Children.Add(header);
            body.Children.Add(alert);

            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = alert.ShowInTaskSwitcher,
                Topmost = true,
                ShowActivated = false,
                Width = AlertWidth,
                SizeToContent = SizeToContent.Height,
                Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Background = SystemColors.WindowBrush, Child = body },
            };

            if (alert.ShowCloseButton)
            {
                var close = new Button { Content = "✕", VerticalAlignment = VerticalAlignment.Top, Padding = new Thickness(4, 0, 4, 0) };
                Grid.SetColumn(close, 2);
                close.Click += (s, e) => window.Close();
                body.Children.Add(close);
            }

            body.MouseLeftButtonUp += (s, e) =>
            {
                if (!(e.OriginalSource is DependencyObject source && (source as Button ?? source.GetVisualParent<Button>()) != null))
                {
                    alert.RaiseClick();
                }
            };

            var slot = _openCount++;
            window.Loaded += (s, e) =>
            {
                var area = SystemParameters.WorkArea;
                window.Left = area.Right - window.ActualWidth - Gap;
                window.Top = area.Bottom - (window.ActualHeight + Gap) * (slot + 1);
            };

            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(Math.Max(alert.ShowDuration, 1)) };
            timer.Tick += (s, e) => window.Close();
            window.Closed += (s, e) =>
            {
                timer.Stop();
                body.Children.Remove(alert);
                _openCount = Math.Max(0, _openCount - 1);
                alert.RaiseClosed();
            };

            window.Show();
            timer.Start();
        }
    }
}

namespace Telerik.Windows.Controls.Navigation
{
    /// <summary>Window-level settings of a RadWindow, set straight on the WPF window.</summary>
    public static class RadWindowInteropHelper
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.RegisterAttached("Title", typeof(string), typeof(RadWindowInteropHelper), new PropertyMetadata(null, OnTitleChanged));

        public static readonly DependencyProperty ShowInTaskbarProperty =
            DependencyProperty.RegisterAttached("ShowInTaskbar", typeof(bool), typeof(RadWindowInteropHelper), new PropertyMetadata(false, OnShowInTaskbarChanged));

        public static void SetTitle(DependencyObject element, string value) => element.SetValue(TitleProperty, value);

        public static void SetShowInTaskbar(DependencyObject element, bool value) => element.SetValue(ShowInTaskbarProperty, value);

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window)
            {
                window.Title = (string)e.NewValue ?? string.Empty;
            }
        }

        private static void OnShowInTaskbarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window)
            {
                window.ShowInTaskbar = (bool)e.NewValue;
            }
        }
    }
}
