using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalreLia.Wpf.Extensions;

/// <summary>
/// AutoCopy lets Ctrl+C copy a list box's selected lines to the clipboard, one line each.
/// </summary>
public static class ListBoxBehaviour
{
    public static readonly DependencyProperty AutoCopyProperty =
        DependencyProperty.RegisterAttached("AutoCopy", typeof(bool), typeof(ListBoxBehaviour), new PropertyMetadata(false, OnAutoCopyChanged));

    public static bool GetAutoCopy(DependencyObject obj) => (bool)obj.GetValue(AutoCopyProperty);

    public static void SetAutoCopy(DependencyObject obj, bool value) => obj.SetValue(AutoCopyProperty, value);

    private static void OnAutoCopyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ListBox listBox || e.NewValue is not true) return;

        listBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, (_, _) =>
        {
            var lines = listBox.SelectedItems.Cast<object>().Select(x => x?.ToString());
            Clipboard.SetText(string.Join(System.Environment.NewLine, lines));
        }));
    }
}
