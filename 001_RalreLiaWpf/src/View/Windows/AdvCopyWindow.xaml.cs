/*
 * Copies chosen columns of a grid's selected rows to the clipboard as text.
 * LoadGridView(RadGridView) must run first: it stores the selected rows and lists the visible,
 * headed columns in screen order, all of them preselected. Each copy button calls GetCopiedItems
 * with a CopyStyle. GetCopiedItems builds a header line for Normal and picks a path by the first
 * row's type: DataRow, DataRowView, or reflection over the properties. It then puts the text on
 * the clipboard. The success message and the Close call happen only when it returns true.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;
using Telerik.Windows.Controls;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
using GridViewColumnCollection = Telerik.Windows.Controls.GridViewColumnCollection;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
///     Interaction logic for AdvCopyWindow.xaml
/// </summary>
public partial class AdvCopyWindow : ProjectWindowBase
{
    #region Enums

    /// <summary>
    /// Normal writes a header line and one row per line, and NoHeader does the same without the
    /// header. CommaDelimit and SpaceDelimit join all rows on one line with ", " or " ".
    /// </summary>
    private enum CopyStyle
    {
        Normal,
        NoHeader,
        CommaDelimit,
        SpaceDelimit
    }

    #endregion

    #region Properties

    /// <summary>
    /// A snapshot of the grid's selected rows taken by LoadGridView. It stays null until that call,
    /// and GetCopiedItems reads it.
    /// </summary>
    private List<object> _itemCollection;
    private string _noItemsSelectedError = "No Item(s) selected to Copy";
    private string _noFieldsSelectedError = "No Fields selected to Copy";

    #endregion

    #region Constructors

    public AdvCopyWindow()
    {
        InitializeComponent();
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns false without filling the column list when the grid is null, or when nothing is
    /// selected, which also sends a warning.
    /// </summary>
    public bool LoadGridView(RadGridView gridView)
    {
        if (gridView == null) return false;
        if (gridView.SelectedItems == null || gridView.SelectedItems.Count == 0)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage(_noItemsSelectedError,
                _noItemsSelectedError,
                MsMessageStatus.Warning));
            return false;
        }

        // ToList builds a new list, so later selection changes in the grid do not alter what gets
        // copied.
        _itemCollection = gridView.SelectedItems.ToList();

        LoadGridView(gridView.Columns);
        return true;
    }

    #endregion Public Methods

    #region Privates

    /// <summary>
    /// Skips hidden columns and columns with a blank header, then orders the rest by DisplayIndex
    /// so the list follows the on-screen order. Columns without a UniqueName are dropped in the
    /// second pass. Each entry shows the header text and keeps the UniqueName in Tag, which is
    /// later used as the field or property name.
    /// </summary>
    private void LoadGridView(GridViewColumnCollection columns)
    {
        ColumnNamesList.Items.Clear();

        var columnCollection = new List<GridViewColumn>();
        foreach (var column in columns)
        {
            if (!column.IsVisible) continue;
            if (string.IsNullOrWhiteSpace(column.Header?.ToString())) continue;

            columnCollection.Add(column);
        }

        columnCollection = columnCollection.OrderBy(x => x.DisplayIndex).ToList();

        foreach (var column in columnCollection)
        {
            if (string.IsNullOrWhiteSpace(column.UniqueName)) continue;

            var radListBoxItem = new RadListBoxItem
            {
                VerticalContentAlignment = VerticalAlignment.Center,
                Margin = new Thickness(2),
                Content = column.Header?.ToString(),
                Tag = column.UniqueName
            };
            ColumnNamesList.Items.Add(radListBoxItem);
        }

        ColumnNamesList.SelectedItems.Clear();
        foreach (var item in ColumnNamesList.Items)
        {
            ColumnNamesList.SelectedItems.Add(item);
        }
    }

    /// <summary>
    /// Returns false when there is nothing to copy. With no stored rows it also closes the window.
    /// With no fields selected the window stays open so the user can choose some.
    /// </summary>
    private bool GetCopiedItems(CopyStyle copyStyle)
    {
        if (_itemCollection == null || _itemCollection.Count == 0)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage(_noItemsSelectedError,
                _noItemsSelectedError,
                MsMessageStatus.Warning));
            Close();
            return false;
        }

        string collectionValue = "";
        List<string> selectedItems = [];
        // Walks Items rather than SelectedItems, so fields keep the list order. Each selected
        // header is appended followed by a tab.
        foreach (RadListBoxItem item in ColumnNamesList.Items)
        {
            if (item.Tag == null) continue;
            if (!item.IsSelected) continue;

            collectionValue += $"{item.Content}\t";
            selectedItems.Add(item.Tag.ToString());
        }

        if (selectedItems.Count == 0)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage(_noFieldsSelectedError,
                _noFieldsSelectedError,
                MsMessageStatus.Warning));
            return false;
        }

        // For Normal, the trailing tab is trimmed and a newline is added: headers Name and Id give
        // "Name\tId" plus a newline. The other styles start with no header.
        if (copyStyle == CopyStyle.Normal)
        {
            collectionValue = collectionValue.Trim('\t');
            collectionValue += Environment.NewLine;
        }
        else
        {
            collectionValue = "";
        }

        // Only the first row picks the path, and the DataRow and DataRowView helpers cast every
        // row to that type.
        object firstItem = _itemCollection[0];
        switch (firstItem)
        {
            case DataRow:
                CopyFromDataRows(_itemCollection, selectedItems, collectionValue, copyStyle);
                return true;
            case DataRowView:
                CopyFromDataRowsView(_itemCollection, selectedItems, collectionValue, copyStyle);
                return true;
        }

        // The ContainsKey check keeps the first property when several share a name.
        Type firstItemType = firstItem.GetType();
        var propertyDictionary = new Dictionary<string, System.Reflection.PropertyInfo>();
        foreach (var pi in firstItemType.GetProperties())
        {
            if (!propertyDictionary.ContainsKey(pi.Name))
                propertyDictionary.Add(pi.Name, pi);
        }

        // One row with one field copies the bare value, with no header or separators, whatever the
        // style. A name that is not a property gives "<NotSet>", and a null value gives an empty
        // string.
        if (_itemCollection.Count == 1 && selectedItems.Count == 1)
        {
            object outputObject = propertyDictionary.TryGetValue(selectedItems[0], out var propertyInfo)
                ? propertyInfo.GetValue(_itemCollection[0], null)
                : "<NotSet>";
            collectionValue = outputObject == null ? "" : outputObject.ToString();
            collectionValue ??= "";

            // A clipboard failure only shows a message, and the method still returns true, so the
            // caller reports success and closes.
            try
            {
                Clipboard.SetText(collectionValue);
            }
            catch (Exception)
            {
                MessageBox.Show("Clipboard access was unavailable, please try again.", "Clipboard Access",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }

            return true;
        }

        var stringBuilder = new StringBuilder(collectionValue);
        foreach (object row in _itemCollection)
        {
            // Appends the selected fields of one row separated by tabs, with no tab after the last
            // field. A name that is not a property writes "<NotSet>" in its place.
            for (int i = 0; i < selectedItems.Count; i++)
            {
                string item = selectedItems[i];
                if (propertyDictionary.ContainsKey(item))
                {
                    object itemValue = propertyDictionary[item].GetValue(row, null);
                    stringBuilder.Append($"{(itemValue == null ? "" : itemValue.ToString())}");

                    if (i != selectedItems.Count - 1)
                        stringBuilder.Append("\t");
                }
                else
                {
                    stringBuilder.Append("<NotSet>");
                    if (i != selectedItems.Count - 1)
                        stringBuilder.Append("\t");
                }
            }

            // Ends each row according to the style: a newline, ", " or " ".
            switch (copyStyle)
            {
                case CopyStyle.Normal:
                case CopyStyle.NoHeader:
                    stringBuilder.Append(Environment.NewLine);
                    break;
                case CopyStyle.CommaDelimit:
                    stringBuilder.Append(", ");
                    break;
                case CopyStyle.SpaceDelimit:
                    stringBuilder.Append(" ");
                    break;
            }
        }

        // Trims the trailing row terminator, then the outer commas for the comma style. For
        // example, rows a and b in comma style build "a, b, ". TrimEnd turns that into "a, b,",
        // and Trim(',') gives "a, b".
        collectionValue = stringBuilder.ToString().TrimEnd('\r', '\n', ' ');
        if (copyStyle == CopyStyle.CommaDelimit)
            collectionValue = collectionValue.Trim(',');

        try
        {
            Clipboard.SetText(collectionValue);
        }
        catch (Exception)
        {
            MessageBox.Show("Clipboard access was unavailable, please try again.", "Clipboard Access",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        return true;
    }

    /// <summary>
    /// Same layout as the reflection path, but reads each value by column name through row[item].
    /// The header argument arrives already set for the style. There is no single-value shortcut
    /// here, so one row and one field in Normal still include the header.
    /// </summary>
    private void CopyFromDataRowsView(List<object> rows, List<string> selectedItems, string header, CopyStyle copyStyle)
    {
        var stringBuilder = new StringBuilder(header);
        foreach (DataRowView row in rows)
        {
            for (int i = 0; i < selectedItems.Count; i++)
            {
                string item = selectedItems[i];
                object itemValue = row[item];
                stringBuilder.Append($"{itemValue?.ToString() ?? ""}");

                if (i != selectedItems.Count - 1)
                    stringBuilder.Append("\t");
            }

            switch (copyStyle)
            {
                case CopyStyle.Normal:
                case CopyStyle.NoHeader:
                    stringBuilder.Append(Environment.NewLine);
                    break;
                case CopyStyle.CommaDelimit:
                    stringBuilder.Append(", ");
                    break;
                case CopyStyle.SpaceDelimit:
                    stringBuilder.Append(" ");
                    break;
            }
        }

        string outputValue = stringBuilder.ToString().TrimEnd('\r', '\n', ' ');
        if (copyStyle == CopyStyle.CommaDelimit)
            outputValue = outputValue.Trim(',');

        try
        {
            Clipboard.SetText(outputValue);
        }
        catch (Exception)
        {
            MessageBox.Show("Clipboard access was unavailable, please try again.", "Clipboard Access",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    /// <summary>
    /// Same steps as CopyFromDataRowsView, reading values from DataRow items instead.
    /// </summary>
    private void CopyFromDataRows(List<object> rows, List<string> selectedItems, string header, CopyStyle copyStyle)
    {
        var stringBuilder = new StringBuilder(header);
        foreach (DataRow row in rows)
        {
            for (int i = 0; i < selectedItems.Count; i++)
            {
                string item = selectedItems[i];
                object itemValue = row[item];
                stringBuilder.Append($"{itemValue?.ToString() ?? ""}");

                if (i != selectedItems.Count - 1)
                    stringBuilder.Append("\t");
            }

            switch (copyStyle)
            {
                case CopyStyle.Normal:
                case CopyStyle.NoHeader:
                    stringBuilder.Append(Environment.NewLine);
                    break;
                case CopyStyle.CommaDelimit:
                    stringBuilder.Append(", ");
                    break;
                case CopyStyle.SpaceDelimit:
                    stringBuilder.Append(" ");
                    break;
            }
        }

        string outputValue = stringBuilder.ToString().TrimEnd('\r', '\n', ' ');
        if (copyStyle == CopyStyle.CommaDelimit)
            outputValue = outputValue.Trim(',');

        try
        {
            Clipboard.SetText(outputValue);
        }
        catch (Exception)
        {
            MessageBox.Show("Clipboard access was unavailable, please try again.", "Clipboard Access",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    #region Event Methods

    /// <summary>
    /// The window stays open when GetCopiedItems returns false, such as when no fields are
    /// selected.
    /// </summary>
    private void Copy_Click(object sender, EventArgs e)
    {
        if (!GetCopiedItems(CopyStyle.Normal)) return;
        WeakReferenceMessenger.Default.Send(new MsMessage("Copied to Clipboard", MsMessageStatus.Success)
        { AddToSideBar = false });
        Close();
    }

    private void CopyNoHeader_Click(object sender, EventArgs e)
    {
        if (!GetCopiedItems(CopyStyle.NoHeader)) return;
        WeakReferenceMessenger.Default.Send(new MsMessage("Copied to Clipboard", MsMessageStatus.Success)
        { AddToSideBar = false });
        Close();
    }

    private void CopyCommaDelimit_Click(object sender, EventArgs e)
    {
        if (!GetCopiedItems(CopyStyle.CommaDelimit)) return;
        WeakReferenceMessenger.Default.Send(new MsMessage("Copied to Clipboard", MsMessageStatus.Success)
        { AddToSideBar = false });
        Close();
    }

    private void CopySpaceDelimit_Click(object sender, EventArgs e)
    {
        if (!GetCopiedItems(CopyStyle.SpaceDelimit)) return;
        WeakReferenceMessenger.Default.Send(new MsMessage("Copied to Clipboard", MsMessageStatus.Success)
        { AddToSideBar = false });
        Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Reselects every column, the same state LoadGridView leaves.
    /// </summary>
    private void SelectAll_Click(object sender, EventArgs e)
    {
        ColumnNamesList.SelectedItems.Clear();
        foreach (var item in ColumnNamesList.Items)
        {
            ColumnNamesList.SelectedItems.Add(item);
        }
    }

    private void SelectNone_Click(object sender, EventArgs e)
    {
        ColumnNamesList.SelectedItems.Clear();
    }

    /// <summary>
    /// The comma and space styles put all rows on one line, and they are enabled only while exactly
    /// one column is selected.
    /// </summary>
    private void ColumnNamesList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (ColumnNamesList.SelectedItems.Count == 1)
        {
            CopyCommaDelimited.IsEnabled = true;
            CopySpaceDelimited.IsEnabled = true;
        }
        else
        {
            CopyCommaDelimited.IsEnabled = false;
            CopySpaceDelimited.IsEnabled = false;
        }
    }

    #endregion
}

#endregion
