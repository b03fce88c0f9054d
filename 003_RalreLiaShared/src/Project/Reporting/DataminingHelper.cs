/*
 * Supports the data-mining reports in three ways: it hands out sets of default ticked tier fields
 * for each module, reshapes a report result's DataTable, and rewrites a saved report so its custom
 * fields are referred to by id rather than by form path or name. Reshaping retypes some Int64
 * columns, can drop a JSON data-types row, and then renames columns and sets captions in the
 * chosen header format. The rewrite first moves each tier's matched paths into that tier's id
 * list. It then carries the same name-to-id substitutions into the style rules and expression
 * columns tier by tier, and finally into the filter and sort expressions using every change
 * gathered across all tiers. GetModuleColumnIdName maps seven modules to their id column name and
 * throws for any other.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Reporting.Support;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalreLia.Shared.Project.Reporting
{
    public static class DataminingHelper
    {
        /// <summary>
        /// Builds a new dictionary on every call, so a caller can add to or remove from the sets
        /// without changing what later calls return. It covers sixteen modules; a module type with
        /// no entry here has no default fields, so callers should look it up with TryGetValue. Each
        /// HashSet uses the default ordinal string comparer, so lookups are case-sensitive.
        /// </summary>
        public static Dictionary<ModuleType, HashSet<string>> GetDefaultTickedTierFields()
        {
            Dictionary<ModuleType, HashSet<string>> defaultTierFields = new()
            {
                 {
                    ModuleType.Applications,
                    new HashSet<string>
                    {
                        "AppId",
                        "AppVendor",
                        "AppName",
                        "AppVersion",
                        "Process",
                        "SubProcess"
                    }
                },
                {
                    ModuleType.UserMigrations,
                    new HashSet<string>
                    {
                        "MigrationId",
                        "FirstName",
                        "LastName",
                        "SamAccount",
                        "Domain",
                        "Process",
                        "SubProcess"
                    }
                },
                {
                    ModuleType.Devices,
                    new HashSet<string>
                    {
                        "DeviceId",
                        "HostName",
                        "OperatingSystem",
                        "Process",
                        "SubProcess"
                    }
                },
                {
                    ModuleType.Mailboxes,
                    new HashSet<string>
                    {
                        "MailId",
                        "MailName1",
                        "MailName2",
                        "MailName3",
                        "Process",
                        "SubProcess"
                    }
                },
                {
                    ModuleType.BespokeModule,
                    new HashSet<string>
                    {
                        "BespokeId",
                        "BespokeName1",
                        "BespokeName2",
                        "BespokeName3",
                        "Process",
                        "SubProcess"
                    }
                },
                {
                    ModuleType.DeploymentUnits,
                    new HashSet<string>
                    {
                        "DeployUnitId",
                        "DeployUnit",
                        "ShortLocation",
                        "Process",
                        "SubProcess"
                    }
                },
                {
                    ModuleType.Defects,
                    new HashSet<string>
                    {
                        "DefectId",
                        "ShortDescription",
                        "BusinessImpact",
                        "Process",
                        "SubProcess"
                    }
                },
                {
                    ModuleType.Contacts,
                    new HashSet<string>
                    {
                        "FirstName",
                        "LastName",
                        "PhoneWork",
                        "Email"
                    }
                },
                {
                    ModuleType.Tasks,
                    new HashSet<string>
                    {
                        "TaskId",
                        "Subject",
                        "TagList",
                        "Process",
                        "SubProcess"
                    }
                },
                {
                    ModuleType.TestSignOffs,
                    new HashSet<string>
                    {
                        "FirstName",
                        "LastName",
                        "TestType",
                        "Title",
                        "CompletedBy",
                        "ResolvedCompleteResult"
                    }
                },
                {
                    ModuleType.Dependencies,
                    new HashSet<string>
                    {
                        "Module",
                        "InstanceId",
                        "ItemName",
                        "Process",
                        "Depth",
                        "IsTopLevel",
                        "IsDependency",
                        "TierDepth"
                    }
                },
                {
                    ModuleType.Surveys,
                    new HashSet<string>
                    {
                        "IsEnabled",
                        "SurveyName",
                        "CompleteResult",
                        "CompletedBy"
                    }
                },
                {
                    ModuleType.EmailReport,
                    new HashSet<string>
                    {
                        "EmailName",
                        "EmailCategory",
                        "TemplateSubject",
                        "LastSent",
                        "LastOpened",
                        "OpenCount",
                        "SendCount"
                    }
                },
                {
                    ModuleType.SlotSchedule,
                    new HashSet<string>
                    {
                        "TotalSlots",
                        "FreeSlots",
                        "UsedSlots",
                        "UtilisationPercent"
                    }
                },
                {
                    ModuleType.Attachments,
                    new HashSet<string>
                    {
                        "FileNameOrig",
                        "AttachmentType",
                        "FileSizeKb"
                    }
                },
                {
                    ModuleType.SelfSchedule,
                    new HashSet<string>
                    {
                        "SelfScheduleIsLocked",
                        "LinkExpiryDate",
                        "ScheduleUrl"
                    }
                }
            };

            return defaultTierFields;
        }

        // For Dataminer
        public static DataminingReportResult ConvertDataminingHeadersTo(DataminingReportResult result, string headerFormat, bool removeJsonRow)
        {
            // Lower-cased names already given to a column in the rename loop below; it is used to
            // spot a second column that would end up with the same name.
            HashSet<string> addedColumnNames = new HashSet<string>();

            // Check to see if we have any data and sometimes a number is given
            // back as an int64, can't think why? But this is a problem when
            // trying to display the number in the report designer due to column
            // types being different. Instead, do this hack and see if the value
            // is an int64, then convert to int32.
            if (result.Data == null || result.Data.Rows.Count <= 0)
            {
                // A null or empty table is returned untouched, so the header renaming and captions
                // further down are skipped as well.
                return result;
            }

            // Only the first row is inspected to decide column types; a DBNull or any other
            // non-long value there leaves the column as it is.
            DataRow row = result.Data.Rows[0];

            // Clone copies the schema without rows. A DataColumn's DataType can only be changed
            // while its table holds no data, which is why the retype happens on the empty clone
            // before the rows are imported.
            DataTable temp = result.Data.Clone();

            for (int ctr = 0; ctr < result.Data.Columns.Count; ctr++)
            {
                object val = row[ctr];

                if (val is long lVal)
                {
                    // Only a long that equals Int32.MaxValue retypes its column; a long column
                    // whose first value is, say, 42 keeps its Int64 type.
                    if (lVal == Int32.MaxValue)
                    {
                        temp.Columns[ctr].DataType = typeof(int);
                    }
                }
            }

            foreach (DataRow dr in result.Data.Rows)
            {
                // ImportRow copies each row's values into the clone's columns, so values in a
                // retyped column are stored as int.
                temp.ImportRow(dr);
            }

            result.Data = temp;

            if (removeJsonRow)
            {
                // Runs after the table swap, so the row is taken out of the new table that is then
                // renamed.
                result.Data.RemoveJsonDataTypesRow();
            }

            // The format is trimmed and lower-cased, so " DisplayName " picks the first case; any
            // other value, an empty one included, falls to the default and uses PrefixedName for
            // every column.
            switch (headerFormat.TrimSafe().ToLower())
            {
                case "displayname":
                    foreach (var column in result.Columns)
                    {
                        string name = column.Value.DisplayName.ToLower();
                        // DataTable column names must be unique and by default are compared
                        // without regard to case, so the check is made on lower-cased names. For
                        // example, if two columns both have the display name "Name", the first is
                        // renamed "Name" and the second gets its PrefixedName.
                        if (addedColumnNames.Contains(name))
                        {
                            result.Data.Columns[column.Key].ColumnName = column.Value.PrefixedName;
                        }
                        else
                        {
                            result.Data.Columns[column.Key].ColumnName = column.Value.DisplayName;
                            addedColumnNames.Add(name);
                        }
                    }
                    break;

                // Same first-wins duplicate handling as the display-name case, keyed on
                // InternalName instead.
                case "internalname":
                    foreach (var column in result.Columns)
                    {
                        string name = column.Value.InternalName.ToLower();
                        if (addedColumnNames.Contains(name))
                        {
                            result.Data.Columns[column.Key].ColumnName = column.Value.PrefixedName;
                        }
                        else
                        {
                            result.Data.Columns[column.Key].ColumnName = column.Value.InternalName;
                            addedColumnNames.Add(name);
                        }
                    }
                    break;

                default:
                    foreach (var column in result.Columns)
                    {
                        result.Data.Columns[column.Key].ColumnName = column.Value.PrefixedName;
                    }
                    break;
            }

            // Captions are always set to the display name, whichever header format named the
            // columns.
            foreach (var column in result.Columns)
            {
                result.Data.Columns[column.Key].Caption = column.Value.DisplayName;
            }

            return result;
        }

        public static DataMiningReport ReplaceCustomFieldNameWithId(DataMiningReport dmr, Dictionary<int, List<CustomClientSection>> customFormDictionary)
        {
            // Turns the form sections into a flat list of path, name and id entries, then hands
            // off to the overload that does the work.
            List<CustomFormPathToFieldToId> fieldMapping = CustomFormTypes.GetPathToNameToIdList(customFormDictionary);
            return ReplaceCustomFieldNameWithId(dmr, fieldMapping);
        }

        /// <summary>
        /// Mutates the report passed in and returns that same instance. A custom field path is
        /// matched to the mapping case-insensitively, and the first match wins. A match whose id is
        /// already in the tier's id list is not recorded, and its path stays in the path list, as
        /// does a path with no match.
        /// </summary>
        public static DataMiningReport ReplaceCustomFieldNameWithId(DataMiningReport dmr, List<CustomFormPathToFieldToId> fieldMapping)
        {
            List<CustomFormPathToFieldToId> theseChangedCustomFields = new List<CustomFormPathToFieldToId>();
            // Both variables start as the same list, so every field changed in the top tier is
            // also in allChangedCustomFields. Once the tier loop gives theseChangedCustomFields a
            // fresh list, the two diverge and later tiers add to each separately.
            List<CustomFormPathToFieldToId> allChangedCustomFields = theseChangedCustomFields;
            List<string> fieldNamesToRemove = new List<string>();

            if (dmr.TopTier.CustomFieldPathsList.Any())
            {
                foreach (string cfPath in dmr.TopTier.CustomFieldPathsList)
                {
                    CustomFormPathToFieldToId field = fieldMapping.FirstOrDefault(x => x.InternalPath.ToLower() == cfPath.ToLower());

                    if (field != null && !dmr.TopTier.CustomFieldIdsList.Contains(field.FieldId))
                    {
                        dmr.TopTier.CustomFieldIdsList.Add(field.FieldId);
                        theseChangedCustomFields.Add(field);
                        fieldNamesToRemove.Add(cfPath);
                    }
                }

                // Paths are removed only after the loop, because taking items out of a List while
                // a foreach walks it throws InvalidOperationException.
                foreach (string fieldName in fieldNamesToRemove)
                {
                    dmr.TopTier.CustomFieldPathsList.Remove(fieldName);
                }

                // Style rules and expression columns are rewritten with only the fields this tier
                // changed; they are skipped when the top tier lists no paths at all.
                dmr.UIState.ColorStyleRuleColumns = ReplaceCustomFieldNameWithIdInStyleRule(dmr.UIState.ColorStyleRuleColumns, theseChangedCustomFields);
                dmr.ExpressionColumns = ReplaceCustomFieldNameWithIdInExpressionColumns(dmr.ExpressionColumns, theseChangedCustomFields);
            }

            foreach (DataMiningTier dmt in dmr.AdditionalTiers)
            {
                // Each tier starts with fresh lists, so its style-rule and expression-column pass
                // sees only that tier's own changes.
                theseChangedCustomFields = new List<CustomFormPathToFieldToId>();
                fieldNamesToRemove = new List<string>();

                foreach (string cfPath in dmt.CustomFieldPathsList)
                {
                    CustomFormPathToFieldToId field = fieldMapping.FirstOrDefault(x => x.InternalPath.ToLower() == cfPath.ToLower());

                    if (field != null && !dmt.CustomFieldIdsList.Contains(field.FieldId))
                    {
                        dmt.CustomFieldIdsList.Add(field.FieldId);
                        theseChangedCustomFields.Add(field);
                        allChangedCustomFields.Add(field);
                        fieldNamesToRemove.Add(cfPath);
                    }
                }

                foreach (string fieldName in fieldNamesToRemove)
                {
                    dmt.CustomFieldPathsList.Remove(fieldName);
                }

                dmr.UIState.ColorStyleRuleColumns = ReplaceCustomFieldNameWithIdInStyleRule(dmr.UIState.ColorStyleRuleColumns, theseChangedCustomFields);
                dmr.ExpressionColumns = ReplaceCustomFieldNameWithIdInExpressionColumns(dmr.ExpressionColumns, theseChangedCustomFields);
            }

            // Filter and sort span every tier, so they take the fields changed in all of them.
            dmr.DataSource.FilterExpression = ReplaceCustomFieldNameWithIdInFilterExpressions(dmr.DataSource.FilterExpression, allChangedCustomFields);
            dmr.DataSource.SortExpression = ReplaceCustomFieldNameWithIdInFilterExpressions(dmr.DataSource.SortExpression, allChangedCustomFields);

            return dmr;
        }

        /// <summary>
        /// Returns the expression unchanged when it is blank or there are no fields. Otherwise each
        /// field in list order replaces every case-insensitive match of CustomFieldIntName with
        /// CustomFieldIdName. CustomFieldIntName is passed to Regex.Replace as its pattern, and
        /// each replacement works on the output of the one before it.
        /// </summary>
        private static string ReplaceCustomFieldNameWithIdInFilterExpressions(string expression,
           List<CustomFormPathToFieldToId> cfFields)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return expression;
            }

            if (cfFields == null || !cfFields.Any())
            {
                return expression;
            }

            foreach (CustomFormPathToFieldToId c in cfFields)
            {
                expression = System.Text.RegularExpressions.Regex.Replace(expression, c.CustomFieldIntName, c.CustomFieldIdName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }

            return expression;
        }

        /// <summary>
        /// Edits the columns in place and returns the same list. A column name or expression is
        /// rewritten only when it contains CustomFieldName_ in any case; each is tested on its own,
        /// so a column can have just one of the two rewritten.
        /// </summary>
        private static List<ExpressionColumn> ReplaceCustomFieldNameWithIdInExpressionColumns(List<ExpressionColumn> expressionColumns,
           List<CustomFormPathToFieldToId> cfFields)
        {
            if (expressionColumns == null || !expressionColumns.Any())
            {
                return expressionColumns;
            }

            if (cfFields == null || !cfFields.Any())
            {
                return expressionColumns;
            }

            foreach (ExpressionColumn expCol in expressionColumns)
            {
                if (expCol.ColumnName.IndexOf("CustomFieldName_", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foreach (CustomFormPathToFieldToId c in cfFields)
                    {
                        expCol.ColumnName = System.Text.RegularExpressions.Regex.Replace(expCol.ColumnName,
                           c.CustomFieldIntName, c.CustomFieldIdName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }

                if (expCol.Expression.IndexOf("CustomFieldName_", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    foreach (CustomFormPathToFieldToId c in cfFields)
                    {
                        expCol.Expression = System.Text.RegularExpressions.Regex.Replace(expCol.Expression,
                           c.CustomFieldIntName, c.CustomFieldIdName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }
            }

            return expressionColumns;
        }

        /// <summary>
        /// Edits the rules in place and returns the same collection. Target column names and rule
        /// expressions take two passes of substitution: the field's name is swapped for its id
        /// name, then its internal path is swapped for its numeric FieldId.
        /// </summary>
        private static System.Collections.ObjectModel.ObservableCollection<ColorStyleRuleColumn> ReplaceCustomFieldNameWithIdInStyleRule(
           System.Collections.ObjectModel.ObservableCollection<ColorStyleRuleColumn> styleRules, List<CustomFormPathToFieldToId> cfFields)
        {
            if (styleRules == null || !styleRules.Any())
            {
                return styleRules;
            }

            if (cfFields == null || !cfFields.Any())
            {
                return styleRules;
            }

            foreach (ColorStyleRuleColumn csr in styleRules)
            {
                for (int i = 0; i < csr.TargetColumns.Count; i++)
                {
                    // The prefix swap follows the field loop, so names are matched with their
                    // CustomFieldName_ prefix first.
                    if (csr.TargetColumns[i].IndexOf("CustomFieldName_", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        foreach (CustomFormPathToFieldToId c in cfFields)
                        {
                            csr.TargetColumns[i] = csr.TargetColumns[i].ReplaceIgnoreCase(c.CustomFieldIntName, c.CustomFieldIdName);
                            csr.TargetColumns[i] = csr.TargetColumns[i].ReplaceIgnoreCase(c.InternalPath, c.FieldId.ToString());
                        }
                        csr.TargetColumns[i] = csr.TargetColumns[i].ReplaceIgnoreCase("CustomFieldName_", "CustomField_");
                    }
                    // Also matches an entry whose prefix the block above has just swapped to
                    // CustomField_, so that entry goes through the substitutions a second time. An
                    // entry that already held CustomField_ goes through only this block.
                    if (csr.TargetColumns[i].IndexOf("CustomField_", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        foreach (CustomFormPathToFieldToId c in cfFields)
                        {
                            csr.TargetColumns[i] = csr.TargetColumns[i].ReplaceIgnoreCase(c.CustomFieldIntName, c.CustomFieldIdName);
                            csr.TargetColumns[i] = csr.TargetColumns[i].ReplaceIgnoreCase(c.InternalPath, c.FieldId.ToString());
                        }
                    }
                }

                // Rule expressions follow the same two-block sequence as the target columns above,
                // including the prefix swap between the blocks.
                foreach (ColorStyleRuleColumn.ColorStyleRule crule in csr.ColorStyleRules)
                {
                    if (crule.RuleExpression.IndexOf("CustomFieldName_", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        foreach (CustomFormPathToFieldToId c in cfFields)
                        {
                            crule.RuleExpression = crule.RuleExpression.ReplaceIgnoreCase(c.CustomFieldIntName, c.CustomFieldIdName);
                            crule.RuleExpression = crule.RuleExpression.ReplaceIgnoreCase(c.InternalPath, c.FieldId.ToString());
                        }
                        crule.RuleExpression = crule.RuleExpression.ReplaceIgnoreCase("CustomFieldName_", "CustomField_");
                    }
                    if (crule.RuleExpression.IndexOf("CustomField_", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        foreach (CustomFormPathToFieldToId c in cfFields)
                        {
                            crule.RuleExpression = crule.RuleExpression.ReplaceIgnoreCase(c.CustomFieldIntName, c.CustomFieldIdName);
                            crule.RuleExpression = crule.RuleExpression.ReplaceIgnoreCase(c.InternalPath, c.FieldId.ToString());
                        }
                    }
                }
            }

            return styleRules;
        }

        /// <summary>
        /// Casts the number straight to ModuleType, so an int with no matching case reaches the
        /// throw below.
        /// </summary>
        public static string GetModuleColumnIdName(int moduleId, bool withPrefix = true)
        {
            return GetModuleColumnIdName((ModuleType)moduleId, withPrefix);
        }

        /// <summary>
        /// Seven modules are handled. With the prefix, the name is the module name, an underscore
        /// and the id column, e.g. Applications gives "Applications_AppId" and without the prefix
        /// "AppId".
        /// </summary>
        public static string GetModuleColumnIdName(ModuleType module, bool withPrefix = true)
        {
            if (withPrefix)
            {
                switch (module)
                {
                    case ModuleType.Applications:
                        return "Applications_AppId";
                    case ModuleType.UserMigrations:
                        return "UserMigrations_MigrationId";
                    case ModuleType.Devices:
                        return "Devices_DeviceId";
                    case ModuleType.Mailboxes:
                        return "Mailboxes_MailId";
                    case ModuleType.BespokeModule:
                        return "BespokeModule_BespokeId";
                    case ModuleType.DeploymentUnits:
                        return "DeploymentUnits_DeployUnitId";
                    case ModuleType.Defects:
                        return "Defects_DefectId";
                }
            }
            else
            {
                switch (module)
                {
                    case ModuleType.Applications:
                        return "AppId";
                    case ModuleType.UserMigrations:
                        return "MigrationId";
                    case ModuleType.Devices:
                        return "DeviceId";
                    case ModuleType.Mailboxes:
                        return "MailId";
                    case ModuleType.BespokeModule:
                        return "BespokeId";
                    case ModuleType.DeploymentUnits:
                        return "DeployUnitId";
                    case ModuleType.Defects:
                        return "DefectId";
                }
            }

            // Reached for any module outside the seven cases, in either branch; the exception
            // carries no message.
            throw new Exception();
        }
    }
}
