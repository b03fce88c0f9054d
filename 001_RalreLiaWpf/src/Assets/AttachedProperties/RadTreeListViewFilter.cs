/*
 * Lets XAML filter a RadTreeListView by an integer id. FilterPath names the data member to
 * compare. Setting FilterValue runs a callback that replaces the grid's filters with one equality
 * test on that member and expands navigation items whose WrapperId matches. FilterPath must be set
 * before FilterValue, because only a FilterValue change reads it.
 */
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.Administration;

namespace RalreLia.Wpf.Assets.AttachedProperties
{
    public class RadTreeListViewFilter : DependencyObject
    {
        /// <summary>
        /// Holds the member path the filter compares against. Changing it triggers nothing; it is
        /// only read inside the FilterValue callback.
        /// </summary>
        public static readonly DependencyProperty FilterPathProperty =
            DependencyProperty.RegisterAttached(
                "FilterPath",
                typeof(string),
                typeof(DependencyObject));

        // Filter value changed handler
        public static readonly DependencyProperty FilterValueProperty =
            DependencyProperty.RegisterAttached(
                "FilterValue",
                typeof(int),
                typeof(DependencyObject),
                new PropertyMetadata((d, e) =>
                {
                    // The property can be attached to any object, but only a RadTreeListView is
                    // filtered; on other objects the value is just stored.
                    if (d is not RadTreeListView grid)
                    {
                        return;
                    }

                    var filterPath = GetFilterPath(grid)?.ToString();

                    if (string.IsNullOrWhiteSpace(filterPath))
                    {
                        return;
                    }

                    var id = (int)e.NewValue;

                    // Zero or negative ids mean no filter: setting 0 after 12 clears the filters
                    // and shows every row again. The int default is 0, so an initial 0 raises no
                    // callback.
                    if (id <= 0)
                    {
                        grid.FilterDescriptors.Clear();
                        return;
                    }

                    grid.FilterDescriptors.Clear();

                    // An Or composite with a single child acts as that one test, e.g. path == 12.
                    CompositeFilterDescriptor compositeFilterDescriptor = new CompositeFilterDescriptor
                    {
                        LogicalOperator = FilterCompositionLogicalOperator.Or
                    };

                    compositeFilterDescriptor.FilterDescriptors.Add(
                        new FilterDescriptor(filterPath, FilterOperator.IsEqualTo, id)
                    );

                    // Flatten all items into a single list
                    grid.Items.OfType<PortalConfigModel.PortalConfigNavItem>().Flatten().Where(i => i.WrapperId == id).ToList().ForEach(i => i.IsExpanded = true);

                    // Matching items are expanded before the filter is added, and old filters were
                    // cleared first, so the new filter never stacks on a previous one.
                    grid.FilterDescriptors.Add(compositeFilterDescriptor);
                })
            );

        public static object GetFilterValue(DependencyObject d) => d.GetValue(FilterValueProperty);
        public static void SetFilterValue(DependencyObject d, object value) => d.SetValue(FilterValueProperty, value);

        public static object GetFilterPath(DependencyObject d) => d.GetValue(FilterPathProperty);
        public static void SetFilterPath(DependencyObject d, object value) => d.SetValue(FilterPathProperty, value);
    }
}
