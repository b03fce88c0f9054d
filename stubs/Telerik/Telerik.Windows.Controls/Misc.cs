// Stand-in for Telerik UI for WPF, written from this program's calls: spell checking (WPF's own
// spell checker), rich text and expression editors, auto-suggest query data, the schedule view
// and task board models.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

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

        public static string GetTextPath(DependencyObject element) => System.Windows.Controls.TextSearch.GetTextPath(element);
    }

    public class RadRichTextBox : RichTextBox
    {
    }

    /// <summary>An editor of expressions over Item.</summary>
    public class RadExpressionEditor : Control
    {
        public object Item { get; set; }
    }

    /// <summary>A calendar of appointments.</summary>
    public class RadScheduleView : ItemsControl
    {
        /// <summary>Brings the appointment into view.</summary>
        public void ScrollIntoView(object appointment)
        {
            if (ItemContainerGenerator.ContainerFromItem(appointment) is FrameworkElement container)
            {
                container.BringIntoView();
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
        /// <summary>A new collection holding the same items.</summary>
        public static ObservableCollection<T> Clone<T>(this IEnumerable<T> source) => new(source);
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
        public TextChangedEventArgs(string text, TextChangeReason reason)
        {
            Text = text;
            Reason = reason;
        }

        public string Text { get; }

        public TextChangeReason Reason { get; }
    }

    /// <summary>The text submitted in an auto-suggest box, and the suggestion picked, if any.</summary>
    public class QuerySubmittedEventArgs : RadRoutedEventArgs
    {
        public QuerySubmittedEventArgs(string queryText, object suggestion)
        {
            QueryText = queryText;
            Suggestion = suggestion;
        }

        public string QueryText { get; }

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
