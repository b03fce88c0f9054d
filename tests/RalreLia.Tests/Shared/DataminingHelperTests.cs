using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using Xunit;

namespace RalreLia.Tests.Shared
{
    /// <summary>
    /// Data-mining report helpers: the header and type fix-up the Api applies to every report result
    /// it reads, and the swap from custom-field names and paths to ids before a report is saved.
    /// </summary>
    public class DataminingHelperTests
    {
        /// <summary>
        /// Columns is filled by position; a position left unset has no ColumnInfo, and the helper
        /// must then fall back to the DataTable's own column name.
        /// </summary>
        private static DataminingReportResult.ColumnInfo Col(string prefixed, string internalName, string display)
        {
            return new DataminingReportResult.ColumnInfo { PrefixedName = prefixed, InternalName = internalName, DisplayName = display };
        }

        [Fact]
        public void ConvertHeaders_AfterJsonRoundTrip_RestoresIntColumnsAndDropsTheDataTypesRow()
        {
            // As Reporting.RunDataminingReportAsync reads it for the grid ("PrefixedName"): the server
            // adds the data-types row, and JSON turns that row's ints into longs.
            var table = new DataTable();
            table.Columns.Add("Devices_DeviceId", typeof(int));
            table.Columns.Add("Devices_Bytes", typeof(long));
            table.Columns.Add("Devices_HostName", typeof(string));
            table.Rows.Add(5, 7L, "pc1");
            // Appends a second row that records each column's type. After the JSON round trip this
            // row is the only record that column 0 was int, and the helper must remove it, which
            // is why exactly one row remains.
            table.AddJsonDataTypesRow();
            var sent = new DataminingReportResult { Data = table };
            // Column 1 gets no ColumnInfo on purpose: its caption must fall back to the column
            // name "Devices_Bytes".
            sent.Columns[0] = Col("Devices_DeviceId", "DeviceId", "Device Id");
            sent.Columns[2] = Col("Devices_HostName", "HostName", "Host Name");

            // The helper runs on the deserialized copy, so its int cells really arrive as long.
            var read = JsonConvert.DeserializeObject<DataminingReportResult>(JsonConvert.SerializeObject(sent));
            var result = DataminingHelper.ConvertDataminingHeadersTo(read, "PrefixedName", true);

            Assert.Single(result.Data.Rows);
            Assert.Equal(typeof(int), result.Data.Columns[0].DataType);
            // This is a boxed comparison, and a long 5 is not equal to an int 5, so it checks the
            // converted cell value as well as the column type.
            Assert.Equal(5, result.Data.Rows[0][0]);
            Assert.Equal(typeof(long), result.Data.Columns[1].DataType);
            Assert.Equal("Devices_DeviceId", result.Data.Columns[0].ColumnName);
            Assert.Equal("Device Id", result.Data.Columns[0].Caption);
            Assert.Equal("Devices_Bytes", result.Data.Columns[1].Caption);
            Assert.Equal("Host Name", result.Data.Columns[2].Caption);
        }

        [Theory]
        [InlineData("DisplayName", "Host Name", "Devices_Name")]
        [InlineData("InternalName", "HostName", "Name")]
        public void ConvertHeaders_NamesColumnsInTheChosenStyle_AndDuplicatesFallBackToPrefixedNames(string format, string first, string second)
        {
            var table = new DataTable();
            table.Columns.Add("a", typeof(string));
            table.Columns.Add("b", typeof(string));
            table.Columns.Add("c", typeof(string));
            table.Rows.Add("pc1", "x", "y");
            var result = new DataminingReportResult { Data = table };
            // Display names of columns 0 and 1 differ only by case ("Host Name" and "host name"),
            // and so do internal names of columns 0 and 2. Each style therefore has a
            // case-insensitive clash. In the display style the later column 1 takes its prefixed
            // name.
            result.Columns[0] = Col("Devices_HostName", "HostName", "Host Name");
            result.Columns[1] = Col("Devices_Name", "Name", "host name");
            result.Columns[2] = Col("Apps_HostName", "hostname", "Name");

            var columns = DataminingHelper.ConvertDataminingHeadersTo(result, format, false).Data.Columns;

            Assert.Equal(first, columns[0].ColumnName);
            Assert.Equal(second, columns[1].ColumnName);
            // The caption stays the display name whatever style names the column, even when the
            // name fell back.
            Assert.Equal("host name", columns[1].Caption);
        }

        [Fact]
        public void ConvertHeaders_WithoutRows_ReturnsTheResultUntouched()
        {
            var table = new DataTable();
            table.Columns.Add("Devices_HostName", typeof(string));
            var result = new DataminingReportResult { Data = table };
            result.Columns[0] = Col("Devices_HostName", "HostName", "Host Name");

            // With no data rows the same table instance comes back, and nothing is renamed even
            // though a ColumnInfo is present.
            Assert.Same(table, DataminingHelper.ConvertDataminingHeadersTo(result, "DisplayName", true).Data);
            Assert.Equal("Devices_HostName", table.Columns[0].ColumnName);
        }

        private static Dictionary<int, List<CustomClientSection>> ConnectorForm()
        {
            // Form 1 has code EXTCON, so field 42 has the path EXTCON\[General]\[Version].
            var section = new CustomClientSection { InternalName = "General" };
            section.CustomFormFields.Add(new CustomFieldClientConfig { FieldId = 42, InternalName = "Version" });
            // Field 43 has a blank internal name. Nothing in the reports refers to it, and id 43
            // must never be added.
            section.CustomFormFields.Add(new CustomFieldClientConfig { FieldId = 43, InternalName = " " });
            return new Dictionary<int, List<CustomClientSection>> { { 1, new List<CustomClientSection> { section } } };
        }

        [Fact]
        public void ReplaceCustomFieldNameWithId_MovesTopTierPathsToIds_AndRewritesExpressionsRulesFilterAndSort()
        {
            var dmr = new DataMiningReport((int)ModuleType.Applications);
            // The lower-case path still matches field 42. The unknown path stays in the list with
            // its casing unchanged.
            dmr.TopTier.CustomFieldPathsList.AddRange(new[] { @"extcon\[general]\[version]", @"EXTCON\[General]\[Unknown]" });
            // The name is matched ignoring case, and also where it is embedded in a longer column
            // name: "Twice_CustomFieldName_Version" becomes "Twice_CustomField_42".
            dmr.ExpressionColumns.Add(new ExpressionColumn { ColumnName = "Twice_CustomFieldName_Version", Expression = "[customfieldname_version] * 2" });
            // Targets given by path and targets given by name both end up as the same
            // "CustomField_42".
            var rule = new ColorStyleRuleColumn { TargetColumns = { @"CustomField_EXTCON\[General]\[Version]", "CustomFieldName_Version" } };
            rule.ColorStyleRules.Add(new ColorStyleRuleColumn.ColorStyleRule { RuleExpression = @"CustomField_EXTCON\[General]\[Version] > 1" });
            rule.ColorStyleRules.Add(new ColorStyleRuleColumn.ColorStyleRule { RuleExpression = "CustomFieldName_Version > 1" });
            dmr.UIState.ColorStyleRuleColumns.Add(rule);
            dmr.DataSource.FilterExpression = "CustomFieldName_Version = 'x'";
            dmr.DataSource.SortExpression = "CustomFieldName_Version DESC";

            // This overload takes form sections keyed by form; the next test passes a ready list
            // of id, path and name entries instead.
            DataminingHelper.ReplaceCustomFieldNameWithId(dmr, ConnectorForm());

            Assert.Equal(new List<int> { 42 }, dmr.TopTier.CustomFieldIdsList);
            Assert.Equal(new List<string> { @"EXTCON\[General]\[Unknown]" }, dmr.TopTier.CustomFieldPathsList);
            Assert.Equal("Twice_CustomField_42", dmr.ExpressionColumns[0].ColumnName);
            Assert.Equal("[CustomField_42] * 2", dmr.ExpressionColumns[0].Expression);
            Assert.Equal("CustomField_42", rule.TargetColumns[0]);
            Assert.Equal("CustomField_42", rule.TargetColumns[1]);
            Assert.Equal("CustomField_42 > 1", rule.ColorStyleRules[0].RuleExpression);
            Assert.Equal("CustomField_42 > 1", rule.ColorStyleRules[1].RuleExpression);
            Assert.Equal("CustomField_42 = 'x'", dmr.DataSource.FilterExpression);
            Assert.Equal("CustomField_42 DESC", dmr.DataSource.SortExpression);
        }

        [Fact]
        public void ReplaceCustomFieldNameWithId_AdditionalTiers_ConvertEachTier_AndKeepPathsWhoseIdIsListed()
        {
            var mapping = new List<CustomFormPathToFieldToId> { new CustomFormPathToFieldToId(42, @"EXTCON\[General]\[Version]", "Version") };
            var dmr = new DataMiningReport();
            var converts = new DataMiningTier { CustomFieldPathsList = { @"EXTCON\[General]\[Version]" } };
            // The id is already listed here, so it is not added a second time, and this tier's
            // path is left in place rather than removed.
            var alreadyListed = new DataMiningTier { CustomFieldIdsList = { 42 }, CustomFieldPathsList = { @"EXTCON\[General]\[Version]" } };
            dmr.AdditionalTiers.AddRange(new[] { converts, alreadyListed });
            dmr.DataSource.FilterExpression = "CustomFieldName_Version = 'x'";

            DataminingHelper.ReplaceCustomFieldNameWithId(dmr, mapping);

            // The filter spans every tier, so a field converted before the last tier still counts.
            Assert.Equal("CustomField_42 = 'x'", dmr.DataSource.FilterExpression);
            Assert.Equal(new List<int> { 42 }, converts.CustomFieldIdsList);
            Assert.Empty(converts.CustomFieldPathsList);
            Assert.Equal(new List<int> { 42 }, alreadyListed.CustomFieldIdsList);
            Assert.Single(alreadyListed.CustomFieldPathsList);
        }

        [Theory]
        [InlineData(ModuleType.Devices, true, "Devices_DeviceId")]
        [InlineData(ModuleType.Devices, false, "DeviceId")]
        [InlineData(ModuleType.BespokeModule, true, "BespokeModule_BespokeId")]
        [InlineData(ModuleType.DeploymentUnits, false, "DeployUnitId")]
        public void GetModuleColumnIdName_GivesTheIdColumnWithOrWithoutModulePrefix(ModuleType module, bool withPrefix, string expected)
        {
            Assert.Equal(expected, DataminingHelper.GetModuleColumnIdName(module, withPrefix));
            // The int overload must give the same name as the enum overload.
            Assert.Equal(expected, DataminingHelper.GetModuleColumnIdName((int)module, withPrefix));
        }

        [Theory]
        [InlineData(ModuleType.Contacts, true)]
        [InlineData(ModuleType.Tasks, false)]
        public void GetModuleColumnIdName_ThrowsForModulesWithoutAnIdColumn(ModuleType module, bool withPrefix)
        {
            // xUnit's Throws matches the exact type, so a subclass of Exception here would fail
            // the test.
            Assert.Throws<Exception>(() => DataminingHelper.GetModuleColumnIdName(module, withPrefix));
        }
    }
}
