// Stand-in for Telerik UI for WPF, written from this program's calls: spell checking (WPF's own
// spell checker), rich text and expression editors, the auto-suggest box and its query data, the
// schedule view, and the task board with its models.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.AutoSuggestBox;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    public enum SpellCheckingMode
    {
        WordByWord,
        AllAtOnce,
    }

    /// <summary>Settings of the spell-check window.</summary>
    public class SpellCheckerWindowSettings
    {
        public bool IsAddToDictionaryButtonVisible { get; set; } = true;

        public bool IsEditCustomDictionaryButtonVisible { get; set; } = true;

        public WindowStartupLocation StartupLocation { get; set; } = WindowStartupLocation.CenterOwner;
    }

    /// <summary>
    /// Checks the spelling of a text box with WPF's spell checker: misspelt words are underlined
    /// (with suggestions on right-click) and the first one is selected, or a message says the check
    /// found nothing.
    /// </summary>
    public static class RadSpellChecker
    {
        public static SpellCheckerWindowSettings WindowSettings { get; } = new();

        public static void Check(Control control, SpellCheckingMode mode)
        {
            if (control is not TextBoxBase box)
            {
                return;
            }

            SpellCheck.SetIsEnabled(box, true);
            box.UpdateLayout();
            var first = box is TextBox textBox ? textBox.GetNextSpellingErrorCharacterIndex(0, LogicalDirection.Forward) : -1;
            if (first >= 0 && box is TextBox text)
            {
                var error = text.GetSpellingError(first);
                var length = text.GetSpellingErrorLength(first);
                text.Focus();
                text.Select(first, length);
                var suggestions = error == null ? string.Empty : string.Join(", ", error.Suggestions);
                MessageBox.Show(Window.GetWindow(control), $"'{text.SelectedText}' may be misspelt.{(suggestions.Length > 0 ? " Suggestions: " + suggestions : string.Empty)}", "Spell Check");
                return;
            }

            MessageBox.Show(Window.GetWindow(control), "The spelling check is complete.", "Spell Check");
        }
    }

    /// <summary>Collection helpers.</summary>
    public static class CollectionExtensions
    {
        /// <summary>Adds the items to the list, one after another.</summary>
        public static void AddRange(this IList list, IEnumerable items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        /// <summary>Removes every item that matches, from the end backwards; returns how many went.</summary>
        public static int RemoveAll<T>(this IList<T> list, Func<T, bool> match)
        {
            var removed = 0;
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (match(list[i]))
                {
                    list.RemoveAt(i);
                    removed++;
                }
            }

            return removed;
        }
    }

    /// <summary>Sets the member path typed text is matched against, through WPF's TextSearch.</summary>
    public static class TextSearch
    {
        public static void SetTextPath(DependencyObject element, string path) => System.Windows.Controls.TextSearch.SetTextPath(element, path);
    }

    public class RadRichTextBox : RichTextBox
    {
    }

    /// <summary>An editor of expressions over Item.</summary>
    public class RadExpressionEditor : Control
    {
        public object Item { get; set; }
    }

    /// <summary>
    /// A text box that lists suggestions (ItemsSource) in a drop-down. Text changes raise
    /// TextChanged with their reason; Enter, or picking a suggestion from the open drop-down, raises
    /// QuerySubmitted with the suggestion picked, if any.
    /// </summary>
    public class RadAutoSuggestBox : ComboBox
    {
        public static readonly DependencyProperty WatermarkContentProperty =
            DependencyProperty.Register(nameof(WatermarkContent), typeof(object), typeof(RadAutoSuggestBox), new PropertyMetadata(null));

        private bool _choosing;
        private bool _pickedWhileOpen;

        public RadAutoSuggestBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            StaysOpenOnEdit = true;
            AddHandler(TextBoxBase.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(OnEditTextChanged));
        }

        public object WatermarkContent
        {
            get => GetValue(WatermarkContentProperty);
            set => SetValue(WatermarkContentProperty, value);
        }

        public event EventHandler<AutoSuggestBox.TextChangedEventArgs> TextChanged;

        public event EventHandler<QuerySubmittedEventArgs> QuerySubmitted;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            var choosing = _choosing;
            _choosing = true;
            base.OnSelectionChanged(e);
            _choosing = choosing;
            _pickedWhileOpen = IsDropDownOpen && SelectedItem != null;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                Submit(IsDropDownOpen ? SelectedItem : null);
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            if (_pickedWhileOpen)
            {
                Submit(SelectedItem);
            }
        }

        private void Submit(object suggestion)
        {
            _pickedWhileOpen = false;
            IsDropDownOpen = false;
            QuerySubmitted?.Invoke(this, new QuerySubmittedEventArgs(suggestion));

            // The pick is let go, so the same suggestion can be picked again; the text stays.
            var text = Text;
            _choosing = true;
            SelectedIndex = -1;
            SetCurrentValue(TextProperty, text);
            _choosing = false;
        }

        private void OnEditTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var reason = _choosing ? TextChangeReason.SuggestionChosen
                : IsKeyboardFocusWithin ? TextChangeReason.UserInput
                : TextChangeReason.ProgrammaticChange;
            TextChanged?.Invoke(this, new AutoSuggestBox.TextChangedEventArgs(reason));
        }
    }

    /// <summary>
    /// A calendar of appointments: the stand-in lists AppointmentsSource, each appointment with its
    /// start, subject and category colour. Double-clicking one asks to edit it (AppointmentEditing),
    /// then to show the edit dialog (ShowDialog); unless either is cancelled, its details are shown.
    /// </summary>
    public class RadScheduleView : ItemsControl
    {
        public static readonly DependencyProperty AppointmentsSourceProperty =
            DependencyProperty.Register(nameof(AppointmentsSource), typeof(IEnumerable), typeof(RadScheduleView),
                new PropertyMetadata(null, (d, e) => ((ItemsControl)d).ItemsSource = (IEnumerable)e.NewValue));

        public RadScheduleView()
        {
            Template = TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"ItemsControl\"><ScrollViewer><ItemsPresenter/></ScrollViewer></ControlTemplate>");
            var start = new FrameworkElementFactory(typeof(TextBlock));
            start.SetBinding(TextBlock.TextProperty, new Binding(nameof(Appointment.Start)) { StringFormat = "{0:ddd dd MMM HH:mm}  " });
            var subject = new FrameworkElementFactory(typeof(TextBlock));
            subject.SetBinding(TextBlock.TextProperty, new Binding(nameof(Appointment.Subject)));
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(start);
            panel.AppendChild(subject);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, new Binding("Category.CategoryBrush"));
            border.SetBinding(ToolTipProperty, new Binding(nameof(Appointment.Body)));
            border.SetValue(Border.PaddingProperty, new Thickness(4, 2, 4, 2));
            border.SetValue(MarginProperty, new Thickness(0, 0, 0, 1));
            border.AppendChild(panel);
            ItemTemplate = new DataTemplate { VisualTree = border };
        }

        public IEnumerable AppointmentsSource
        {
            get => (IEnumerable)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public event EventHandler<ShowDialogEventArgs> ShowDialog;

        public event EventHandler<AppointmentEditingEventArgs> AppointmentEditing;

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (ContainerFromElement(e.OriginalSource as DependencyObject) is not DependencyObject container
                || ItemContainerGenerator.ItemFromContainer(container) is not Appointment appointment)
            {
                return;
            }

            var editing = new AppointmentEditingEventArgs { Appointment = appointment };
            AppointmentEditing?.Invoke(this, editing);
            if (editing.Cancel)
            {
                return;
            }

            var dialog = new ShowDialogEventArgs { DialogViewModel = new AppointmentDialogViewModel() };
            ShowDialog?.Invoke(this, dialog);
            if (!dialog.Cancel)
            {
                MessageBox.Show(Window.GetWindow(this), $"{appointment.Start:g} - {appointment.End:g}\n{appointment.Body}", appointment.Subject);
            }
        }

        /// <summary>Brings the appointment into view.</summary>
        public void ScrollIntoView(object appointment)
        {
            if (ItemContainerGenerator.ContainerFromItem(appointment) is FrameworkElement container)
            {
                container.BringIntoView();
            }
        }
    }

    /// <summary>
    /// A board of cards in columns, one column per value of the cards' GroupMemberPath property.
    /// A card dragged onto another column takes that column's value; each card's left edge shows
    /// the colour of its category (CategoryName looked up in Categories).
    /// </summary>
    public class RadTaskBoard : ListBox
    {
        public static readonly DependencyProperty GroupMemberPathProperty =
            DependencyProperty.Register(nameof(GroupMemberPath), typeof(string), typeof(RadTaskBoard), new PropertyMetadata(null, OnGroupMemberPathChanged));

        public static readonly DependencyProperty CategoriesProperty =
            DependencyProperty.Register(nameof(Categories), typeof(TaskBoard.CategoryCollection), typeof(RadTaskBoard), new PropertyMetadata(null, (d, e) => ((RadTaskBoard)d).Items.Refresh()));

        private const string CardFormat = "Telerik.TaskBoardCard";
        private object _pressedCard;
        private Point _pressedAt;

        public RadTaskBoard()
        {
            AllowDrop = true;
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Auto);
            ScrollViewer.SetCanContentScroll(this, false);
            var columns = new FrameworkElementFactory(typeof(StackPanel));
            columns.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var columnStyle = new Style(typeof(GroupItem));
            columnStyle.Setters.Add(new Setter(TemplateProperty, TemplateFactory.Parse(
                "<ControlTemplate TargetType=\"GroupItem\"><Border BorderBrush=\"Gray\" BorderThickness=\"1\" Margin=\"2\" Width=\"250\" Background=\"Transparent\">"
                + "<DockPanel><TextBlock DockPanel.Dock=\"Top\" FontWeight=\"Bold\" Margin=\"4\" Text=\"{Binding Name}\"/><ItemsPresenter/></DockPanel></Border></ControlTemplate>")));
            GroupStyle.Add(new GroupStyle { Panel = new ItemsPanelTemplate(columns), ContainerStyle = columnStyle });
        }

        public string GroupMemberPath
        {
            get => (string)GetValue(GroupMemberPathProperty);
            set => SetValue(GroupMemberPathProperty, value);
        }

        public TaskBoard.CategoryCollection Categories
        {
            get => (TaskBoard.CategoryCollection)GetValue(CategoriesProperty);
            set => SetValue(CategoriesProperty, value);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var categoryName = (item as TaskBoard.TaskBoardCardModel)?.CategoryName;
            var category = Categories?.FirstOrDefault(c => c.CategoryName == categoryName);
            if (element is ListBoxItem card)
            {
                card.BorderBrush = category?.CategoryBrush ?? Brushes.Transparent;
                card.BorderThickness = new Thickness(4, 0, 0, 1);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _pressedCard = (ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxItem)?.DataContext;
            _pressedAt = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_pressedCard == null || e.LeftButton != MouseButtonState.Pressed)
            {
                _pressedCard = null;
                return;
            }

            var position = e.GetPosition(this);
            if (Math.Abs(position.X - _pressedAt.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - _pressedAt.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            var card = _pressedCard;
            _pressedCard = null;
            System.Windows.DragDrop.DoDragDrop(this, new DataObject(CardFormat, card), DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effects = e.Data.GetDataPresent(CardFormat) ? DragDropEffects.Move : DragDropEffects.None;
        }

        /// <summary>Gives the dropped card the value of the column it was dropped on.</summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var card = e.Data.GetData(CardFormat);
            var source = e.OriginalSource as DependencyObject;
            var column = source as GroupItem ?? source.GetVisualParent<GroupItem>();
            if (card == null || string.IsNullOrEmpty(GroupMemberPath) || column?.DataContext is not CollectionViewGroup group)
            {
                return;
            }

            card.GetType().GetProperty(GroupMemberPath)?.SetValue(card, group.Name);
            Items.Refresh();
            SelectedItem = card;
        }

        private static void OnGroupMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var board = (RadTaskBoard)d;
            board.Items.GroupDescriptions.Clear();
            if (e.NewValue is string path && path.Length > 0)
            {
                board.Items.GroupDescriptions.Add(new PropertyGroupDescription(path));
            }
        }
    }
}

namespace Telerik.Windows.Diagrams.Core
{
    /// <summary>An observable collection.</summary>
    public class BaseCollection<T> : ObservableCollection<T>
    {
    }

    public static class CommonExtensions
    {
        /// <summary>Adds the items to the collection, one after another.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>A new list holding the same items.</summary>
        public static IList<T> Clone<T>(this IEnumerable<T> source) => new List<T>(source);
    }
}

namespace Telerik.Windows.Controls.AutoSuggestBox
{
    /// <summary>Why the text of an auto-suggest box changed.</summary>
    public enum TextChangeReason
    {
        UserInput,
        ProgrammaticChange,
        SuggestionChosen,
    }

    public class TextChangedEventArgs : RadRoutedEventArgs
    {
        public TextChangedEventArgs(TextChangeReason reason)
        {
            Reason = reason;
        }

        public TextChangeReason Reason { get; }
    }

    /// <summary>The suggestion picked when a query was submitted in an auto-suggest box, if any.</summary>
    public class QuerySubmittedEventArgs : RadRoutedEventArgs
    {
        public QuerySubmittedEventArgs(object suggestion)
        {
            Suggestion = suggestion;
        }

        public object Suggestion { get; }
    }
}

namespace Telerik.Windows.Controls.ScheduleView
{
    /// <summary>A named colour appointments can be filed under.</summary>
    public class Category
    {
        public Category(string categoryName, Brush categoryBrush)
        {
            CategoryName = categoryName;
            CategoryBrush = categoryBrush;
        }

        public string CategoryName { get; set; }

        public Brush CategoryBrush { get; set; }
    }

    /// <summary>A span of time with a subject, shown on a schedule.</summary>
    public class Appointment
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public Category Category { get; set; }
    }

    /// <summary>The view model of the appointment editing dialog.</summary>
    public class AppointmentDialogViewModel
    {
    }

    public class ShowDialogEventArgs : RadRoutedEventArgs
    {
        public object DialogViewModel { get; set; }

        public bool Cancel { get; set; }
    }

    public class AppointmentEditingEventArgs : RadRoutedEventArgs
    {
        public Appointment Appointment { get; set; }

        public bool Cancel { get; set; }
    }
}

namespace Telerik.Windows.Controls.TaskBoard
{
    /// <summary>A category of task board cards, with its colour.</summary>
    public class CategoryModel
    {
        public string CategoryName { get; set; }

        public Brush CategoryBrush { get; set; }
    }

    public class CategoryCollection : ObservableCollection<CategoryModel>
    {
    }

    /// <summary>A card on a task board.</summary>
    public class TaskBoardCardModel
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public object State { get; set; }

        public string CategoryName { get; set; }

        public IList<object> Tags { get; } = new List<object>();
    }
}
