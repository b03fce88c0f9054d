/*
 * Static helpers that turn PSObject results and stored setting text into typed objects. A setting
 * table is stored as text with one row per line and '|' between columns, and each cell is written
 * by reflection into the Col1, Col2 and so on properties of a SettingTableRow. The converters
 * unwrap PSObject items into plain objects or hashtables of strings. The remaining helpers hash a
 * normalised string or deserialise a report from JSON.
 */
using System;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Reporting;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalreLia.Shared.Assets;

namespace RalreLia.Api.Helpers
{
    public static class PsTools
    {
        /// <summary>
        /// Column names come from the "Columns" list option in the custom form option text, parsed
        /// by CustomFormTools.
        /// </summary>
        public static List<string> GetSettingTableColumns(string options)
        {
            var opProps = CustomFormTools.ParseOptions(options);
            return CustomFormTools.GetListOptions("Columns", opProps);
        }

        public static List<SettingTableRow> GetSettingTableRows(string fieldValue)
        {
            var rows = new List<SettingTableRow>();

            // Splitting on both "\r" and "\n" leaves an empty piece between the two halves of
            // "\r\n", and RemoveEmptyEntries drops it. Blank lines are therefore skipped and row
            // numbers count only non-empty lines. Example: "a|b\r\n\r\nc" gives row 1 with Col1
            // "a" and Col2 "b", and row 2 with Col1 "c".
            var rowVals = fieldValue.Split(new[] { "\n", "\r", "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            var x = 0;
            foreach (var rowVal in rowVals)
            {
                x++;
                // Rows are numbered from 1.
                var row = new SettingTableRow(x);

                var colVals = rowVal.Split('|').ToList();
                var y = 0;
                foreach (var colVal in colVals)
                {
                    y++;
                    // Cells beyond the Col properties that SettingTableRow declares are dropped
                    // without error.
                    SetPropValue(row, string.Format("Col{0}", y), colVal);
                }

                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// A missing property does nothing, and any exception from SetValue, such as a type
        /// mismatch, is swallowed, leaving the property unchanged.
        /// </summary>
        private static void SetPropValue(this object src, string propName, object value)
        {
            try
            {
                if (src.GetType().GetProperty(propName) == null)
                {
                    return;
                }

                src.GetType().GetProperty(propName)?.SetValue(src, value, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts PSObjects to class properties. Expects a field called "BaseObject" that has the PS object in it.
        /// The optional checkField param can be a field you are expecting to always be in the PSObject and throws error if it's missing.
        /// This is used to force a valid FSO to be an object of the Network Drive.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="checkField"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static List<T> PsObjectToClassLists<T> (this List<object> items, string checkField="") where T: new()
        {
            var list = new List<T>();

            foreach (var item in items)
            {
                var type = item.GetType();
                var props = type.GetProperties();

                // First throws InvalidOperationException when an item has no BaseObject property.
                var baseObject = props.First(x => x.Name == "BaseObject").GetValue(item);

                // The check runs against the unwrapped object with a case-insensitive name match;
                // the first item that lacks the field stops the whole conversion with the
                // exception below.
                if (!string.IsNullOrWhiteSpace(checkField))
                {
                    var baseObjectProps = baseObject.GetType().GetProperties();
                    if (baseObjectProps.FirstOrDefault(x => x.Name.Equals(checkField, StringComparison.OrdinalIgnoreCase)) == null)
                    {
                        throw new ArgumentException(
                            "Error. PsObject does not contain CheckField: " + checkField + " or Object " +
                            typeof(T).FullName + ". #sd45g");
                    }
                }
                
                // The CopyTo extension copies the unwrapped object's values onto a new T.
                var obj = baseObject.CopyTo(new T());

                list.Add(obj);
            }

            return list;
        }

        /// <summary>
        /// Every item must be a Hashtable, or the foreach cast throws. Keys and values are
        /// formatted as strings, so a null value becomes an empty string, and two keys that format
        /// to the same text, such as 1 and "1", make Add throw.
        /// </summary>
        public static List<Hashtable> PsHashTableToCSharpHashTable(this List<object> items)
        {
            var list = new List<Hashtable>();

            foreach (Hashtable psHt in items)
            {
                var ht = new Hashtable();
                foreach (var key in psHt.Keys)
                {
                    ht.Add($"{key}", $"{psHt[key]}");
                }
                list.Add(ht);
            }

            return list;
        }

        /// <summary>
        /// Trimming and lower-casing first make " Abc " and "abc" produce the same hash.
        /// </summary>
        public static string OneWayStringHash(string value)
        {
            value = value.TrimSafe().ToLower();
            return value.GetSha256Signature();
        }

        public static DataMiningReport DataMiningReportFromJson(string json)
        {
            return JsonConvert.DeserializeObject<DataMiningReport>(json);
        }
    }
}
