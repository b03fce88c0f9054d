/*
 * Applies filter descriptors produced by the export extension back onto a RadGridView's columns,
 * matching each entry by column UniqueName. Notifications on the grid's filter collection are
 * suspended for the whole loop and resumed at the end, so changes are not reported one by one.
 * Entries whose column is missing or is not a data column are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.Extensions;

public static class GridFilterImport
{
    public static void ImportGridFilters(this RadGridView grid, List<ColumnFilterDescriptor> filters)
    {
        grid.FilterDescriptors.SuspendNotifications();
        foreach (var filterInfo in filters)
        {
            if (grid.Columns[filterInfo.ColumnName] is not GridViewDataColumn column)
                continue;

            // Clear existing filters on the column before applying imported filters
            column.ClearFilters();
            if (filterInfo.DistinctFilter is not null && filterInfo.DistinctFilter.DistinctValues.Any())
            {
                foreach (var group in filterInfo.DistinctFilter.DistinctValues)
                {
                    column.ColumnFilterDescriptor.DistinctFilter.AddDistinctValue(group);                
                }
            }
            
            // Copy the stored filter values into the column's field filters
            if (filterInfo.Filter1 is FilterDescriptor filterDesc1)
            {
                // Values are written onto the column's existing field filter objects rather than
                // replacing those objects.
                column.ColumnFilterDescriptor.FieldFilter.Filter1.Value = filterDesc1.Value;
                column.ColumnFilterDescriptor.FieldFilter.Filter1.Operator = filterDesc1.Operator;
                column.ColumnFilterDescriptor.FieldFilter.Filter1.IsCaseSensitive = filterDesc1.IsCaseSensitive;
            }

            if (filterInfo.Filter2 is FilterDescriptor filterDesc2)
            {
                column.ColumnFilterDescriptor.FieldFilter.Filter2.Value = filterDesc2.Value;
                column.ColumnFilterDescriptor.FieldFilter.Filter2.Operator = filterDesc2.Operator;
                column.ColumnFilterDescriptor.FieldFilter.Filter2.IsCaseSensitive = filterDesc2.IsCaseSensitive;
            }

            // The logical operator is set for every matched column, even when neither field filter
            // was imported.
            column.ColumnFilterDescriptor.FieldFilter.LogicalOperator = filterInfo.LogicalOperator;
        }
        grid.FilterDescriptors.ResumeNotifications();

    }
}
