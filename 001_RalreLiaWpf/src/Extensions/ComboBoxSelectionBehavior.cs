/*
 * Keeps a RadComboBox's multi-selection in two-way sync with a bound list of items and a bound
 * list of their values, read at the combo's SelectedValuePath. A change to either bound property
 * rebuilds the other and then refills the combo's SelectedItems. A user selection in the combo
 * sets SelectedItems, which flows the same way back into the values. Two flags break the resulting
 * loops: _modelHandled stops the property callbacks from re-entering each other, and _viewHandled
 * silences the combo's own events while SelectItems refills it.
 */
using System.Linq;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.Extensions;

public class ComboBoxSelectionBehavior<T> : Behavior<RadComboBox>
{
    public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(ComboBoxSelectionBehavior<T>), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemsChanged));
    public static readonly DependencyProperty SelectedValuesProperty = DependencyProperty.Register("SelectedValues", typeof(IList), typeof(ComboBoxSelectionBehavior<T>), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValuesChanged));

    /// <summary>
    /// True while SelectItems rewrites the combo's selection, so the combo's selection and item
    /// events are ignored instead of writing a partial selection back.
    /// </summary>
    private bool _viewHandled = false;
    /// <summary>
    /// True while a property callback runs, so setting the opposite property inside it does not
    /// start a second round of sync.
    /// </summary>
    private bool _modelHandled = false;

    private static void OnSelectedItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var behavior = (ComboBoxSelectionBehavior<T>)sender;

        if (behavior._modelHandled)
            return;

        if (behavior.AssociatedObject is null)
            return;

        behavior._modelHandled = true;
        behavior.SelectedItemsToValues();
        behavior.SelectItems();
        behavior._modelHandled = false;
    }

    private static void OnSelectedValuesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var behavior = (ComboBoxSelectionBehavior<T>)sender;

        if (behavior._modelHandled)
            return;

        if (behavior.AssociatedObject is null)
            return;

        behavior._modelHandled = true;
        behavior.SelectedValuesToItems();
        behavior.SelectItems();
        behavior._modelHandled = false;
    }

    /// <summary>
    /// Follows a dotted property path by reflection, one segment at a time: for
    /// "Customer.Address.City" it reads Customer, then Address, then City. A null or blank path
    /// returns the object itself.
    /// </summary>
    private static object GetDeepPropertyValue(object obj, string path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return obj;

        while (path.Contains('.'))
        {
            var split = path.Split('.');
            var remainder = path.Substring(path.IndexOf('.') + 1);

            obj = obj.GetType().GetProperty(split[0]).GetValue(obj);
            path = remainder;
        }

        return obj.GetType().GetProperty(path).GetValue(obj);
    }

    public IList SelectedItems
    {
        get { return (IList)GetValue(SelectedItemsProperty); }
        set { SetValue(SelectedItemsProperty, value); }
    }

    public IList SelectedValues
    {
        get { return (IList)GetValue(SelectedValuesProperty); }
        set { SetValue(SelectedValuesProperty, value); }
    }

    private void SelectItems()
    {
        _viewHandled = true;

        AssociatedObject.SelectedItems.Clear();
        if (SelectedItems != null)
            foreach (var item in SelectedItems)
                AssociatedObject.SelectedItems.Add(item);

        _viewHandled = false;
    }

    private void SelectedValuesToItems()
    {
        // An item matches when its value at SelectedValuePath is contained in SelectedValues, so
        // the result follows the combo's item order rather than the order of the values.
        if (SelectedValues is null)
            SelectedItems = null;
        else
            SelectedItems = AssociatedObject.Items
                .Cast<T>()
                .Where(i => SelectedValues.Contains(GetDeepPropertyValue(i, AssociatedObject.SelectedValuePath)))
                .ToArray();
    }

    private void SelectedItemsToValues()
    {
        if (SelectedItems is null)
            SelectedValues = null;
        else
        {
            var values = SelectedItems
                .Cast<T>()
                .Select(i => GetDeepPropertyValue(i, AssociatedObject.SelectedValuePath))
                .ToList();
            // The existing values list is refilled in place rather than replaced, so a null
            // SelectedValues stays null and receives nothing.
            if (SelectedValues is not null)
            {
                SelectedValues.Clear();
                SelectedValues.AddRange(values);
            }
        }
    }

    private void OnRadComboBoxSelectionChanged(object sender, SelectionChangedEventArgs args)
    {
        if (_viewHandled)
            return;

        // When the combo has no source collection, its selection is not copied out to the bound
        // property.
        if (AssociatedObject.Items.SourceCollection is null)
            return;

        SelectedItems = AssociatedObject.SelectedItems.Cast<object>().ToArray();
    }

    private void OnRadComboBoxItemsChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        if (_viewHandled)
            return;

        if (AssociatedObject.Items.SourceCollection is null)
            return;

        SelectItems();
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.SelectionChanged += OnRadComboBoxSelectionChanged;
        ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged += OnRadComboBoxItemsChanged;

        // On attach the bound values take priority: items are rebuilt from SelectedValues and
        // pushed into the combo, and the flag keeps the SelectedItems callback from running its
        // own sync.
        _modelHandled = true;

        SelectedValuesToItems();
        SelectItems();

        _modelHandled = false;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (AssociatedObject is not null)
        {
            AssociatedObject.SelectionChanged -= OnRadComboBoxSelectionChanged;
            ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged -= OnRadComboBoxItemsChanged;
        }

    }
}
