/*
 * Adds and removes a placeholder first row whose values show each column's type, and copies the
 * leading rows of a table into a new table with the same schema. AddJsonDataTypesRow and
 * RemoveJsonDataTypesRow work as a pair: the remove call drops row 0 without checking what it
 * holds, so it relies on a preceding add.
 */
using System;
using System.Data;

namespace RalreLia.Shared.Extensions;

public static class DataTableExtensionMethods
{
    public static void AddJsonDataTypesRow(this DataTable table)
    {
        if (table == null)
            return;

        //Add a row at the top to specify data types

        var row = table.NewRow();
        // Columns of types not handled below keep the values NewRow gave them. The DateTime and
        // Guid placeholders differ on every call.
        foreach (DataColumn col in table.Columns)
        {
            //Handle string
            if (col.DataType == typeof(string))
                row[col] = "string";

            //Handle numbers
            if (col.DataType == typeof(int))
                row[col] = int.MaxValue;
            if (col.DataType == typeof(long))
                row[col] = long.MaxValue;
            if (col.DataType == typeof(double))
                row[col] = 1.1d;
            if (col.DataType == typeof(decimal))
                row[col] = (decimal)1.1;

            //Handle Dates
            if (col.DataType == typeof(DateTime))
                row[col] = DateTime.Now;

            //Handle Bools
            if (col.DataType == typeof(bool))
                row[col] = true;

            //Handle Guids
            if (col.DataType == typeof(Guid))
                row[col] = Guid.NewGuid();
        }
        table.Rows.InsertAt(row, 0);
    }

    public static void RemoveJsonDataTypesRow(this DataTable table)
    {
        //remove top row
        if (table.Rows.Count > 0)
            table.Rows.RemoveAt(0);
    }

    public static DataTable GetTopRows(this DataTable dataTable, int top)
    {
        // Clone copies only the schema, so ImportRow can add rows with their values intact. A top
        // of zero or less returns an empty table.
        var cloneTable = dataTable.Clone();
        var count = 0;
        foreach (DataRow dataTableRow in dataTable.Rows)
        {
            if (count >= top)
                break;
            cloneTable.ImportRow(dataTableRow);
            count++;
        }
        return cloneTable;
    }
}
