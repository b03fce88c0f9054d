using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Settings.ModuleParts
{
    /// <summary>
    /// Details field control types as the survey and test sign-off designers show them.
    /// </summary>
    public static class DetailsFieldTypes
    {
        /// <summary>
        /// Keyed by a details field's upper-cased MsControlType; the value is the survey control
        /// type the field is placed as (the names of CustomControlTypes.ControlTypesDictionary, so
        /// the same control options apply). Types not listed cannot be placed on a form.
        /// </summary>
        public static readonly Dictionary<string, string> ShowAsLookup = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "TEXTLINE", "Text Line" },
            { "MULTILINE", "Text Block" },
            { "DATETIME", "Date/Time Picker" },
            { "BOOL", "Checkbox" },
            { "LIST", "Dropdown" },
            { "INT", "Number Integer" },
            { "LONG", "Number Integer" },
            { "DECIMAL", "Number Decimal" },
        };
    }
}
