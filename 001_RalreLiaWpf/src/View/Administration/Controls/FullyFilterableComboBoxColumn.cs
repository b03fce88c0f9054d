/*
 * Grid combo-box column whose edit combo boxes follow the column's search and filter settings and
 * open their drop-down as soon as they gain focus.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Administration.Controls;

public class FullyFilterableComboBoxColumn : GridViewComboBoxColumn
{
    public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
    {
        FrameworkElement element = base.CreateCellEditElement(cell, dataItem);

        // Any other editor type is returned exactly as the base class built it.
        if (element is RadComboBox radComboBox)
        {
            radComboBox.TextSearchMode = this.DistinctValuesSearchMode;
            radComboBox.OpenDropDownOnFocus = true;
            radComboBox.IsFilteringEnabled = this.IsFilterable;
        }

        return element;
    }
}
