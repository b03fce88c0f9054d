/*
 * Parses a semicolon-separated option string for a custom form field into a list of named
 * properties, then answers typed lookups against that list. ParseOptions puts the field's default
 * value first as a property named Default and appends the style string to the options. It then
 * hides backslash-escaped separators behind placeholder characters and expands bracketed date
 * tokens through DateTimeParser, and only then splits. The Get*Option methods take the first
 * property whose name matches case-insensitively, so the list is built once and queried
 * repeatedly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RalreLia.Shared.Extensions;

namespace RalreLia.Shared.Project.CustomForms
{
    public static class CustomFormTools
    {
        public static List<CustomFieldOptionProperty> ParseOptions(string options, string defaultVal = null, string style = null)
        {
            var result = new List<CustomFieldOptionProperty>();

            // The Default entry is always added first, even when defaultVal is null. A later
            // option also named Default is therefore never reached by the first-match lookups.
            result.Add(new CustomFieldOptionProperty { PropertyName = "Default", StringValue = defaultVal });

            int intDefaultVal;
            // Each typed parse is tried on its own, so one string can fill several typed values,
            // and the ones that fail stay unset.
            if (int.TryParse(defaultVal, out intDefaultVal))
                result[result.Count - 1].IntValue = intDefaultVal;

            DateTime dtDefaultVal;
            if (DateTime.TryParse(defaultVal, out dtDefaultVal))
                result[result.Count - 1].DateValue = dtDefaultVal;

            Guid guidVal;
            if (Guid.TryParse(defaultVal, out guidVal))
                result[result.Count - 1].GuidValue = guidVal;

            // Items is only filled here when the default contains a pipe: "a| b" gives ["a","b"],
            // and empty pieces are dropped.
            if (defaultVal != null && defaultVal.Contains("|"))
                foreach (var val in defaultVal.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
                    result[result.Count - 1].Items.Add(val.TrimSafe());



            if (options == null) options = "";



            var fullOptions = options;

            // Style options come after the field options, so when a name appears in both, the
            // first-match getters return the field option.
            if (!String.IsNullOrWhiteSpace(style))
                fullOptions = fullOptions + ";" + style;

            // Escaped separators become placeholder characters before any splitting. This lets
            // "\;", "\:", "\|" and "\," survive as literal text, and they are restored only inside
            // values below.
            fullOptions = fullOptions.Replace("\\;", "⋃").Replace("\\:", "⋁").Replace("\\|", "⋂").Replace("\\,", "⋄");
            fullOptions = fullOptions.Replace("\r", "").Replace("\n", "");

            // Date tokens are expanded on the whole string before it is split into options.
            fullOptions = DateTimeParser(fullOptions);

            // Empty segments from doubled or trailing semicolons are dropped.
            var splitOptions = fullOptions.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            foreach (var option in splitOptions)
            {
                var newProp = new CustomFieldOptionProperty();
                // An option without a colon is a flag: "Readonly" gives BoolValue true and no
                // StringValue.
                if (!option.Contains(':'))
                {
                    newProp.PropertyName = option.Trim();
                    newProp.BoolValue = true;
                    result.Add(newProp);
                }
                else
                {
                    // The lazy first group splits at the first colon only, so "Time:10:30" gives
                    // the name "Time" and the value "10:30".
                    var regx = Regex.Match(option, "^(.*?):(.*)$");
                    if (regx.Success && regx.Groups.Count == 3)
                    {
                        var splits =
                            new List<string> {regx.Groups[1].Value, regx.Groups[2].Value};
                        newProp.PropertyName = splits[0].TrimSafe();
                        var value = splits[1].TrimSafe();
                        // A single value fills StringValue, one Items entry and whichever typed
                        // values parse. For example, "Min:5" gives IntValue 5, StringValue "5" and
                        // Items ["5"].
                        if (!value.Contains('|'))
                        {
                            value = value.Replace("⋃", ";").Replace("⋁", ":").Replace("⋂", "|").Replace("⋄", ",");
                            int intOutput;
                            if (int.TryParse(value, out intOutput))
                                newProp.IntValue = intOutput;
                            DateTime dateTimeOutput;
                            if (DateTime.TryParse(value, out dateTimeOutput))
                                newProp.DateValue = dateTimeOutput;

                            Guid outputGuid;
                            if (Guid.TryParse(value, out outputGuid))
                                newProp.GuidValue = outputGuid;

                            newProp.StringValue = value;
                            newProp.Items.Add(value);
                        }
                        else
                        {
                            // Only unescaped pipes split here, so "Choices:A|B\|C" gives Items
                            // ["A","B|C"]. StringValue and the typed values stay unset in this
                            // branch, so GetStringOption returns null for a list option.
                            var itemValues = value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                            foreach (var itemValue in itemValues)
                            {
                                var newItemValue = itemValue.Replace("⋃", ";").Replace("⋁", ":").Replace("⋂", "|")
                                    .Replace("⋄", ",");
                                newProp.Items.Add(newItemValue.TrimSafe());
                            }
                        }
                        result.Add(newProp);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces each bracketed token containing "today" or "timestamp" with a date formatted by
        /// UniversalDateFormat. The date is offset in days by the number left after the brackets,
        /// spaces and keyword are removed. For example, "[today-7]" becomes seven days ago at
        /// midnight and "[timestamp+1]" becomes this moment plus one day. Tokens with neither
        /// keyword are left untouched, and null or whitespace input returns an empty string.
        /// </summary>
        public static string DateTimeParser(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return "";

            var regx = new Regex(@"\[(.*?)\]");
            var matches = regx.Matches(text);
            var results = new List<string>();
            // Groups[0] is the whole match including the brackets, so the exact token text can be
            // replaced below.
            foreach (Match match in matches) results.Add(match.Groups[0].Value);

            foreach (var dtValue in results)
            {
                // Each token starts from the current local time.
                DateTime dateOut = DateTime.Now;
                if (dtValue.Replace(" ", "").ToLowerSafe().Contains("today"))
                {
                    double valOut;
                    // Parsing uses the current culture. If what remains is not a number, such as
                    // the empty string left from "[today]", no offset is applied.
                    if (double.TryParse(dtValue.ToLowerSafe().Replace("[", "").Replace("]", "").Replace(" ", "")
                        .Replace("today", ""), out valOut))
                    {
                        dateOut = dateOut.AddDays(valOut).Date;
                    }
                    // Truncating to midnight is what separates today from timestamp, which keeps
                    // the time of day.
                    dateOut = dateOut.Date;
                    // Replace swaps every occurrence, so a repeated token is handled on its first
                    // pass and later passes find nothing to replace.
                    text = text.Replace(dtValue, dateOut.ToString(Enum.StaticStrings.UniversalDateFormat));
                }
                if (dtValue.Replace(" ", "").ToLowerSafe().Contains("timestamp"))
                {
                    double valOut;
                    if (double.TryParse(dtValue.ToLowerSafe().Replace("[", "").Replace("]", "").Replace(" ", "")
                        .Replace("timestamp", ""), out valOut))
                        dateOut = dateOut.AddDays(valOut);
                    text = text.Replace(dtValue, dateOut.ToString(Enum.StaticStrings.UniversalDateFormat));
                }
            }

            return text;
        }


        /// <summary>
        /// Returns the first matching property's StringValue even when that is null, as for a flag
        /// or a pipe list. defaultValue is used only when no name matches. The requested name is
        /// trimmed and compared case-insensitively in the current culture.
        /// </summary>
        public static string GetStringOption(string optName, List<CustomFieldOptionProperty> options,
            string defaultValue = null)
        {
            foreach (var item in options.Where(property =>
                property.PropertyName.Equals((optName).TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
                return item.StringValue;

            return defaultValue;
        }

        public static bool GetBoolOption(string optName, List<CustomFieldOptionProperty> options)
        {
            // FirstOrDefault on bool yields false when nothing matches, so a missing flag reads as
            // false.
            return options.Where(property =>
                    property.PropertyName.Equals((optName).TrimSafe(), StringComparison.CurrentCultureIgnoreCase))
                .Select(property => property.BoolValue).FirstOrDefault();
        }


        /// <summary>
        /// As with GetStringOption, a found property whose value did not parse as an int returns
        /// null rather than defaultValue.
        /// </summary>
        public static int? GetIntOption(string optName, List<CustomFieldOptionProperty> options, int? defaultValue = null)
        {
            foreach (var item in options.Where(property =>
                property.PropertyName.Equals((optName).TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
                return item.IntValue;

            return defaultValue;
        }

        /// <summary>
        /// A matched property without a parsed Guid returns null, not defaultValue.
        /// </summary>
        public static Guid? GetGuidOption(string optName, List<CustomFieldOptionProperty> options,
            Guid? defaultValue = null)
        {
            foreach (var item in options.Where(property =>
                property.PropertyName.Equals((optName).TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
                return item.GuidValue;

            return defaultValue;
        }

        /// <summary>
        /// A matched property without a parsed date returns null, not defaultValue.
        /// </summary>
        public static DateTime? GetDateTimeOption(string optName, List<CustomFieldOptionProperty> options,
            DateTime? defaultValue = null)
        {
            foreach (var item in options.Where(property =>
                property.PropertyName.Equals((optName).TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
                return item.DateValue;

            return defaultValue;
        }


        public static List<string> GetListOptions(string optName, List<CustomFieldOptionProperty> options,
            List<string> defaults = null)
        {
            // Takes the Items of the first match. defaults replace them only when they are missing
            // or empty, and with no defaults an empty list is returned rather than null.
            var result = options.Where(property =>
                    property.PropertyName.Equals((optName).TrimSafe(), StringComparison.CurrentCultureIgnoreCase))
                .Select(property => property.Items).FirstOrDefault();
            if ((result == null || result.Count == 0) && defaults != null)
                return defaults;
            return result ?? new List<string>();
        }
        /// <summary>
        /// Splits on every pipe, trims, removes exact-case duplicates and drops blanks, so "a| b
        /// |a||" gives ["a","b"]. A null text throws NullReferenceException.
        /// </summary>
        public static List<string> SplitValueToList(string text)
        {
            return text.Split('|').Select(x => x.Trim()).Distinct().Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
        }
        /// <summary>
        /// Names are deduplicated with the default case-sensitive comparer, while the getters match
        /// case-insensitively. A list from ParseOptions always includes Default.
        /// </summary>
        public static List<string> GetAvailableOptions(List<CustomFieldOptionProperty> options)
        {
            return options.Select(property => property.PropertyName).Distinct().ToList();
        }
    }
}
