// Stand-in for Telerik UI for WPF, written from this program's calls: menus, menu items and
// context menus on WPF's Menu, MenuItem and ContextMenu, with Telerik's Click/ItemClick events.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows;

namespace Telerik.Windows.Controls
{
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);

    /// <summary>
    /// A menu item whose Click is a bubbling RadRoutedEventArgs event; IsSeparator turns it into a
    /// separator line.
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        public static new readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public static readonly DependencyProperty IsSeparatorProperty =
            DependencyProperty.Register(nameof(IsSeparator), typeof(bool), typeof(RadMenuItem), new PropertyMetadata(false, OnIsSeparatorChanged));

        public static readonly DependencyProperty IconTemplateProperty =
            DependencyProperty.Register(nameof(IconTemplate), typeof(DataTemplate), typeof(RadMenuItem), new PropertyMetadata(null, OnIconTemplateChanged));

        static RadMenuItem()
        {
            IconProperty.OverrideMetadata(typeof(RadMenuItem), new FrameworkPropertyMetadata(null, OnIconChanged));
        }

        public bool IsSeparator
        {
            get => (bool)GetValue(IsSeparatorProperty);
            set => SetValue(IsSeparatorProperty, value);
        }

        /// <summary>The template the Icon is shown with.</summary>
        public DataTemplate IconTemplate
        {
            get => (DataTemplate)GetValue(IconTemplateProperty);
            set => SetValue(IconTemplateProperty, value);
        }

        public new event RadRoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is MenuItem || item is Separator;

        private static void OnIconTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadMenuItem)d;
            var icon = item.Icon is TemplatedIcon wrapped ? wrapped.Content : item.Icon;
            item.Icon = e.NewValue == null ? icon : new TemplatedIcon { Content = icon, ContentTemplate = (DataTemplate)e.NewValue };
        }

        /// <summary>An Icon set after IconTemplate is shown through the template too.</summary>
        private static void OnIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadMenuItem)d;
            if (item.IconTemplate != null && e.NewValue != null && e.NewValue is not TemplatedIcon)
            {
                item.Icon = new TemplatedIcon { Content = e.NewValue, ContentTemplate = item.IconTemplate };
            }
        }

        /// <summary>An icon shown through IconTemplate.</summary>
        private sealed class TemplatedIcon : ContentPresenter
        {
        }

        private static void OnIsSeparatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadMenuItem)d;
            if ((bool)e.NewValue)
            {
                item.Template = TemplateFactory.Parse(
                    "<ControlTemplate TargetType=\"MenuItem\"><Separator Margin=\"2,2\"/></ControlTemplate>");
                item.Focusable = false;
                item.IsHitTestVisible = false;
            }
            else
            {
                item.ClearValue(TemplateProperty);
                item.ClearValue(FocusableProperty);
                item.ClearValue(IsHitTestVisibleProperty);
            }
        }
    }

    /// <summary>A menu item that holds other content (filled by the program) in its drop-down.</summary>
    public class RadMenuGroupItem : RadMenuItem
    {
    }

    /// <summary>A menu bar that can also stand vertically.</summary>
    public class RadMenu : Menu
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(RadMenu), new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is MenuItem || item is Separator;

        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, e.NewValue);
            ((Menu)d).ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }

    /// <summary>
    /// A context menu whose ItemClick reports the clicked RadMenuItem as OriginalSource. Attached
    /// with RadContextMenu.ContextMenu it opens on right-click, or on the routed event EventName
    /// names (for example Click).
    /// </summary>
    public class RadContextMenu : ContextMenu
    {
        public static readonly RoutedEvent ItemClickEvent =
            EventManager.RegisterRoutedEvent("ItemClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadContextMenu));

        public static new readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null, OnContextMenuChanged));

        public RadContextMenu()
        {
            AddHandler(RadMenuItem.ClickEvent, new RadRoutedEventHandler((s, e) => RaiseEvent(new RadRoutedEventArgs(ItemClickEvent, e.OriginalSource))));
        }

        public string EventName { get; set; }

        /// <summary>The element the menu last opened on.</summary>
        public UIElement UIElement { get; private set; }

        public event RadRoutedEventHandler ItemClick
        {
            add => AddHandler(ItemClickEvent, value);
            remove => RemoveHandler(ItemClickEvent, value);
        }

        public static RadContextMenu GetContextMenu(DependencyObject element) => (RadContextMenu)element.GetValue(ContextMenuProperty);

        public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);

        protected override void OnOpened(RoutedEventArgs e)
        {
            UIElement = PlacementTarget;
            base.OnOpened(e);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadMenuItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is MenuItem || item is Separator;

        private static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FrameworkElement element || e.NewValue is not RadContextMenu menu)
            {
                return;
            }

            // XAML hands the menu over before it sets the menu's EventName, so it is attached once the XAML is read.
            element.Dispatcher.BeginInvoke(new Action(() => Attach(element, menu)));
        }

        private static void Attach(FrameworkElement element, RadContextMenu menu)
        {
            if (string.IsNullOrEmpty(menu.EventName))
            {
                element.ContextMenu = menu;
                return;
            }

            var routedEvent = EventManager.GetRoutedEvents()
                .FirstOrDefault(r => r.Name == menu.EventName && r.OwnerType.IsInstanceOfType(element));
            if (routedEvent == null)
            {
                element.ContextMenu = menu;
                return;
            }

            element.AddHandler(routedEvent, new RoutedEventHandler((s, args) =>
            {
                menu.PlacementTarget = element;
                menu.Placement = PlacementMode.Bottom;
                menu.DataContext = element.DataContext;
                menu.IsOpen = true;
            }), true);
        }
    }
}
