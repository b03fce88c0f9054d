/*
 * Describes one field of a custom form, with change-tracked settings and helpers that read typed
 * values out of its option text. Tracked setters work as in the section class: a differing value
 * sets HasUpdates, and PropertyChanged is always raised, except that ControlType ignores null or
 * empty input. OptionProperties is parsed on first read by CustomFormTools.ParseOptions from
 * Options, DefaultValue and ClientStyle, and then cached. The Get…Option methods, GetFieldLabel,
 * GetListOptions and SettingTableToHtml all read that cached list. Matching on the option name
 * ignores case and uses the trimmed name. Tidy cuts each string setting down to the length given
 * in its MaxLength attribute.
 */
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;

namespace RalreLia.Shared.Project.CustomForms
{
    public class CustomFieldClientConfig : IHasUpdates, INotifyPropertyChanged
    {
        public int InstanceId { get; set; }
        public int CustomFormId { get; set; }
        public int SectionId { get; set; }
        public int FieldId { get; set; }

        private string _fieldName;
        [Required]
        [MaxLength(500)]
        public string FieldName
        {
            get => _fieldName;
            set
            {
                if (_fieldName != value)
                {
                    HasUpdates = true;
                }
                _fieldName = value;
                // nameof gives the same name that CallerMemberName would supply in the other
                // setters.
                OnPropertyChanged(nameof(FieldName));
            }
        }

        private string _controlType;
        [Required]
        [MaxLength(50)]
        public string ControlType
        {
            get => _controlType;
            set
            {
                // A null or empty value is dropped without notice: the old type stays, and no flag
                // or event is raised. This also applies when Tidy assigns the trimmed value.
                if (string.IsNullOrEmpty(value)) return;

                if (_controlType != value)
                {
                    HasUpdates = true;
                }
                _controlType = value;
                OnPropertyChanged();
            }
        }

        private string _options;
        [MaxLength(2000)]
        public string Options 
        {
            get => _options;
            set
            {
                if (_options != value)
                {
                    HasUpdates = true;
                }
                _options = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The initializer value 4 is overwritten by the constructor's 12, so new instances report
        /// 12. The Range attribute is only checked by a validator; the setter stores any int.
        /// </summary>
        private int _width = 4;
        [Range(1, 12)]
        public int Width
        {
            get => _width;
            set
            {
                if (_width != value)
                {
                    HasUpdates = true;
                }
                _width = value;
                OnPropertyChanged();
            }
        }

        private int _displayOrder;
        public int DisplayOrder
        {
            get => _displayOrder;
            set
            {
                if (_displayOrder != value)
                {
                    HasUpdates = true;
                }
                _displayOrder = value;
                OnPropertyChanged();
            }
        }

        private bool _onNewLine;
        public bool OnNewLine
        {
            get => _onNewLine;
            set
            {
                if (_onNewLine != value)
                {
                    HasUpdates = true;
                }
                _onNewLine = value;
                OnPropertyChanged();
            }
        }

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (_isReadOnly != value)
                {
                    HasUpdates = true;
                }
                _isReadOnly = value;
                OnPropertyChanged();
            }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    HasUpdates = true;
                }
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        private bool _addFilter;
        public bool AddFilter
        {
            get => _addFilter;
            set
            {
                if (_addFilter != value)
                {
                    HasUpdates = true;
                }
                _addFilter = value;
                OnPropertyChanged();
            }
        }

        private bool _retainHistory;
        public bool RetainHistory
        {
            get => _retainHistory;
            set
            {
                if (_retainHistory != value)
                {
                    HasUpdates = true;
                }
                _retainHistory = value;
                OnPropertyChanged();
            }
        }

        private bool _disableHistory;
        public bool DisableHistory
        {
            get => _disableHistory;
            set
            {
                if (_disableHistory != value)
                {
                    HasUpdates = true;
                }
                _disableHistory = value;
                OnPropertyChanged();
            }
        }

        private string _defaultValue;
        [MaxLength(4000)]
        public string DefaultValue
        {
            get => _defaultValue;
            set
            {
                if (_defaultValue != value)
                {
                    HasUpdates = true;
                }
                _defaultValue = value;
                OnPropertyChanged();
            }
        }

        private string _clientStyle;
        [MaxLength(500)]
        public string ClientStyle
        {
            get => _clientStyle;
            set
            {
                if (_clientStyle != value)
                {
                    HasUpdates = true;
                }
                _clientStyle = value;
                OnPropertyChanged();
            }
        }

        private string _webStyle;
        [MaxLength(500)]
        public string WebStyle
        {
            get => _webStyle;
            set
            {
                if (_webStyle != value)
                {
                    HasUpdates = true;
                }
                _webStyle = value;
                OnPropertyChanged();
            }
        }

        private string _watermark;
        [MaxLength(256)]
        public string Watermark
        {
            get => _watermark;
            set
            {
                if (_watermark != value)
                {
                    HasUpdates = true;
                }
                _watermark = value;
                OnPropertyChanged();
            }
        }

        private string _toolTip;
        [MaxLength(2000)]
        public string ToolTip
        {
            get => _toolTip;
            set
            {
                if (_toolTip != value)
                {
                    HasUpdates = true;
                }
                _toolTip = value;
                OnPropertyChanged();
            }
        }

        private string _tag;
        [MaxLength(2000)]
        public string Tag
        {
            get => _tag;
            set
            {
                if (_tag != value)
                {
                    HasUpdates = true;
                }
                _tag = value;
                OnPropertyChanged();
            }
        }

        private int _flags;
        public int Flags
        {
            get => _flags;
            set
            {
                if (_flags != value)
                {
                    HasUpdates = true;
                }
                _flags = value;
                OnPropertyChanged();
            }
        }

        private int? _legacyId;
        public int? LegacyId
        {
            get => _legacyId;
            set
            {
                if (_legacyId != value)
                {
                    HasUpdates = true;
                }
                _legacyId = value;
                OnPropertyChanged();
            }
        }

        private int? _internalId;
        public int? InternalId
        {
            get => _internalId;
            set
            {
                if (_internalId != value)
                {
                    HasUpdates = true;
                }
                _internalId = value;
                OnPropertyChanged();
            }
        }

        private string _internalName;
        [MaxLength(256)]
        public string InternalName
        {
            get => _internalName;
            set
            {
                if (_internalName != value)
                {
                    HasUpdates = true;
                }
                _internalName = value;
                OnPropertyChanged();
            }
        }

        private bool _deleteThis;
        public bool DeleteThis
        {
            get => _deleteThis;
            set
            {
                if (_deleteThis != value)
                {
                    HasUpdates = true;
                }
                _deleteThis = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when CustomControlTypes.TryGetControlType resolves ControlType to one of the
        /// four names listed. A failed lookup gives false.
        /// </summary>
        public bool SimpleAdminControls => CustomControlTypes.TryGetControlType(ControlType, out string controlType)
                           ? controlType == "HEADER" ||
                             controlType == "INFO" ||
                             controlType == "LINE" ||
                             controlType == "SPACER"
                           : false;

        /// <summary>
        /// All tracked properties are set through their setters, so a new instance already has
        /// HasUpdates true. FieldPath is untracked and is set to empty so it is not null.
        /// </summary>
        public CustomFieldClientConfig()
        {
            FieldName = "Text";
            ControlType = "TEXTBOX";
            IsVisible = true;
            Width = 12;
            FieldPath = string.Empty;
        }

        private List<CustomFieldOptionProperty> _optionProperties;
        public List<CustomFieldOptionProperty> OptionProperties
        {
            // Parsed once, then cached. The Options, DefaultValue and ClientStyle setters do not
            // clear this cache, so assign null here to force a reparse on the next read.
            get => _optionProperties ?? (_optionProperties = CustomFormTools.ParseOptions(Options, DefaultValue, ClientStyle));
            set => _optionProperties = value;
        }

        public string FieldValue { get; set; }
        public string FieldPath { get; set; }
        public string LastUpdatedToolTip { get; set; }
        

        public CustomFieldClientConfig ShallowCopy()
        {
            // MemberwiseClone copies fields as they are, so the copy shares the cached option list
            // and CustomFormFields-style references. It also gets the same PropertyChanged
            // subscribers, because the event's backing delegate is copied too.
            return MemberwiseClone() as CustomFieldClientConfig;
        }

        public CustomFieldClientConfig AsCustomFieldClientConfig()
        {
            // The target starts with the constructor defaults, and HasUpdates is already true,
            // before CopyTo fills it from this instance.
            return this.CopyTo(new CustomFieldClientConfig());
        }

        public void Tidy()
        {
            // Each assignment goes through its setter, so any value that trimming changes sets
            // HasUpdates. The limits match each property's MaxLength attribute.
            ControlType = ControlType.TrimSafe(50);
            FieldName = FieldName.TrimSafe(500);
            Options = Options.TrimSafe(2000);
            Watermark = Watermark.TrimSafe(256);
            ClientStyle = ClientStyle.TrimSafe(500);
            WebStyle = WebStyle.TrimSafe(500);
            InternalName = InternalName.TrimSafe(256);
            ToolTip = ToolTip.TrimSafe(2000);
            Tag = Tag.TrimSafe(2000);
            DefaultValue = DefaultValue.TrimSafe(4000);
        }

        public string GetAutomationId()
        {
            // Falls back to the numeric id when InternalName is blank; for example, InternalName "
            // " with FieldId 42 gives "42".
            return !string.IsNullOrWhiteSpace(InternalName) ? InternalName : $"{FieldId}";
        }

        public string GetFieldLabel()
        {
            // A non-blank "Text" option replaces FieldName as the label. A blank or missing one
            // keeps FieldName.
            var fieldLabel = FieldName;

            if (!string.IsNullOrWhiteSpace(GetStringOption("Text")))
            {
                fieldLabel = GetStringOption("Text");
            }

            return fieldLabel;
        }

        public string GetStringOption(string optName, string defaultValue = "")
        {
            // Returns the first matching entry's StringValue even if it is empty. defaultValue is
            // used only when no name matches.
            foreach (var property in OptionProperties.Where(property => property.PropertyName.Equals(optName.TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
            {
                return property.StringValue;
            }

            return defaultValue;
        }

        public bool GetBoolOption(string optName)
        {
            // A missing option yields false through FirstOrDefault, the same as an option set to
            // false.
            return OptionProperties
                 .Where(property => property.PropertyName.Equals(optName.TrimSafe(), StringComparison.CurrentCultureIgnoreCase))
                 .Select(property => property.BoolValue)
                 .FirstOrDefault();
        }

        public int? GetIntOption(string optName)
        {
            // Stops at the first name match and returns its IntValue even when that is null. Later
            // duplicates are never checked.
            foreach (var property in OptionProperties.Where(property => property.PropertyName.Equals(optName.TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
            {
                return property.IntValue;
            }
            return null;
        }

        public int GetIntOption(string optName, int defaultValue)
        {
            // Unlike the nullable overload, this skips matches that have no value and keeps
            // searching. For two "Size" entries, one empty and then 10, this returns 10 while the
            // other overload returns null.
            foreach (var property in OptionProperties.Where(property => property.PropertyName.Equals(optName.TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
            {
                if (property.IntValue.HasValue)
                {
                    return property.IntValue.Value;
                }
            }
            return defaultValue;
        }

        public Guid? GetGuidOption(string optName)
        {
            foreach (var property in OptionProperties.Where(property => property.PropertyName.Equals(optName.TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
            {
                // Same first-match rule as the nullable int lookup, so an unparsed first entry
                // yields null.
                return property.GuidValue;
            }
            return null;
        }

        public DateTime? GetDateTimeOption(string optName)
        {
            // Returns the first match's DateValue as is, so it can be null even if a later
            // duplicate has a date.
            foreach (var property in OptionProperties.Where(property => property.PropertyName.Equals(optName.TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
            {
                return property.DateValue;
            }
            return null;
        }

        public DateTime GetDateTimeOption(string optName, DateTime defaultValue)
        {
            // Skips matches without a date, as the int overload with a default does.
            foreach (var property in OptionProperties.Where(property => property.PropertyName.Equals(optName.TrimSafe(), StringComparison.CurrentCultureIgnoreCase)))
            {
                if (property.DateValue.HasValue)
                {
                    return property.DateValue.Value;
                }
            }
            return defaultValue;
        }

        public List<string> GetListOptions(string optName, List<string> defaults = null)
        {
            // Returns the matching property's own Items list, not a copy, so a caller that edits
            // it changes the cached option.
            var result = OptionProperties
                .Where(property => property.PropertyName.Equals(optName.TrimSafe(), StringComparison.CurrentCultureIgnoreCase))
                .Select(property => property.Items)
                .FirstOrDefault();
            // When the option is missing or has no items, a non-null defaults list is returned as
            // the same instance. Otherwise an empty list comes back.
            if (result == null || result.Count == 0)
            {
                if (defaults != null)
                {
                    return defaults;
                }
            }
            return result ?? new List<string>();
        }

        public List<string> SplitValueToList(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new List<string>();
            }

            // Splits on '|', trims, drops blanks and keeps the first occurrence of each value,
            // case-sensitively; for example "a | b||a " gives ["a", "b"].
            return text.Split('|').Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList();
        }

        public string SettingTableToHtml(string tableStyle)
        {
            // tableStyle is HTML-encoded before it goes into the class attribute.
            var result = new StringBuilder("<table class=\"table " + WebUtility.HtmlEncode(tableStyle) + "\">");

            // The "Columns" option supplies the header cells. Without it the header row is empty.
            var columns = GetListOptions("Columns");

            result.AppendLine("<thead> <tr>");

            foreach (var col in columns)
            {
                result.Append("<th scope=\"col\">" + WebUtility.HtmlEncode(col) + "</th>");
            }

            result.AppendLine("</tr> </thead>");

            // A blank FieldValue falls back to DefaultValue, or to an empty string, which renders
            // an empty body.
            var value = string.IsNullOrWhiteSpace(FieldValue) ? DefaultValue ?? "" : FieldValue;

            // split the value into lines
            var lines = value.Split(new[] { "\n", "\r", "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            result.AppendLine("<tbody>");

            foreach (var line in lines)
            {
                result.Append("<tr>");

                // Cells are neither trimmed nor matched to the column count, so "a|b" makes two
                // cells even under three headers.
                var cells = line.Split('|').ToList();

                foreach (var cell in cells)
                {
                    result.Append("<td>" + WebUtility.HtmlEncode(cell) + "</td>");
                }

                result.Append("</tr>");
            }

            result.AppendLine("</tbody>");
            result.AppendLine("</table>");

            return result.ToString();
        }

        public List<string> GetAvailableOptions()
        {
            // Distinct is case-sensitive here, so "Text" and "text" are both listed even though
            // lookups treat them as one name.
            return OptionProperties.Select(property => property.PropertyName).Distinct().ToList();
        }

        public bool GetCheckedValue()
        {
            // FieldValue is used whenever it is not null, even if empty, and then fails to parse.
            // Any parse failure gives false.
            bool.TryParse(FieldValue ?? DefaultValue, out var checkedValue);
            return checkedValue;
        }

        public bool IsDataControl()
        {
            // Any control type not listed in CustomControlTypes.NonContentControls counts as a
            // data control, including an unknown type.
            return !CustomControlTypes.NonContentControls.Contains(ControlType);
        }

        private bool _hasUpdates;
        public bool HasUpdates
        {
            get => _hasUpdates;
            set
            {
                // The early return stops a reset on an unchanged field from raising
                // PropertyChanged.
                if (_hasUpdates == value) return;
                _hasUpdates = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
