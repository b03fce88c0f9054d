/*
 * Template selector that looks up a DataTemplate keyed by type in the Resources of the container
 * and of each visual ancestor, nearest first. For a Telerik PropertyDefinition with a non-null
 * Value, the key uses the value's type, so a row holding a string resolves
 * DataTemplateKey(typeof(string)) rather than the row's own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.Data.PropertyGrid;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.Support;

public class TypeBasedDataTemplateSelector : DataTemplateSelector
{
    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        if (item is null || container is null)
            return base.SelectTemplate(item, container);

        var depObj = container;
        var row = item as PropertyDefinition;
        var dataTemplateKey = new DataTemplateKey(item.GetType());
        if (row?.Value != null)
            dataTemplateKey = new DataTemplateKey(row.Value.GetType());

        while (depObj != null)
        {
            if (depObj is FrameworkElement fe)
            {
                var resources = fe.Resources;
                if (resources.Contains(dataTemplateKey))
                    return resources[dataTemplateKey] as DataTemplate;
            }

            depObj = VisualTreeHelper.GetParent(depObj);
        }

        // A style view model with no matching template gets an empty template, so it renders
        // nothing instead of taking the base selector's result.
        if (row?.Value is StyleViewModelBase)
            return new DataTemplate();

        return base.SelectTemplate(item, container);
    }
}
