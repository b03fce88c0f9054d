/*
 * Code-behind for a report tier panel. It passes mouse-wheel scrolling to the parent and toggles
 * checkable custom fields when their tree item is clicked. It sorts and filters the field list
 * through the "FieldsListCollectionView" resource. It filters custom tabs through
 * "CustomTabsListCollectionView", whose predicate sets field and section visibility and expansion
 * as it runs. Both sort handlers share lastSortDirection, so clicking the active direction a
 * second time removes the sort.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Telerik.Windows;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.View.Reporting.Support
{
    /// <summary>
    /// Interaction logic for DataMiningReportTierPanel.xaml
    /// </summary>
    public partial class DataMiningReportTierPanel
    {
        public DataMiningReportTierPanel()
        {
            InitializeComponent();
        }

        private void RadTreeView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Same forwarding as the readiness panel: the inner tree does not scroll, and the
            // parent receives a fresh MouseWheelEvent.
            if (e.Handled) return;
            e.Handled = true;
            var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent, Source = sender,
            };
            (((Control)sender).Parent as UIElement)?.RaiseEvent(e2);
        }

        private void RadTreeView_ItemClick(object sender, RadRoutedEventArgs e)
        {
            // The click proceeds only when the original source is itself a RadTreeViewItem.
            var radItem = (e.OriginalSource as Telerik.Windows.Controls.RadTreeViewItem);
            if (radItem == null)
                return;

            var section = radItem.DataContext as ReportTierCustomSection;
            var field = radItem.DataContext as ReportTierCustomField;
            // Only checkable fields flip; Off becomes On, and any other state, Indeterminate
            // included, becomes Off.
            if (field != null && field.IsCheckable)
            {
                field.CheckState = field.CheckState == ToggleState.Off ? ToggleState.On : ToggleState.Off;
            }
        }

        /// <summary>
        /// Holds "" for unsorted, "up" for ascending and "down" for descending by Label.
        /// </summary>
        private string lastSortDirection = "";
        private void SortAZ_Click(object sender, EventArgs e)
        {
            if (!(Resources["FieldsListCollectionView"] is CollectionViewSource itemSourceList)) return;
            // Clearing first keeps at most one sort description on the view.
            itemSourceList.SortDescriptions.Clear();
  
            // A second A-Z click while ascending leaves the list unsorted; from "" or "down" it
            // sorts ascending.
            if (lastSortDirection == "up")
            {
                lastSortDirection = "";
            }
            else
            {
                lastSortDirection = "up";
                itemSourceList.SortDescriptions.Add(new SortDescription("Label", ListSortDirection.Ascending));
            }
        }

        private void SortZA_Click(object sender, EventArgs e)
        {
            if (!(Resources["FieldsListCollectionView"] is CollectionViewSource itemSourceList)) return;
            itemSourceList.SortDescriptions.Clear();

            // Mirrors the A-Z handler: a repeat click while descending removes the sort, and
            // otherwise the list sorts descending.
            if (lastSortDirection == "down")
            {
                lastSortDirection = "";
            }
            else
            {
                lastSortDirection = "down";
                itemSourceList.SortDescriptions.Add(new SortDescription("Label", ListSortDirection.Descending));
            }
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(Resources["FieldsListCollectionView"] is CollectionViewSource itemSourceList)) return;

            // The predicate reads FilterTextBox.Text each time it runs and keeps only
            // ReportTierFields items. The match is a case-insensitive substring test, so "nam"
            // keeps "Name", and empty text keeps all items.
            Predicate<object> predicate = (object item) =>
                item is ReportTierFields d &&
                (string.IsNullOrEmpty(FilterTextBox.Text) || d.Label.IndexOf(FilterTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0);
            itemSourceList.View.Filter = predicate;
            // Refresh reapplies the predicate to every item at once.
            itemSourceList.View.Refresh();
        }

        private void FilterCustomTabsTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(Resources["CustomTabsListCollectionView"] is CollectionViewSource itemSourceList)) return;

            // Computed once per text change; empty or whitespace-only text restores the default
            // section layout below.
            var reset = string.IsNullOrWhiteSpace(FilterCustomTabsTextBox.Text);
            // The predicate updates field and section visibility as it runs and keeps every tab,
            // so the match shows through the sections and fields within it.
            Predicate<object> predicate = (object item) =>
            {
                var customTab = (item as ReportTierCustomTab);
                if (customTab == null)
                    return false;

                foreach (var section in customTab.CustomSections)
                {
                    var hasMatch = false;
                    var hasSelected = false;
                    foreach (var field in section.CustomFields)
                    {
                        if (field.CheckState == ToggleState.On)
                            hasSelected = true;
                        // With empty text, IndexOf returns 0, so every field is shown and every
                        // section is expanded before the reset branch runs.
                        if (field.Label.IndexOf(FilterCustomTabsTextBox.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            field.IsVisible = Visibility.Visible;
                            section.IsExpanded = true;
                            hasMatch = true;
                            continue;
                        }
                        field.IsVisible = Visibility.Collapsed;
                    }
                    
                    section.IsVisible = hasMatch ? Visibility.Visible : Visibility.Collapsed;
                    // When resetting, every section is shown and stays expanded only if one of its
                    // fields is checked.
                    if (reset)
                    {
                        section.IsVisible = Visibility.Visible;
                        section.IsExpanded = hasSelected;
                    }
                }

                return true;
            };

            itemSourceList.View.Filter = predicate;
            // The visibility updates happen only while the predicate runs, so without this Refresh
            // a text change would leave the tree as it was.
            itemSourceList.View.Refresh();
        }
    }
}
