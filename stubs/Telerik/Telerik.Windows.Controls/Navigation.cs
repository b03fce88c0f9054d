// Stand-in for Telerik UI for WPF, written from this program's calls: tab controls, tree views,
// list boxes, expanders, panel and outlook bars, the navigation view and the wizard, on the
// nearest WPF controls.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows;

namespace Telerik.Windows.Controls
{
    public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);

    /// <summary>Selection change data of the Telerik selectors.</summary>
    public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
    {
        public RadSelectionChangedEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems)
            : base(routedEvent, removedItems, addedItems)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            if (genericHandler is RadSelectionChangedEventHandler handler)
            {
                handler(genericTarget, this);
            }
            else
            {
                base.InvokeEventHandler(genericHandler, genericTarget);
            }
        }
    }

    public class PreviewTabChangedEventArgs : RadRoutedEventArgs
    {
        public PreviewTabChangedEventArgs(RadTabItem tabItem)
        {
            TabItem = tabItem;
        }

        public RadTabItem TabItem { get; }

        public bool Cancel { get; set; }
    }

    public class TabChangedEventArgs : RadRoutedEventArgs
    {
        public TabChangedEventArgs(RadTabItem tabItem)
        {
            TabItem = tabItem;
        }

        public RadTabItem TabItem { get; }
    }

    public class ItemReorderedEventArgs : RadRoutedEventArgs
    {
        public ItemReorderedEventArgs(object item, int oldIndex, int newIndex)
        {
            Item = item;
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public object Item { get; }

        public int OldIndex { get; }

        public int NewIndex { get; }
    }

    /// <summary>
    /// A tab control. Tabs can be dragged to a new place when AllowDragReorder is on, and closed
    /// from a close button on their header when the control has PreviewTabClosed or TabClosed
    /// listeners.
    /// </summary>
    public class RadTabControl : System.Windows.Controls.TabControl
    {
        public static new readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(RadSelectionChangedEventHandler), typeof(RadTabControl));

        private RadTabItem _dragged;
        private EventHandler<PreviewTabChangedEventArgs> _previewTabClosed;
        private EventHandler<TabChangedEventArgs> _tabClosed;

        public bool AllowDragReorder { get; set; }

        public new event RadSelectionChangedEventHandler SelectionChanged
        {
            add => AddHandler(SelectionChangedEvent, value);
            remove => RemoveHandler(SelectionChangedEvent, value);
        }

        public event EventHandler<ItemReorderedEventArgs> ItemReordered;

        public event EventHandler<PreviewTabChangedEventArgs> PreviewTabClosed
        {
            add => _previewTabClosed += value;
            remove => _previewTabClosed -= value;
        }

        public event EventHandler<TabChangedEventArgs> TabClosed
        {
            add => _tabClosed += value;
            remove => _tabClosed -= value;
        }

        internal bool CanCloseTabs => _previewTabClosed != null || _tabClosed != null;

        /// <summary>Closes a tab: PreviewTabClosed may cancel, then the item leaves the control.</summary>
        internal void CloseTab(RadTabItem tab)
        {
            var preview = new PreviewTabChangedEventArgs(tab);
            _previewTabClosed?.Invoke(this, preview);
            if (preview.Cancel)
            {
                return;
            }

            var item = ItemContainerGenerator.ItemFromContainer(tab);
            if (ItemsSource is IList list && !list.IsReadOnly && item != DependencyProperty.UnsetValue)
            {
                list.Remove(item);
            }
            else if (ItemsSource == null)
            {
                Items.Remove(tab);
            }

            _tabClosed?.Invoke(this, new TabChangedEventArgs(tab));
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTabItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TabItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is RadTabItem tab && CanCloseTabs)
            {
                tab.AddCloseButton();
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RaiseEvent(new RadSelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _dragged = AllowDragReorder ? FindTab(e.OriginalSource as DependencyObject) : null;
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            var target = FindTab(e.OriginalSource as DependencyObject);
            if (_dragged != null && target != null && !ReferenceEquals(_dragged, target))
            {
                Reorder(_dragged, target);
            }

            _dragged = null;
        }

        private void Reorder(RadTabItem dragged, RadTabItem target)
        {
            var oldIndex = ItemContainerGenerator.IndexFromContainer(dragged);
            var newIndex = ItemContainerGenerator.IndexFromContainer(target);
            if (oldIndex < 0 || newIndex < 0)
            {
                return;
            }

            var item = Items[oldIndex];
            if (ItemsSource is IList list && !list.IsReadOnly)
            {
                if (ItemsSource.GetType().GetMethod("Move", new[] { typeof(int), typeof(int) }) is { } move)
                {
                    move.Invoke(ItemsSource, new object[] { oldIndex, newIndex });
                }
                else
                {
                    list.RemoveAt(oldIndex);
                    list.Insert(newIndex, item);
                }
            }
            else if (ItemsSource == null)
            {
                Items.RemoveAt(oldIndex);
                Items.Insert(newIndex, item);
            }
            else
            {
                return;
            }

            SelectedItem = item;
            ItemReordered?.Invoke(this, new ItemReorderedEventArgs(item, oldIndex, newIndex));
        }

        private static RadTabItem FindTab(DependencyObject element) => element as RadTabItem ?? element.GetVisualParent<RadTabItem>();
    }

    public class RadTabItem : TabItem
    {
        private bool _hasCloseButton;

        /// <summary>What stands for the tab in the list of tabs.</summary>
        public object DropDownContent { get; set; }

        internal void AddCloseButton()
        {
            if (_hasCloseButton)
            {
                return;
            }

            _hasCloseButton = true;
            var inner = HeaderTemplate;
            var template = new DataTemplate();
            var dock = new FrameworkElementFactory(typeof(DockPanel));
            var close = new FrameworkElementFactory(typeof(Button));
            close.SetValue(ContentControl.ContentProperty, "\u2715");
            close.SetValue(DockPanel.DockProperty, Dock.Right);
            close.SetValue(MarginProperty, new Thickness(6, 0, 0, 0));
            close.SetValue(PaddingProperty, new Thickness(2, 0, 2, 0));
            close.SetValue(BorderThicknessProperty, new Thickness(0));
            close.SetValue(BackgroundProperty, Brushes.Transparent);
            close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                e.Handled = true;
                var tab = ((DependencyObject)s).GetVisualParent<RadTabItem>();
                if (tab != null && ItemsControl.ItemsControlFromItemContainer(tab) is RadTabControl owner)
                {
                    owner.CloseTab(tab);
                }
            }));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding());
            presenter.SetValue(ContentPresenter.ContentTemplateProperty, inner);
            presenter.SetValue(ContentPresenter.ContentTemplateSelectorProperty, HeaderTemplateSelector);
            dock.AppendChild(close);
            dock.AppendChild(presenter);
            template.VisualTree = dock;
            HeaderTemplate = template;
        }
    }

    public class RadListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxItem;
    }

    public class RadListBoxItem : ListBoxItem
    {
    }

    /// <summary>An expander whose Expanded and Collapsed handlers take RadRoutedEventArgs.</summary>
    public class RadExpander : Expander
    {
        public static new readonly RoutedEvent ExpandedEvent =
            EventManager.RegisterRoutedEvent("Expanded", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadExpander));

        public static new readonly RoutedEvent CollapsedEvent =
            EventManager.RegisterRoutedEvent("Collapsed", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadExpander));

        public new event RadRoutedEventHandler Expanded
        {
            add => AddHandler(ExpandedEvent, value);
            remove => RemoveHandler(ExpandedEvent, value);
        }

        public new event RadRoutedEventHandler Collapsed
        {
            add => AddHandler(CollapsedEvent, value);
            remove => RemoveHandler(CollapsedEvent, value);
        }

        protected override void OnExpanded()
        {
            base.OnExpanded();
            RaiseEvent(new RadRoutedEventArgs(ExpandedEvent, this));
        }

        protected override void OnCollapsed()
        {
            base.OnCollapsed();
            RaiseEvent(new RadRoutedEventArgs(CollapsedEvent, this));
        }
    }

    /// <summary>
    /// A tree view. Selected, ItemClick, Checked and Unchecked report the RadTreeViewItem as
    /// OriginalSource; IsOptionElementsEnabled puts a check box before every item.
    /// </summary>
    public class RadTreeView : System.Windows.Controls.TreeView
    {
        public static readonly RoutedEvent SelectedEvent =
            EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent ItemClickEvent =
            EventManager.RegisterRoutedEvent("ItemClick", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent CheckedEvent =
            EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public static readonly RoutedEvent UncheckedEvent =
            EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadTreeView));

        public RadTreeView()
        {
            AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler((s, e) =>
            {
                if (e.OriginalSource is RadTreeViewItem item)
                {
                    item.RaiseEvent(new RadRoutedEventArgs(SelectedEvent, item));
                }
            }));
        }

        public bool IsOptionElementsEnabled { get; set; }

        public event RadRoutedEventHandler Selected
        {
            add => AddHandler(SelectedEvent, value);
            remove => RemoveHandler(SelectedEvent, value);
        }

        public event RadRoutedEventHandler ItemClick
        {
            add => AddHandler(ItemClickEvent, value);
            remove => RemoveHandler(ItemClickEvent, value);
        }

        public event RadRoutedEventHandler Checked
        {
            add => AddHandler(CheckedEvent, value);
            remove => RemoveHandler(CheckedEvent, value);
        }

        public event RadRoutedEventHandler Unchecked
        {
            add => AddHandler(UncheckedEvent, value);
            remove => RemoveHandler(UncheckedEvent, value);
        }

        public static readonly new DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(RadTreeView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        /// <summary>The selected item, following the selection; set, it selects the item's container (null clears it).</summary>
        public new object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            SetCurrentValue(SelectedItemProperty, e.NewValue);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (RadTreeView)d;
            var selected = ((System.Windows.Controls.TreeView)tree).SelectedItem;
            if (!ReferenceEquals(e.NewValue, selected) && ContainerOf(tree, e.NewValue ?? selected) is { } container)
            {
                container.IsSelected = e.NewValue != null;
            }
        }

        /// <summary>The generated container of an item at any depth.</summary>
        private static TreeViewItem ContainerOf(ItemsControl parent, object item) =>
            item as TreeViewItem ?? parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem
            ?? parent.Items.Cast<object>().Select(i => parent.ItemContainerGenerator.ContainerFromItem(i) as ItemsControl)
                .Where(c => c != null).Select(c => ContainerOf(c, item)).FirstOrDefault(c => c != null);

        public void ExpandAll()
        {
            foreach (var item in Items)
            {
                if ((item as TreeViewItem ?? ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem) is { } container)
                {
                    container.ExpandSubtree();
                }
            }
        }

        public void CollapseAll()
        {
            foreach (var item in Items)
            {
                if ((item as RadTreeViewItem ?? ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem) is { } container)
                {
                    container.CollapseAll();
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeViewItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            (element as RadTreeViewItem)?.PrepareOptionElement(IsOptionElementsEnabled);
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(RadTreeViewItem),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCheckedChanged));

        private bool _hasOption;

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public void CollapseAll()
        {
            IsExpanded = false;
            foreach (var item in Items)
            {
                if ((item as RadTreeViewItem ?? ItemContainerGenerator.ContainerFromItem(item) as RadTreeViewItem) is { } container)
                {
                    container.CollapseAll();
                }
            }
        }

        internal void PrepareOptionElement(bool enabled)
        {
            if (!enabled || _hasOption)
            {
                return;
            }

            _hasOption = true;
            var inner = HeaderTemplate;
            var template = new DataTemplate();
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            check.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            check.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsChecked)) { Source = this, Mode = BindingMode.TwoWay });
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding());
            presenter.SetValue(ContentPresenter.ContentTemplateProperty, inner);
            panel.AppendChild(check);
            panel.AppendChild(presenter);
            template.VisualTree = panel;
            HeaderTemplate = template;
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeViewItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            (element as RadTreeViewItem)?.PrepareOptionElement(_hasOption);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!e.Handled && e.OriginalSource is DependencyObject source && ReferenceEquals(source as TreeViewItem ?? source.GetVisualParent<TreeViewItem>(), this))
            {
                RaiseEvent(new RadRoutedEventArgs(RadTreeView.ItemClickEvent, this));
            }
        }

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (RadTreeViewItem)d;
            if (e.NewValue is bool value)
            {
                item.RaiseEvent(new RadRoutedEventArgs(value ? RadTreeView.CheckedEvent : RadTreeView.UncheckedEvent, item));
            }
        }
    }

    public enum PanelBarExpandMode
    {
        Single,
        Multiple,
    }

    /// <summary>An accordion of expandable items; in Single mode one item is open at a time.</summary>
    public class RadPanelBar : System.Windows.Controls.TreeView
    {
        public RadPanelBar()
        {
            AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler((s, e) =>
            {
                if (ExpandMode != PanelBarExpandMode.Single || e.OriginalSource is not TreeViewItem opened)
                {
                    return;
                }

                foreach (var item in Items)
                {
                    if ((item as TreeViewItem ?? ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem) is { } other && !ReferenceEquals(other, opened)
                        && ItemsControlFromItemContainer(opened) == this)
                    {
                        other.IsExpanded = false;
                    }
                }
            }));
        }

        public PanelBarExpandMode ExpandMode { get; set; } = PanelBarExpandMode.Multiple;

        public void ExpandAll() => SetExpanded(true);

        public void CollapseAll() => SetExpanded(false);

        private void SetExpanded(bool expanded)
        {
            foreach (var item in Items)
            {
                if ((item as TreeViewItem ?? ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem) is { } container)
                {
                    container.IsExpanded = expanded;
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadPanelBarItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeViewItem;
    }

    public class RadPanelBarItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadPanelBarItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeViewItem;
    }

    /// <summary>A side bar of sections, one shown at a time.</summary>
    public class RadOutlookBar : System.Windows.Controls.TabControl
    {
        public static readonly DependencyProperty IsMinimizedProperty =
            DependencyProperty.Register(nameof(IsMinimized), typeof(bool), typeof(RadOutlookBar), new PropertyMetadata(false, (d, e) => MinimizeHelper.Apply((System.Windows.Controls.TabControl)d)));

        public RadOutlookBar()
        {
            TabStripPlacement = Dock.Bottom;
        }

        /// <summary>True shows only the section headers.</summary>
        public bool IsMinimized
        {
            get => (bool)GetValue(IsMinimizedProperty);
            set => SetValue(IsMinimizedProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            MinimizeHelper.Apply(this);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadOutlookBarItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TabItem;
    }

    public class RadOutlookBarItem : TabItem
    {
        public object Title
        {
            get => Header;
            set => Header = value;
        }
    }

    /// <summary>A navigation pane of items beside the page content.</summary>
    [ContentProperty(nameof(Items))]
    public class RadNavigationView : ItemsControl
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(RadNavigationView), new PropertyMetadata(null));

        public static readonly DependencyProperty PaneFooterProperty =
            DependencyProperty.Register(nameof(PaneFooter), typeof(object), typeof(RadNavigationView), new PropertyMetadata(null));

        public static readonly DependencyProperty IsPaneOpenProperty =
            DependencyProperty.Register(nameof(IsPaneOpen), typeof(bool), typeof(RadNavigationView), new PropertyMetadata(true));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(RadNavigationView), new PropertyMetadata(null, OnSelectedItemChanged));

        public RadNavigationView()
        {
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"ItemsControl\"><DockPanel>"
                + "<DockPanel DockPanel.Dock=\"Left\" x:Name=\"Pane\" Width=\"240\" Background=\"{x:Static SystemColors.ControlBrush}\">"
                + "<ToggleButton DockPanel.Dock=\"Top\" HorizontalAlignment=\"Left\" Content=\"&#x2630;\" Padding=\"6,2\" Margin=\"2\" IsChecked=\"{Binding IsPaneOpen, RelativeSource={RelativeSource TemplatedParent}, Mode=TwoWay}\"/>"
                + "<ContentPresenter DockPanel.Dock=\"Bottom\" Content=\"{Binding PaneFooter, RelativeSource={RelativeSource TemplatedParent}}\"/>"
                + "<ScrollViewer VerticalScrollBarVisibility=\"Auto\"><ItemsPresenter/></ScrollViewer></DockPanel>"
                + "<ContentPresenter Content=\"{Binding Content, RelativeSource={RelativeSource TemplatedParent}}\"/></DockPanel>"
                + "<ControlTemplate.Triggers><DataTrigger Binding=\"{Binding IsPaneOpen, RelativeSource={RelativeSource Self}}\" Value=\"False\">"
                + "<Setter TargetName=\"Pane\" Property=\"Width\" Value=\"40\"/></DataTrigger></ControlTemplate.Triggers></ControlTemplate>");
        }

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public object PaneFooter
        {
            get => GetValue(PaneFooterProperty);
            set => SetValue(PaneFooterProperty, value);
        }

        public bool IsPaneOpen
        {
            get => (bool)GetValue(IsPaneOpenProperty);
            set => SetValue(IsPaneOpenProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadNavigationViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadNavigationViewItem;

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is RadNavigationViewItem oldItem)
            {
                oldItem.IsSelected = false;
            }

            if (e.NewValue is RadNavigationViewItem newItem)
            {
                newItem.IsSelected = true;
            }
        }
    }

    /// <summary>
    /// One entry of a navigation view: icon and content, optional sub-items shown when expanded.
    /// Clicking raises Click with the item as OriginalSource, runs Command and selects it.
    /// </summary>
    public class RadNavigationViewItem : ItemsControl
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(RadNavigationViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(object), typeof(RadNavigationViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IconTemplateProperty =
            DependencyProperty.Register(nameof(IconTemplate), typeof(DataTemplate), typeof(RadNavigationViewItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IconVisibilityProperty =
            DependencyProperty.Register(nameof(IconVisibility), typeof(Visibility), typeof(RadNavigationViewItem), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(RadNavigationViewItem), new PropertyMetadata(false));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(RadNavigationViewItem), new PropertyMetadata(false));

        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register(nameof(IsHighlighted), typeof(bool), typeof(RadNavigationViewItem), new PropertyMetadata(false));

        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadNavigationViewItem));

        public RadNavigationViewItem()
        {
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"ItemsControl\"><StackPanel>"
                + "<Border x:Name=\"Header\" Background=\"Transparent\" Padding=\"8,6\"><DockPanel>"
                + "<ContentPresenter DockPanel.Dock=\"Left\" Width=\"24\" Margin=\"0,0,8,0\" Visibility=\"{Binding IconVisibility, RelativeSource={RelativeSource TemplatedParent}}\" Content=\"{Binding Icon, RelativeSource={RelativeSource TemplatedParent}}\" ContentTemplate=\"{Binding IconTemplate, RelativeSource={RelativeSource TemplatedParent}}\"/>"
                + "<ContentPresenter VerticalAlignment=\"Center\" Content=\"{Binding Content, RelativeSource={RelativeSource TemplatedParent}}\"/></DockPanel></Border>"
                + "<ItemsPresenter x:Name=\"Children\" Margin=\"16,0,0,0\" Visibility=\"Collapsed\"/></StackPanel>"
                + "<ControlTemplate.Triggers>"
                + "<DataTrigger Binding=\"{Binding IsExpanded, RelativeSource={RelativeSource Self}}\" Value=\"True\"><Setter TargetName=\"Children\" Property=\"Visibility\" Value=\"Visible\"/></DataTrigger>"
                + "<DataTrigger Binding=\"{Binding IsSelected, RelativeSource={RelativeSource Self}}\" Value=\"True\"><Setter TargetName=\"Header\" Property=\"Background\" Value=\"{x:Static SystemColors.HighlightBrush}\"/></DataTrigger>"
                + "<DataTrigger Binding=\"{Binding IsMouseOver, ElementName=Header}\" Value=\"True\"><Setter TargetName=\"Header\" Property=\"Background\" Value=\"{x:Static SystemColors.ControlLightBrush}\"/></DataTrigger>"
                + "</ControlTemplate.Triggers></ControlTemplate>");
        }

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public DataTemplate IconTemplate
        {
            get => (DataTemplate)GetValue(IconTemplateProperty);
            set => SetValue(IconTemplateProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public Visibility IconVisibility
        {
            get => (Visibility)GetValue(IconVisibilityProperty);
            set => SetValue(IconVisibilityProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsHighlighted
        {
            get => (bool)GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty, value);
        }

        public bool IsSelectable { get; set; } = true;

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public event RoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadNavigationViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadNavigationViewItem;

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.Handled || e.OriginalSource is not DependencyObject source || !IsOwnHeader(source))
            {
                return;
            }

            e.Handled = true;
            if (HasItems)
            {
                IsExpanded = !IsExpanded;
            }

            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            if (Command?.CanExecute(CommandParameter) == true)
            {
                Command.Execute(CommandParameter);
            }

            if (IsSelectable && this.GetVisualParent<RadNavigationView>() is { } view)
            {
                view.SelectedItem = this;
            }
        }

        private bool IsOwnHeader(DependencyObject element)
        {
            while (element != null && !ReferenceEquals(element, this))
            {
                if (element is RadNavigationViewItem || element is ItemsPresenter)
                {
                    return false;
                }

                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }

            return element != null;
        }
    }

    public class NavigationButtonsEventArgs : RadRoutedEventArgs
    {
        public NavigationButtonsEventArgs(int selectedPageIndex)
        {
            SelectedPageIndex = selectedPageIndex;
        }

        /// <summary>The page on show; a handler may set the page to go to instead of the next.</summary>
        public int SelectedPageIndex { get; set; }

        public bool Cancel { get; set; }
    }

    /// <summary>One page of a wizard; a change of AllowNext updates the wizard's buttons.</summary>
    public class WizardPage : ContentControl
    {
        public static readonly DependencyProperty AllowNextProperty =
            DependencyProperty.Register(nameof(AllowNext), typeof(bool), typeof(WizardPage), new PropertyMetadata(true, (d, e) => (((FrameworkElement)d).Parent as RadWizard)?.ShowPage()));

        public bool AllowNext
        {
            get => (bool)GetValue(AllowNextProperty);
            set => SetValue(AllowNextProperty, value);
        }
    }

    public class WelcomeWizardPage : WizardPage
    {
    }

    public class CompletionWizardPage : WizardPage
    {
    }

    /// <summary>
    /// Pages shown one at a time with Help, Previous, Next, Finish and Cancel buttons. Previous and
    /// Next let the handler pick the page to go to through SelectedPageIndex.
    /// </summary>
    public class RadWizard : ContentControl
    {
        public static readonly DependencyProperty SelectedPageIndexProperty =
            DependencyProperty.Register(nameof(SelectedPageIndex), typeof(int), typeof(RadWizard), new PropertyMetadata(-1, (d, e) => ((RadWizard)d).ShowPage()));

        private readonly ContentPresenter _page = new();
        private readonly Button _previous = new() { Content = "Previous", Margin = new Thickness(4), MinWidth = 70 };
        private readonly Button _next = new() { Content = "Next", Margin = new Thickness(4), MinWidth = 70 };
        private readonly Button _finish = new() { Content = "Finish", Margin = new Thickness(4), MinWidth = 70 };

        public RadWizard()
        {
            WizardPages.CollectionChanged += (s, e) =>
            {
                foreach (var page in (e.OldItems ?? Array.Empty<object>()).OfType<WizardPage>())
                {
                    RemoveLogicalChild(page);
                }

                foreach (var page in (e.NewItems ?? Array.Empty<object>()).OfType<WizardPage>())
                {
                    AddLogicalChild(page);
                }

                if (SelectedPageIndex < 0 && WizardPages.Count > 0)
                {
                    SelectedPageIndex = 0;
                }
                else
                {
                    ShowPage();
                }
            };
            var help = new Button { Content = "Help", Margin = new Thickness(4), MinWidth = 70 };
            var cancel = new Button { Content = "Cancel", Margin = new Thickness(4), MinWidth = 70 };
            help.Click += (s, e) => Help?.Invoke(this, new NavigationButtonsEventArgs(SelectedPageIndex));
            cancel.Click += (s, e) => Cancel?.Invoke(this, new NavigationButtonsEventArgs(SelectedPageIndex));
            _finish.Click += (s, e) => Finish?.Invoke(this, new NavigationButtonsEventArgs(SelectedPageIndex));
            _previous.Click += (s, e) => Move(Previous, -1);
            _next.Click += (s, e) => Move(Next, 1);
            var buttons = new DockPanel { LastChildFill = false, Margin = new Thickness(4) };
            DockPanel.SetDock(help, Dock.Left);
            foreach (var b in new[] { cancel, _finish, _next, _previous })
            {
                DockPanel.SetDock(b, Dock.Right);
            }

            buttons.Children.Add(help);
            buttons.Children.Add(cancel);
            buttons.Children.Add(_finish);
            buttons.Children.Add(_next);
            buttons.Children.Add(_previous);
            var root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(_page);
            Content = root;
        }

        public ObservableCollection<WizardPage> WizardPages { get; } = new();

        public int SelectedPageIndex
        {
            get => (int)GetValue(SelectedPageIndexProperty);
            set => SetValue(SelectedPageIndexProperty, value);
        }

        private WizardPage SelectedPage => SelectedPageIndex >= 0 && SelectedPageIndex < WizardPages.Count ? WizardPages[SelectedPageIndex] : null;

        public event EventHandler<NavigationButtonsEventArgs> Previous;

        public event EventHandler<NavigationButtonsEventArgs> Next;

        public event EventHandler<NavigationButtonsEventArgs> Help;

        public event EventHandler<NavigationButtonsEventArgs> Cancel;

        public event EventHandler<NavigationButtonsEventArgs> Finish;

        protected override IEnumerator LogicalChildren
        {
            get
            {
                if (Content != null)
                {
                    yield return Content;
                }

                foreach (var page in WizardPages)
                {
                    yield return page;
                }
            }
        }

        private void Move(EventHandler<NavigationButtonsEventArgs> handler, int step)
        {
            var current = SelectedPageIndex;
            var args = new NavigationButtonsEventArgs(current);
            handler?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }

            var target = args.SelectedPageIndex != current ? args.SelectedPageIndex : current + step;
            if (target >= 0 && target < WizardPages.Count)
            {
                SelectedPageIndex = target;
            }
        }

        internal void ShowPage()
        {
            var page = SelectedPage;
            _page.Content = page;
            _previous.IsEnabled = page != null && SelectedPageIndex > 0;
            _next.IsEnabled = page != null && SelectedPageIndex < WizardPages.Count - 1 && page.AllowNext;
            _finish.IsEnabled = page != null;
        }
    }
}
