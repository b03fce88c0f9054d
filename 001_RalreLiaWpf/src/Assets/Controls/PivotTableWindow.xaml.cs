/*
 * Shows a DataTable in a pivot control, lets the user export that pivot to an xlsx file, and can
 * open a chart window over the same data. Both Load overloads size the window to 80% of the main
 * window and bind a DataTable to the LocalDataSourceProvider resource that the pivot reads. On
 * export, GenerateWorkbook turns the pivot's export model into a spreadsheet. It copies each
 * cell's value, alignment and indent, then its fill, text color, bold and borders across the
 * cell's span, and finally widens every column. The chart window is created on the first request
 * and reused after that.
 */
using RalreLia.Wpf.Extensions;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using Telerik.Documents.Common.Model;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;
using Telerik.Windows.Controls.Pivot;
using Telerik.Windows.Controls.Pivot.Export;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.Resources;
using TextAlignment = System.Windows.TextAlignment;


namespace RalreLia.Wpf.Assets.Controls;

public partial class PivotTableWindow : ProjectWindowBase
{
    #region Fields

    /// <summary>
    /// Stays null until the first chart request, then holds the one chart window that later clicks
    /// reload and show again.
    /// </summary>
    PivotChartWindow? _pivotChartWindow;

    #endregion


    public PivotTableWindow()
    {
        InitializeComponent();
    }


    #region Methods

    /// <summary>
    /// Copies the grid's rows into a new DataTable through ExportToDataTable. If the resource is
    /// not a LocalDataSourceProvider, nothing is bound, but the size has already been set.
    /// </summary>
    public void Load(RadGridView gridView)
    {
        if (System.Windows.Application.Current.MainWindow is not null)
        {
            // For example, a 1000×800 main window gives an 800×640 pivot window. With no main
            // window, the size from the markup stays.
            Height = System.Windows.Application.Current.MainWindow.ActualHeight * 0.8;
            Width = System.Windows.Application.Current.MainWindow.ActualWidth * 0.8;
        }

        if (Resources["LocalDataProvider"] is not Telerik.Pivot.Core.LocalDataSourceProvider dataProvider) return;
        System.Data.DataTable dt = gridView.ExportToDataTable();
        dataProvider.ItemsSource = dt;
    }

    /// <summary>
    /// Same as the grid overload, but the given table is bound directly, with no copy made here.
    /// </summary>
    public void Load(System.Data.DataTable table)
    {
        if (System.Windows.Application.Current.MainWindow is not null)
        {
            Height = System.Windows.Application.Current.MainWindow.ActualHeight * 0.8;
            Width = System.Windows.Application.Current.MainWindow.ActualWidth * 0.8;
        }

        if (Resources["LocalDataProvider"] is not Telerik.Pivot.Core.LocalDataSourceProvider dataProvider) return;
        dataProvider.ItemsSource = table;
    }

    #endregion

    #region Event Handlers

    void ExportToExcel(object sender, RoutedEventArgs e)
    {
        SaveFileDialog saveFileDialog = new()
        {
            DefaultExt = "xlsx",
            Filter = "Excel Workbook (xlsx) | *.xlsx |All Files (*.*) | *.*",
            FileName = $"MS Pivot Sheet {DateTime.Now:dd_MMM_yyy_HH_mm}.xlsx",
        };

        bool? result = saveFileDialog.ShowDialog();
        // ShowDialog returns a nullable bool, and only an explicit false counts as cancel, so a
        // null result still goes on to save.
        if (result.HasValue && result.Value == false)
        {
            return;
        }

        // Only IOException is caught and shown in a message box. Other exceptions from building or
        // exporting the workbook propagate.
        try
        {
            using Stream output = saveFileDialog.OpenFile();
            Workbook workbook = GenerateWorkbook();
            XlsxFormatProvider provider = new();
            // The export is given a 30-minute timeout.
            provider.Export(workbook, output, TimeSpan.FromMinutes(30));
        }
        catch (IOException ex)
        {
            System.Windows.MessageBox.Show(ex.Message);
        }
    }

    Workbook GenerateWorkbook()
    {
        PivotExportModel exportModel = Pivot.GenerateExport();
        Workbook workbook = new();
        // With undo history off and layout suspended, the many per-cell style calls below do not
        // each record history or trigger layout.
        workbook.History.IsEnabled = false;
        workbook.SuspendLayoutUpdate();

        Worksheet sheet = workbook.Worksheets.Add();

        int rowCount = exportModel.RowCount;
        int colCount = exportModel.ColumnCount;

        //skipping empty tables;
        if (rowCount == 0 || colCount == 0)
        {
            return workbook;
        }

        // The whole pivot range first gets the pivot's font, size 12 and its background. Per-cell
        // styles applied in the loop then override these.
        CellSelection pivotTableSelection = sheet.Cells[0, 0, rowCount - 1, colCount - 1];

        pivotTableSelection.SetFontFamily(new ThemableFontFamily(Pivot.FontFamily));
        pivotTableSelection.SetFontSize(12);
        pivotTableSelection.SetFill(GenerateFill(Pivot.Background));

        foreach (PivotExportCellInfo pivotCell in exportModel.Cells)
        {
            int rowStart = pivotCell.Row;
            // Spans become inclusive end indices. For example, a cell at row 3 with RowSpan 2
            // covers rows 3 to 4.
            int rowEnd = rowStart + pivotCell.RowSpan - 1;
            int columnStart = pivotCell.Column;
            int columnEnd = columnStart + pivotCell.ColumnSpan - 1;
            // Value, alignment and indent go only to the top-left cell, while the styling at the
            // end of the loop covers the full span.
            CellSelection cellSelection = sheet.Cells[rowStart, columnStart];

            object? value = pivotCell.Value;
            if (value != null)
            {
                // Values are written as their string form, and a null string result becomes empty.
                cellSelection.SetValue(Convert.ToString(value) ?? string.Empty);
                cellSelection.SetVerticalAlignment(RadVerticalAlignment.Center);
                cellSelection.SetHorizontalAlignment(GetHorizontalAlignment(pivotCell.TextAlignment));
                int indent = pivotCell.Indent;
                if (indent > 0)
                {
                    cellSelection.SetIndent(indent);
                }
            }

            cellSelection = sheet.Cells[rowStart, columnStart, rowEnd, columnEnd];
            SetCellProperties(pivotCell, cellSelection);
        }

        for (int i = 0; i < colCount; i++)
        {
            ColumnSelection column = sheet.Columns[i];
            column.AutoFitWidth();

            // Adds 15 to the auto-fitted width, so an auto-fit of 60 becomes 75.
            double width = sheet.Columns[i].GetWidth().Value.Value + 15;
            column.SetWidth(new(width, false)); //RadWorkbook doesn't handle AutoFit properly, export may produce parts, cut off the window.
        }

        workbook.ResumeLayoutUpdate();

        return workbook;
    }

    /// <summary>
    /// Right, Left and Center map directly; any other WPF alignment, such as Justify, becomes
    /// Justify.
    /// </summary>
    RadHorizontalAlignment GetHorizontalAlignment(TextAlignment textAlignment)
    {
        return textAlignment switch
        {
            TextAlignment.Right => RadHorizontalAlignment.Right,
            TextAlignment.Left => RadHorizontalAlignment.Left,
            TextAlignment.Center => RadHorizontalAlignment.Center,
            _ => RadHorizontalAlignment.Justify,
        };
    }

    private static void SetCellProperties(PivotExportCellInfo cellInfo, CellSelection cellSelection)
    {
        // A non-solid background gives no fill, so the cell keeps the base fill set for the whole
        // range.
        IFill? backgroundFill = GenerateFill(cellInfo.Background);
        if (backgroundFill != null)
        {
            cellSelection.SetFill(backgroundFill);
        }

        if (cellInfo.Foreground is System.Windows.Media.SolidColorBrush foreground)
        {
            cellSelection.SetForeColor(new ThemableColor(foreground.Color));
        }

        // Any weight other than Normal, lighter weights included, sets bold, because the cell only
        // has an on or off bold flag.
        if (cellInfo.FontWeight != null)
        {
            if (cellInfo.FontWeight != FontWeights.Normal)
            {
                cellSelection.SetIsBold(true);
            }
        }

        // Borders are set only when the brush is solid and a thickness is given. Each side gets
        // its own style from its own thickness.
        if (cellInfo.BorderBrush is System.Windows.Media.SolidColorBrush borderBrush)
        {
            if (cellInfo.BorderThickness != null)
            {
                Thickness borderThickness = cellInfo.BorderThickness.Value;
                ThemableColor borderColor = new ThemableColor(borderBrush.Color);

                CellBorder leftCellBorder = new CellBorder(GetBorderStyle(borderThickness.Left), borderColor);
                CellBorder topCellBorder = new CellBorder(GetBorderStyle(borderThickness.Top), borderColor);
                CellBorder rightCellBorder = new CellBorder(GetBorderStyle(borderThickness.Right), borderColor);
                CellBorder bottomCellBorder = new CellBorder(GetBorderStyle(borderThickness.Bottom), borderColor);

                // Workaround to remove cell borders where there is background color
                CellBorder removeDiagonalUp = cellInfo.Background is not null
                    ? new CellBorder(CellBorderStyle.None, borderColor)
                    : null;

                CellBorder removeDiagonalDown = cellInfo.Background is not null
                    ? new CellBorder(CellBorderStyle.None, borderColor)
                    : null;

                cellSelection.SetBorders(new CellBorders(
                    leftCellBorder,
                    topCellBorder,
                    rightCellBorder,
                    bottomCellBorder,
                    removeDiagonalUp,
                    removeDiagonalDown,
                    null,
                    null));
            }
        }
    }

    /// <summary>
    /// Thickness bands: below 1 gives None, 1 up to 2 gives Thin, 2 up to 3 gives Medium, and 3 or
    /// more gives Thick. For example, 1.5 gives Thin.
    /// </summary>
    static CellBorderStyle GetBorderStyle(double thickness)
    {
        if (thickness < 1)
        {
            return CellBorderStyle.None;
        }

        if (thickness < 2)
        {
            return CellBorderStyle.Thin;
        }

        if (thickness < 3)
        {
            return CellBorderStyle.Medium;
        }

        return CellBorderStyle.Thick;
    }

    /// <summary>
    /// Only solid color brushes convert to a fill; any other brush type returns null.
    /// </summary>
    private static IFill? GenerateFill(System.Windows.Media.Brush brush)
    {
        if (brush is System.Windows.Media.SolidColorBrush solidColorBrush)
        {
            return PatternFill.CreateSolidFill(solidColorBrush.Color);
        }

        return null;
    }

    void ShowAsChart_Click(object sender, RoutedEventArgs e)
    {
        // The as-cast gives null when the resource has another type, and that null is passed on to
        // the chart window's Load.
        Telerik.Pivot.Core.LocalDataSourceProvider? dataProvider = Resources["LocalDataProvider"] as Telerik.Pivot.Core.LocalDataSourceProvider;
        _pivotChartWindow ??= new();
        _pivotChartWindow.Load(dataProvider);
        // Show opens the window without blocking, so the pivot window stays usable while the chart
        // is open.
        _pivotChartWindow.Show();
    }

    #endregion
}
