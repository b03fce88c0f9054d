/*
 * Keeps a bound collection and the SelectedItems of a RadMultiColumnComboBox in step in both
 * directions through an attached property. Setting the property detaches any behaviour already
 * kept for that combo, then builds a new one that copies the bound list into the combo and listens
 * to both sides. Each change on either side unsubscribes both handlers, replaces the other side's
 * contents wholesale and resubscribes, so the copy does not echo back. Syncing only moves items
 * when the bound object is also an IList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.Extensions;

public class SelectedItemsBehavior
{
    public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.RegisterAttached("SelectedItems", typeof(INotifyCollectionChanged), typeof(SelectedItemsBehavior),
            new PropertyMetadata(OnSelectedItemsPropertyChanged));

    /// <summary>
    /// Holds the live behaviour for each combo so it can be detached when the property is
    /// reassigned; the weak keys do not keep a combo alive.
    /// </summary>
    private static readonly ConditionalWeakTable<RadMultiColumnComboBox, SelectedItemsBehavior> Behaviors = new();

    private readonly RadMultiColumnComboBox comboBox;
    private readonly INotifyCollectionChanged selectedItems;

    public SelectedItemsBehavior(RadMultiColumnComboBox combo, INotifyCollectionChanged selectedItems)
    {
        this.comboBox = combo;
        this.selectedItems = selectedItems;
    }

    public static void SetSelectedItems(DependencyObject dependencyObject, INotifyCollectionChanged selectedItems)
    {
        dependencyObject.SetValue(SelectedItemsProperty, selectedItems);
    }

    public static INotifyCollectionChanged GetSelectedItems(DependencyObject dependencyObject)
    {
        return (INotifyCollectionChanged)dependencyObject.GetValue(SelectedItemsProperty);
    }

    private static void OnSelectedItemsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is RadMultiColumnComboBox combo)
        {
            if (Behaviors.TryGetValue(combo, out var oldBehavior))
            {
                oldBehavior.UnsubscribeFromEvents();
                Behaviors.Remove(combo);
            }

            // A null or non-notifying value leaves the combo with no behaviour, so clearing the
            // property stops syncing.
            if (e.NewValue is INotifyCollectionChanged selectedItems)
            {
                // A new behaviour is built on every assignment, and the earlier instance for the
                // combo is detached first.
                var behavior = new SelectedItemsBehavior(combo, selectedItems);
                behavior.Attach();
                Behaviors.Add(combo, behavior);
            }
        }
    }

    private void Attach()
    {
        if (this.comboBox != null && this.selectedItems != null)
        {
            // The initial copy runs before any handler is attached, so filling the combo's
            // SelectedItems raises nothing back into the bound collection.
            this.UpdateTransfer(this.selectedItems);

            this.selectedItems.CollectionChanged -= this.ContextSelectedItems_CollectionChanged;
            this.selectedItems.CollectionChanged += this.ContextSelectedItems_CollectionChanged;
        }
    }

    private void UpdateTransfer(object items)
    {
        Transfer(items as IList, this.comboBox.SelectedItems);
        this.comboBox.SelectionChanged += this.ComboSelectionChanged;
    }

    private void ContextSelectedItems_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Without unsubscribing, clearing and refilling the combo's selection would raise
        // SelectionChanged and copy back into the collection in the middle of this update.
        this.UnsubscribeFromEvents();
        Transfer(this.selectedItems as IList, this.comboBox.SelectedItems);
        this.SubscribeToEvents();
    }

    private void ComboSelectionChanged(object? sender, SelectionChangeEventArgs e)
    {
        this.UnsubscribeFromEvents();
        Transfer(this.comboBox.SelectedItems, this.selectedItems as IList);
        this.SubscribeToEvents();
    }

    private void SubscribeToEvents()
    {
        this.comboBox.SelectionChanged += this.ComboSelectionChanged;
        if (this.selectedItems != null) this.selectedItems.CollectionChanged += this.ContextSelectedItems_CollectionChanged;
    }

    private void UnsubscribeFromEvents()
    {
        this.comboBox.SelectionChanged -= this.ComboSelectionChanged;
        if (this.selectedItems != null) this.selectedItems.CollectionChanged -= this.ContextSelectedItems_CollectionChanged;
    }

    /// <summary>
    /// Replaces target's contents with source's items in order. A null on either side, such as a
    /// bound collection that is not an IList, changes nothing. An item the target rejects is
    /// written to the console and skipped, so target can end with fewer items than source.
    /// </summary>
    public static void Transfer(IList? source, IList? target)
    {
        if (source is null || target is null)
        {
            return;
        }

        target.Clear();
        foreach (var item in source)
        {
            try
            {
                target.Add(item);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
