using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DataBars;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Z.Expressions;
using DbType = System.Data.DbType;

namespace RalreLia.Wpf.Extensions;

/// <summary>
/// Extension methods for Telerik RadGridView
/// </summary>
public static class RadGridViewExtensions
{
    #region ScrollToSelectedItem
    /// <summary>
    /// Scrolls the the selected item in the grid into proper place based on index selection
    /// </summary>
    /// <param name="grid">Telerik.Windows.Controls.RadGridView: RadGridView</param>
    public static void ScrollToSelectedItem(this RadGridView grid)
    {
        // IndexOf returns -1 when nothing is selected or the selected item is not in the current
        // view, so the scroll is skipped.
        var index = grid.Items.IndexOf(grid.SelectedItem);
        if (index > -1)
        {
            grid.ScrollIndexIntoViewAsync(index, null);
        }
    }

    /// <summary>
    /// Scrolls the the selected item in the grid into proper place based on index selection, includes index adjustment to move up/down from normal scroll placement
    /// </summary>
    /// <param name="grid">Telerik.Windows.Controls.RadGridView: RadGridView</param>
    /// <param name="indexAdjust">Amount to adjust the movement, positive number goes down X item(s), negative number goes up X item(s)</param>
    public static void ScrollToSelectedItem(this RadGridView grid, int indexAdjust)
    {
        var index = grid.Items.IndexOf(grid.SelectedItem);
        // The adjustment is applied before the bounds check, so an adjusted index below zero skips
        // scrolling; an index past the last row is still passed on.
        index += indexAdjust;
        if (index > -1)
        {
            grid.ScrollIndexIntoViewAsync(index, null);
        }
    }
    #endregion

    #region ExportToDataTable Extension
    /// <summary>
    /// Converts the visible columns of a Telerik RadGridView to a DataTable, converting visible column headers to DataTable column names
    /// </summary>
    /// <param name="grid">Telerik.Windows.Controls.RadGridView: RadGridView</param>
    /// <returns>System.Data.DataTable: DataTable of the visible columns</returns>
    public static DataTable ExportToDataTable(this RadGridView grid)
    {
        var dataItems = grid.Items;
        if (grid.Columns.Count == 0 || grid.Items.Count == 0)
        {
            //no columns/no items = no need to try and convert it
            return new DataTable();
        }

        bool titleColumnAdded = false;
        var columns = new List<KeyValuePair<string, string>>(); //property name, header text
        //first create all the columns
        foreach (var column in grid.Columns)
        {
            if (column is GridViewDataColumn col && col.IsVisible)
            {
                // Only visible data columns with a bound member name are exported; columns without
                // a data member are dropped, and the member name, not the header, becomes the
                // DataTable column name.
                var broken_uniquename = col.GetDataMemberName();
                if (!string.IsNullOrWhiteSpace(broken_uniquename))
                {
                    if (broken_uniquename == "Title")
                    {
                        titleColumnAdded = true;
                    }

                    // The header text becomes the DataTable caption, so a non-text header is
                    // exported as whatever its ToString returns.
                    var txtBlock = col.Header.ToString() as string;
                    columns.Add(new KeyValuePair<string, string>(broken_uniquename, txtBlock));
                }
            }
        }

        //if the ItemType has a "Title" property and it is NOT already a property of the dataGrid, insert it as the first column
        if (!titleColumnAdded && dataItems.ItemProperties.Any(x => x.Name == "Title"))
        {
            // Title is put first so exported rows stay identifiable even when the grid hides that
            // column.
            columns.Insert(0, new KeyValuePair<string, string>("Title", "Title"));
        }

        var exportDataTable = new DataTable();
        // Item properties are matched by name, so this set keeps a member bound by two visible
        // columns from adding a duplicate DataColumn, which DataTable would reject.
        var addedColumns = new HashSet<string>();

        foreach (var column in columns)
        {
            var properties = dataItems.ItemProperties.Where(property => property.Name == column.Key).ToList();
            foreach (var p in properties)
            {
                if (!addedColumns.Contains(p.Name))
                {
                    addedColumns.Add(p.Name);
                    // DataColumn does not accept Nullable<T>, so the underlying type is used and
                    // nulls are written as DBNull instead.
                    var newColumn = new DataColumn(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType)
                    {
                        Caption = column.Value
                    };
                    exportDataTable.Columns.Add(newColumn);
                }
            }
        }

        // A column bound to a nested path or to no direct item property got no DataColumn above,
        // so it is left out of the rows too.
        columns.RemoveAll(column => !exportDataTable.Columns.Contains(column.Key));

        foreach (var item in dataItems)
        {
            var newRow = exportDataTable.NewRow();
            // DataView rows expose values through the indexer, not properties, so they take a
            // separate path from plain objects.
            if (item is DataRowView rowview)
            {
                foreach (var col in columns)
                {
                    newRow[col.Key] = rowview[col.Key];
                }
            }
            else
            {
                foreach (var col in columns)
                {
                    // DataTable cells reject a plain null, so missing values are written as
                    // DBNull.Value.
                    newRow[col.Key] = item.GetPropValue(col.Key) ?? DBNull.Value; // <-- Convert to DBNull.Value
                }
            }

            exportDataTable.Rows.Add(newRow);
        }

        return exportDataTable;
    }
    #endregion

    public static GridViewDataColumn CreateBarColumnDataTemplate(string valueBinding, Type dataType, int min, int max)
    {
        //Create a column and give it a datatype and a datamemberbinding (binding is used to get the value of any given cell in this column)
        GridViewDataColumn newcol = new()
        {
            DataType = dataType,
            UniqueName = valueBinding,
            DataMemberBinding = new Binding(valueBinding),
        };
        // The binding path goes into the XAML text quoted for the markup extension and escaped for
        // XML, so a column name with spaces, quotes or braces still parses. The left 50-wide cell
        // holds the number with a percent sign, and the 150-wide cell holds the bar.
        var path = System.Security.SecurityElement.Escape("'" + valueBinding.Replace("\\", "\\\\").Replace("'", "\\'") + "'");
        string template = @"<DataTemplate>
	                <Grid>
		                <Grid.ColumnDefinitions>
			                <ColumnDefinition Width=""50"" />
			                <ColumnDefinition Width=""150"" />
		                </Grid.ColumnDefinitions>
		                <TextBlock HorizontalAlignment=""Right"" Margin=""0,0,10,0"" VerticalAlignment=""Center"" >
                            <Run Text=""{Binding " + path + @"}""/>
                            <Run Text=""%"" />
                        </TextBlock>
		                <telerik:RadDataBar Grid.Column=""1""
			                Value =""{Binding " + path + @"}""
			                Maximum="" " + max.ToString() + @""" 
                            Minimum="" " + min.ToString() + @""" 
			                BarHeightPercent=""0.5"" 
			                LabelVisibility=""Collapsed"" 
                            Height=""18"" 
                            Margin=""0,0,5,0"" />
	                </Grid>
                </DataTemplate>";

        // Create a ParserContext to keep track of the namespaces to be used. This is important, as the RadDataBar is NOT part of the default presentation namespace!
        ParserContext context = new();
        context.XmlnsDictionary.Add(@"", @"http://schemas.microsoft.com/winfx/2006/xaml/presentation");
        context.XmlnsDictionary.Add(@"telerik", @"http://schemas.telerik.com/2008/xaml/presentation");
        newcol.CellTemplate = (DataTemplate)XamlReader.Parse(template, context);

        //setup a footer http://www.telerik.com/support/code-library/cell-templates
        RadHorizontalDataAxis axis = new()
        {
            Maximum = 100,
            Minimum = 0,
            Step = 25,
            LabelStep = 1,
            LabelsVisibility = DataAxisLabelsVisibility.None
        };
        //setup DataAxis properties - //http://www.telerik.com/help/wpf/databars-axes.html
        axis.Width = 150;
        // Width and left margin match the two template columns (50 + 150), so the footer axis
        // lines up under the bars.
        axis.Margin = new Thickness(50, 0, 5, 0);
        newcol.Footer = axis;
        return newcol;
    }

    public static void LoadDataMiningResult(this RadGridView gridView, DataminingReportResult result, bool displayInternalName, ProjectHelpers helper, List<ColorStyleRuleColumn>? styleRules)
    {
        //clean up before re-loading new data
        gridView.Columns.Clear();
        // Columns, groups, descriptors and the source are all reset first so nothing from the
        // previous result survives, even when the new result is empty.
        gridView.ColumnGroups.Clear();
        gridView.FilterDescriptors.Clear();
        gridView.GroupDescriptors.Clear();
        gridView.SortDescriptors.Clear();
        gridView.ItemsSource = null;

        // A null or empty result leaves the grid cleared rather than showing old data.
        if (result?.Data == null)
        {
            return;
        }

        if (result.Data.Rows.Count == 0)
        {
            return;
        }

        //add the column groups
        foreach (var moduleId in result.Columns.Select(x => x.Value.ModuleId).ToHashSet())
        {
            GridViewColumnGroup group = new()
            {
                Name = helper.GetModuleInternalName(moduleId),
                Header = helper.GetModulePluralName(moduleId),
            };
            // Group names are compared ignoring case, so two modules that differ only in case
            // share one group.
            if (gridView.ColumnGroups.All(x => x.Name.Equals(group.Name, StringComparison.OrdinalIgnoreCase) == false))
            {
                gridView.ColumnGroups.Add(group);
            }
        }
        //also add the columngroups from the columnlayout
        foreach (var columngroupsnames in result.ColumnLayouts.Where(x => string.IsNullOrWhiteSpace(x.ColumnGroupName.TrimSafe()) == false).Select(x => x.ColumnGroupName.TrimSafe()).Distinct().ToList())
        {
            GridViewColumnGroup group = new()
            {
                Name = columngroupsnames.TrimSafe().Replace(" ", ""),
                Header = columngroupsnames,
            };
            if (gridView.ColumnGroups.All(x => x.Name.Equals(group.Name, StringComparison.OrdinalIgnoreCase) == false))
            {
                gridView.ColumnGroups.Add(group);
            }
        }

        foreach (DataColumn column in result.Data.Columns)
        {
            // Any column whose name contains "percent", in any case, is drawn as a bar fixed to
            // the 0–100 range, whatever its data type.
            if (column.ColumnName.ToLower().Contains("percent"))
            {
                var gridcol = CreateBarColumnDataTemplate(column.ColumnName, column.DataType, 0, 100);
                gridView.Columns.Add(gridcol);
            }
            else
            {
                GridViewDataColumn gridcol = new()
                {
                    //setup datatype and unique name / data binding
                    DataType = column.DataType,
                    UniqueName = column.ColumnName, //same as data member
                    DataMemberBinding = new Binding(column.ColumnName),
                };

                // Layout lookup here matches the name exactly, while the group lookup further down
                // ignores case.
                var layoutcolumn = result.ColumnLayouts.FirstOrDefault(x => x.PrefixedName == column.ColumnName);
                if (layoutcolumn != null)
                {
                    if (string.IsNullOrWhiteSpace(layoutcolumn.DataFormatString) == false)
                    {
                        gridcol.DataFormatString = layoutcolumn.DataFormatString;
                    }
                }

                gridView.Columns.Add(gridcol);
            }
        }

        //if a column already exists within the gridview, set its name, uniquename and displayname
        var existinggridcolumnnames = new HashSet<string>();
        foreach (var column in gridView.Columns)
        {
            existinggridcolumnnames.Add(column.UniqueName);
        }
        foreach (var column in result.Columns)
        {
            if (existinggridcolumnnames.Contains(column.Value.PrefixedName))
            {
                //prefixed name is unique
                gridView.Columns[column.Value.PrefixedName].Name = column.Value.PrefixedName;
                // The grid columns were keyed by the DataTable column name, so only result columns
                // whose prefixed name equals a data column get headers and groups.
                gridView.Columns[column.Value.PrefixedName].Header = displayInternalName ? column.Value.PrefixedName : column.Value.DisplayName;
                gridView.Columns[column.Value.PrefixedName].ColumnGroupName = helper.GetModuleInternalName(column.Value.ModuleId);

                //if the layout has a columngroup defined, use that
                var layoutcolumn = result.ColumnLayouts.FirstOrDefault(x => x.PrefixedName.Equals(column.Value.PrefixedName, StringComparison.OrdinalIgnoreCase));
                if (layoutcolumn != null)
                {
                    if (string.IsNullOrWhiteSpace(layoutcolumn.ColumnGroupName) == false)
                    {
                        // A layout group takes priority over the module group set just above.
                        gridView.Columns[column.Value.PrefixedName].ColumnGroupName = layoutcolumn.ColumnGroupName.TrimSafe().Replace(" ", "");
                    }
                }

                Style headerCellStyle = new(typeof(GridViewHeaderCell));
                headerCellStyle.Setters.Add(new Setter(ToolTipService.ToolTipProperty, column.Value.DisplayName + " / " + column.Value.PrefixedName));
                gridView.Columns[column.Value.PrefixedName].HeaderCellStyle = headerCellStyle;
            }
        }

        //Add an aggregate record count
        if (gridView.Columns.Count > 0)
        {
            // The row count is attached to the first column only, so its footer shows the total.
            gridView.Columns[0].AggregateFunctions.Add(new CountFunction() { Caption = "Count: " });
        }

        // The source is set after the columns exist, so the grid uses these columns rather than
        // generating its own.
        gridView.ItemsSource = result.Data.DefaultView;

        //add the styling afterwards since we cannot reference DataColumns in the RuleExpression binding codes
        if (styleRules != null && styleRules.Any() && result.Data.Rows.Count > 0)
        {
            // Only the first row is passed on; styling is evaluated per cell later by the
            // selector.
            AddGridColumnStyles(gridView, styleRules, result.Data.DefaultView[0]);
        }
    }

    private static void AddGridColumnStyles(RadGridView gridView, List<ColorStyleRuleColumn> styleRules, DataRowView row)
    {
        //attach the 1 row that will be used
        RadExpressionEditor rad = new()
        {
            Item = row
        };

        foreach (var stylerule in styleRules)
        {
            if (stylerule.TargetColumns.Count != 0)
            {
                foreach (var targetcol in stylerule.TargetColumns)
                {
                    foreach (var col in gridView.Columns)
                    {
                        if (col.UniqueName.Equals(targetcol, StringComparison.OrdinalIgnoreCase))
                        {
                            // A column named by several rules keeps only the last rule's selector.
                            col.CellStyleSelector = new DataminingStyle(stylerule, col.UniqueName);
                        }
                    }
                }
            }
        }
    }

    public static Style? TryGetStyleFromRule(string colorHex)
    {
        BrushConverter brush = new();
        // Empty colours and colours that cannot be parsed give no style, and callers drop that
        // rule.
        if (string.IsNullOrWhiteSpace(colorHex)) { return null; }
        try
        {
            Style style = new(typeof(GridViewCell));
            var bru = (Brush?)brush.ConvertFromString(colorHex);
            if (bru == null) { return null; }
            style.Setters.Add(new Setter(Control.BackgroundProperty, bru));
            style.Setters.Add(new Setter(Control.ForegroundProperty, RadGridViewExtensions.IdealTextColor(bru)));
            return style;
        }
        catch
        {
            return null;
        }
    }

    public static Brush IdealTextColor(Brush brush)
    {
        //https://stackoverflow.com/questions/1855884/determine-font-color-based-on-background-color
        const int Threshold = 105;
        // The cast assumes a solid brush, which BrushConverter gives for colour strings.
        var background = ((SolidColorBrush)brush).Color;
        // Weighted luminance, 0 to 255. For example, pure red is 0.299×255, about 76, and
        // 255−76=179 is not below 105, so the text is white; white gives 0 < 105, so the text is
        // black.
        int brightness = Convert.ToInt32(((background.R * 0.299) + (background.G * 0.587) + (background.B * 0.114)));
        return new SolidColorBrush(255 - brightness < Threshold
            ? Colors.Black
            : Colors.White);
    }

    public class DataminingStyle : StyleSelector
    {
        public List<MyRule> Rules { get; set; }

        //https://stackoverflow.com/questions/47346351/how-to-change-cell-background-based-on-cell-value-of-another-cell

        public DataminingStyle(ColorStyleRuleColumn colorStyleRule, string columnName)
        {
            Rules = new List<MyRule>();
            foreach (var rule in colorStyleRule.ColorStyleRules)
            {
                var thestyle = RadGridViewExtensions.TryGetStyleFromRule(rule.ColorHexName);
                if (thestyle != null)
                {
                    var expression = rule.RuleExpression;
                    //#CUSTOMIZE: replace all [this] placeholders with the actual column name
                    expression = expression.Replace("[this]", columnName, StringComparison.OrdinalIgnoreCase);
                    //#CUSTOMIZE: DateTime keyword replacements
                    expression = DateKeywordParser.DateTimeParser(expression);

                    Rules.Add(new MyRule { Style = thestyle, Expression = expression });
                }
            }
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            try
            {
                var dr = (DataRowView)item;
                Dictionary<string, object> rowValues = new();
                for (int i = 0; i < dr.DataView.Table.Columns.Count; i++)
                {
                    // Every column of the row is handed to the expression by name, so rules can
                    // test other cells in the same row.
                    rowValues.Add(dr.DataView.Table.Columns[i].ColumnName, dr.Row.ItemArray[i]);
                }
                // Rules are checked in order and the first match wins.
                foreach (var rule in this.Rules)
                {
                    if (Z.Expressions.Eval.Execute<bool>(rule.Expression, rowValues))
                    {
                        return rule.Style;
                    }
                }
            }
            catch (Exception)
            {
                //pass
            }
            // Any evaluation error, or no match at all, leaves the cell with its default style.
            return null;

        }

        public class MyRule
        {
            public Style Style { get; set; }
            public string Expression { get; set; }
        }
    }
}
