/*
 * Shows a modal selection dialog that lists items either in a grid or in a plain list box, then
 * hands back whatever the user picked. Callers first call one SetupDialog overload, which lays out
 * the window through SetupDialogInternal, fills one control and records in _isInGridMode which
 * control is active. They then show the window and read the picks with SelectedItems or
 * SelectedItem. The two read methods use the same flag, so they always read from the control the
 * last SetupDialog filled. Confirming with nothing selected leaves the window open, and closing by
 * cancel leaves the result false.
 */
using RalreLia.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RalreLia.Wpf.Assets.Controls
{
    /// <summary>
    /// Interaction logic for ItemSelectorWindow.xaml.
    /// </summary>
    public partial class ItemSelectorWindow
    {
        /// <summary>
        /// True when ItemSelectorGrid holds the items, false when ListBox does; SaveInputClick,
        /// SelectedItems and SelectedItem all branch on it.
        /// </summary>
        private bool _isInGridMode;

        public ItemSelectorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Grid-only overload: T must be IModuleBase, otherwise it throws before any layout is
        /// done.
        /// </summary>
        public void SetupDialog<T>(string header, string question, List<T> items, bool multiSelect, string confirmButtonText, bool largeWindow)
        {
            if (!typeof(IModuleBase).IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException("Incompatible List Items, must be of Type IModuleBase");
            }

            SetupDialogInternal(header, question, confirmButtonText, largeWindow);

            // Deduplicates by Id keeping the first occurrence, so items [Id 3, Id 5, Id 3] show as
            // two rows; items that are not IId are dropped entirely.
            Dictionary<int, T> uniqueItems = [];
            foreach (T item in items)
            {
                if (item is IId idItem)
                {
                    uniqueItems.TryAdd(idItem.Id, item);
                }
            }

            IModuleItemDetailsGrid.Visibility = Visibility.Visible;
            ListBox.Visibility = Visibility.Collapsed;
            _isInGridMode = true;

            ItemSelectorGrid.ItemsSource = uniqueItems.Values.ToList();
            ItemSelectorGrid.SelectionMode = multiSelect ? SelectionMode.Multiple : SelectionMode.Single;
        }

        /// <summary>
        /// Picks the grid for IModuleBase types and the list box otherwise, showing each item by
        /// displayMemberPath.
        /// </summary>
        public void SetupDialog<T>(string header, string question, List<T> items, string displayMemberPath, bool multiSelect, string confirmButtonText, bool largeWindow)
        {
            SetupDialogInternal(header, question, confirmButtonText, largeWindow);

            Dictionary<int, T> uniqueItems = [];
            foreach (T item in items)
            {
                if (item is IId idItem)
                {
                    // Same first-wins rule as TryAdd: a later item with an already seen Id is
                    // skipped.
                    if (!uniqueItems.ContainsKey(idItem.Id))
                    {
                        uniqueItems.Add(idItem.Id, item);
                    }
                }
            }

            if (typeof(IModuleBase).IsAssignableFrom(typeof(T)))
            {
                IModuleItemDetailsGrid.Visibility = Visibility.Visible;
                ListBox.Visibility = Visibility.Collapsed;
                _isInGridMode = true;

                ItemSelectorGrid.ItemsSource = uniqueItems.Values.ToList();
                ItemSelectorGrid.SelectionMode = multiSelect ? SelectionMode.Multiple : SelectionMode.Single;
            }
            else
            {
                IModuleItemDetailsGrid.Visibility = Visibility.Collapsed;
                ListBox.Visibility = Visibility.Visible;
                _isInGridMode = false;

                ListBox.DisplayMemberPath = displayMemberPath;
                // For non-IId types the dictionary stays empty, so the original list is bound
                // unchanged, duplicates included.
                ListBox.ItemsSource = typeof(IId).IsAssignableFrom(typeof(T)) ? [.. uniqueItems.Values] : items;

                ListBox.SelectionMode = multiSelect ? SelectionMode.Multiple : SelectionMode.Single;
                // Clears any selection left over from an earlier setup so a reused dialog starts
                // empty.
                ListBox?.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Builds the grid columns explicitly from the given headers; unlike the other overloads it
        /// does no type check and no Id deduplication.
        /// </summary>
        public void SetupDialog<T>(string header, string question, List<T> items, List<ItemSelectorHeader> columns, bool multiSelect, string confirmButtonText, bool largeWindow)
        {
            SetupDialogInternal(header, question, confirmButtonText, largeWindow);

            IModuleItemDetailsGrid.Visibility = Visibility.Visible;
            ListBox.Visibility = Visibility.Collapsed;
            _isInGridMode = true;

            // Existing columns are removed first so repeated setups do not stack columns.
            ItemSelectorGrid.Columns.Clear();
            foreach (ItemSelectorHeader columnItem in columns)
            {
                Telerik.Windows.Controls.GridViewDataColumn column = new()
                {
                    Header = columnItem.Header,
                    DataMemberBinding = new Binding(columnItem.Property),
                    DataType = columnItem.DataType
                };
                ItemSelectorGrid.Columns.Add(column);
            }

            ItemSelectorGrid.ItemsSource = items;
            ItemSelectorGrid.SelectionMode = multiSelect ? SelectionMode.Multiple : SelectionMode.Single;
        }

        /// <summary>
        /// Shared layout step run by every SetupDialog overload before any items are bound.
        /// </summary>
        private void SetupDialogInternal(string header, string question, string confirmButtonText, bool largeWindow)
        {
            // Defaults the result to false so a window closed any way other than confirming reads
            // as not confirmed.
            DialogResult = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            if (largeWindow && Application.Current.MainWindow != null)
            {
                // Half the main window's current size, e.g. a 1600×900 main window gives an
                // 800×450 dialog; skipped when no main window exists.
                Height = Application.Current.MainWindow.ActualHeight * 0.5;
                Width = Application.Current.MainWindow.ActualWidth * 0.5;
            }

            Header = header;
            QuestionTitle.Text = question;
            // Blank or whitespace-only text falls back to "Select".
            ConfirmButton.LabelPt1 = !string.IsNullOrWhiteSpace(confirmButtonText) ? confirmButtonText : "Select";
        }

        /// <summary>
        /// Confirm handler: returns without closing when the active control has no selection.
        /// </summary>
        private void SaveInputClick(object sender, EventArgs e)
        {
            if (_isInGridMode)
            {
                if (ItemSelectorGrid.SelectedItems.Count == 0) { return; }
            }
            else
            {
                if (ListBox.SelectedItems.Count == 0) { return; }
            }

            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Casts each selected object to T, so T must match the item type passed to SetupDialog or
        /// the cast fails.
        /// </summary>
        public List<T> SelectedItems<T>()
        {
            if (!_isInGridMode)
            {
                return ListBox.SelectedItems.Cast<T>().ToList();
            }
            else
            {
                return ItemSelectorGrid.SelectedItems.Cast<T>().ToList();
            }
        }

        /// <summary>
        /// Returns the active control's single SelectedItem cast to T; with multiple selection this
        /// is only one of the picked items.
        /// </summary>
        public T SelectedItem<T>()
        {
            if (!_isInGridMode)
            {
                return (T)ListBox.SelectedItem;
            }
            else
            {
                return (T)ItemSelectorGrid.SelectedItem;
            }
        }

        /// <summary>
        /// Describes one grid column: the header text, the property path the column binds to, and
        /// the column's data type.
        /// </summary>
        public class ItemSelectorHeader
        {
            public ItemSelectorHeader(string header, string property, Type dataType)
            {
                Header = header;
                Property = property;
                DataType = dataType;
            }

            public string Header
            {
                get;
                set;
            }

            public string Property
            {
                get;
                set;
            }

            public Type DataType
            {
                get;
                set;
            }
        }
    }
}
