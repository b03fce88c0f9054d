/*
 * Markup extension that, when the XAML is loaded, walks from the target object up the visual tree
 * and returns the first FrameworkElement whose Name equals ElementName, or null.
 */
using System.Windows;
using System.Windows.Markup;

namespace RalreLia.Wpf.Project.EmailBuilder.Support;

public class ConverterParameterExtension : MarkupExtension
{
    public string? ElementName { get; set; }

    public override object? ProvideValue(IServiceProvider serviceProvider)
    {
        var targetProvider = serviceProvider as IProvideValueTarget;
        var targetObject = targetProvider?.TargetObject as DependencyObject;

        if (targetObject != null)
            return FindElementByName(targetObject, ElementName);

        return null;
    }

    private FrameworkElement FindElementByName(DependencyObject startElement, string? name)
    {
        var current = startElement;
        while (current != null)
        {
            if (current is FrameworkElement fe && fe.Name == name)
                return fe;
            current = System.Windows.Media.VisualTreeHelper.GetParent(current);
        }
        // Reached when no element on the chain, the target included, has the name, so the caller
        // gets null despite the non-nullable return type.
        return null!;
    }
}
