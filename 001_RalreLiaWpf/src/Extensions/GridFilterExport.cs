/*
 * Captures the active column filters of a RadGridView as plain descriptor objects, keyed by each
 * column's UniqueName, so the import extension can apply them again later. Only data columns with
 * an active filter are exported. For each one, the two field filters, their logical operator and
 * the chosen distinct values are copied into new objects.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.Extensions
{
    public class ColumnFilterDescriptor
    {
        public string ColumnName { get; set; }
        public IFilterDescriptor Filter1 { get; set; }
        public IFilterDescriptor Filter2 { get; set; }
        public FilterCompositionLogicalOperator LogicalOperator { get; set; }
        public DistinctFilter DistinctFilter { get; set; }
    }

    public class DistinctFilter
    {
        public List<object> DistinctValues { get; set; }
    }

    public static class GridFilterExport
    {
        public static List<ColumnFilterDescriptor> ExportGridFilters(this RadGridView grid)
        {
            var filters = new List<ColumnFilterDescriptor>();

            foreach (var column in grid.Columns)
            {
                if (column is not GridViewDataColumn dataColumn)
                    continue;

                var columnFilters = dataColumn.ColumnFilterDescriptor;
                if (columnFilters != null && columnFilters.IsActive)
                {
                    filters.Add(new ColumnFilterDescriptor
                    {
                        ColumnName = dataColumn.UniqueName,
                        Filter1 = CreateFilterDescriptor(columnFilters.FieldFilter.Filter1),
                        Filter2 = CreateFilterDescriptor(columnFilters.FieldFilter.Filter2),
                        LogicalOperator = columnFilters.FieldFilter.LogicalOperator,
                        DistinctFilter = CreateDistinctFilter(columnFilters.DistinctFilter.DistinctValues?.ToList())
                    });
                }
            }

            return filters;
        }

        /// <summary>
        /// Only FilterDescriptor instances are copied, by member, operator, value and case
        /// sensitivity; any other descriptor type, or null, becomes null.
        /// </summary>
        private static IFilterDescriptor CreateFilterDescriptor(IFilterDescriptor filter)
        {
            if (filter is FilterDescriptor filterDescriptor)
            {
                return new FilterDescriptor
                {
                    Member = filterDescriptor.Member,
                    Operator = filterDescriptor.Operator,
                    Value = filterDescriptor.Value,
                    IsCaseSensitive = filterDescriptor.IsCaseSensitive
                };
            }

            return null;
        }

        /// <summary>
        /// A null or empty value list becomes a null DistinctFilter, so exported entries carry
        /// distinct values only when some were picked.
        /// </summary>
        private static DistinctFilter CreateDistinctFilter(IList<object> distinctValues)
        {
            if (distinctValues != null && distinctValues.Any())
            {
                return new DistinctFilter
                {
                    DistinctValues = distinctValues.ToList()
                };
            }

            return null;
        }
    }
}
