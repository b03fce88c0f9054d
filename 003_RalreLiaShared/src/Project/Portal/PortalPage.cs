/*
 * Holds the editable settings of one portal page, such as label, slug, headings, body content,
 * custom CSS and JS, and markdown switches, and raises PropertyChanged when one of its notifying
 * properties actually changes. Each notifying setter compares the new value with its backing field
 * and returns early when they are equal, so assigning the same value again raises nothing. The
 * IsEnabled and Label setters also raise a change for the computed UiLabel, whose text depends on
 * both. Ids, dates, PageFlags, RandomKey and the web URL strings are plain auto-properties that
 * raise no notification. The two keyword properties build bracketed tokens from PageId or
 * InternalName each time they are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalPage : INotifyPropertyChanged, IHasCategory, IHasWrapper
    {
        #region Non-database stuff
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Joins Label with the enabled state, so Label "Home" with IsEnabled false gives "Home
        /// (disabled)". A null Label gives " (disabled)" because string concatenation treats null
        /// as empty. It has no backing field, so its change notifications come only from the
        /// IsEnabled and Label setters.
        /// </summary>
        public string UiLabel => Label + " (" + (IsEnabled ? "enabled" : "disabled") + ")";

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses the default equality comparer for T, so strings compare by content. It returns
        /// false and raises nothing when the value is unchanged, and returns true after assigning
        /// and notifying. CallerMemberName fills propertyName with the name of the calling member.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
        //GeneratedBelow 'PortalPage'

        public PortalPage()
        {

        }

        /// <summary>
        /// Starts as true, so a newly constructed page reports enabled and UiLabel ends in
        /// "(enabled)" until the setter changes it.
        /// </summary>
        private bool _isEnabled = true;
        private int? _portalWrapperId;
        private string? _label;
        private string? _urlSlug;
        private string? _category;
        private string? _header;
        private string? _subHeader;
        private string? _description;
        private string? _bodyHtml;
        private string? _bodyDesignObjectJson;
        private string? _htmlHeader;
        private string? _customCss;
        private string? _customJs;
        private string? _internalName;
        private bool _enableBodyHtmlMarkdown; 
        private bool _useRawBodyHtml;
        private bool _enableDescriptionMarkdown;
        private bool _enableSubHeaderMarkdown;
        private bool _enableHeaderMarkdown;
        private string _browserWindowTitle = null;





        public int PageId { get; set; }

        public int ProjectId { get; set; }
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Returning on an equal value means listeners hear only real changes. UiLabel is
                // raised after IsEnabled because its text is derived from this field.
                if (value == _isEnabled) return;
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
                OnPropertyChanged(nameof(UiLabel));
            }
        }

        public int? PortalWrapperId
        {
            get => _portalWrapperId;
            set
            {
                // For int?, == treats two nulls as equal and null versus a number as unequal, so
                // clearing an already empty wrapper id raises nothing.
                if (value == _portalWrapperId) return;
                _portalWrapperId = value;
                OnPropertyChanged(nameof(PortalWrapperId));
            }
        }

        public string? BrowserWindowTitle
        {
            get => _browserWindowTitle;
            set
            {
                // String == compares contents, so assigning an equal but separate string instance
                // raises no notification.
                if (value == _browserWindowTitle) return;
                _browserWindowTitle = value;
                OnPropertyChanged(nameof(BrowserWindowTitle));
            }
        }

        /// <summary>
        /// Unlike PortalWrapperId, this is a plain auto-property, so changing it raises no
        /// PropertyChanged.
        /// </summary>
        public int? DefaultPortalWrapperId { get; set; }

        /// <summary>
        /// The length limit is metadata for validation. The setter does not check it, so a longer
        /// string is stored until something validates the object.
        /// </summary>
        [MaxLength(256)]
        public string? Label
        {
            get => _label;
            set
            {
                if (value == _label) return;
                _label = value;
                OnPropertyChanged(nameof(Label));
                // Label feeds UiLabel, so both names are raised in order to let bound views
                // refresh the combined text.
                OnPropertyChanged(nameof(UiLabel));
            }
        }
        /// <summary>
        /// The slug is limited to 50 characters by attribute only; the setter stores any length.
        /// </summary>
        [MaxLength(50)]
        public string? UrlSlug
        {
            get => _urlSlug;
            set
            {
                if (value == _urlSlug) return;
                _urlSlug = value;
                OnPropertyChanged(nameof(UrlSlug));
            }
        }
        [MaxLength(256)]
        public string? Category
        {
            get => _category;
            set
            {
                if (value == _category) return;
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }
        [MaxLength(4000)]
        public string? Header
        {
            get => _header;
            set
            {
                if (value == _header) return;
                _header = value;
                OnPropertyChanged(nameof(Header));
            }
        }

        public bool EnableHeaderMarkdown
        {
            get => _enableHeaderMarkdown;
            set
            {
                if (value == _enableHeaderMarkdown) return;
                _enableHeaderMarkdown = value;
                OnPropertyChanged(nameof(EnableHeaderMarkdown));
            }
        }

        [MaxLength(4000)]
        public string? SubHeader
        {
            get => _subHeader;
            set
            {
                if (value == _subHeader) return;
                _subHeader = value;
                OnPropertyChanged(nameof(SubHeader));
            }
        }

        public bool EnableSubHeaderMarkdown
        {
            get => _enableSubHeaderMarkdown;
            set
            {
                if (value == _enableSubHeaderMarkdown) return;
                _enableSubHeaderMarkdown = value;
                OnPropertyChanged(nameof(EnableSubHeaderMarkdown));
            }
        }

        [MaxLength(4000)]
        public string? Description
        {
            get => _description;
            set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public bool EnableDescriptionMarkdown
        {
            get => _enableDescriptionMarkdown;
            set
            {
                if (value == _enableDescriptionMarkdown) return;
                _enableDescriptionMarkdown = value;
                OnPropertyChanged(nameof(EnableDescriptionMarkdown));
            }
        }
        /// <summary>
        /// Unlike Header, SubHeader and Description, BodyHtml carries no MaxLength attribute, so no
        /// length limit is declared for it.
        /// </summary>
        public string? BodyHtml
        {
            get => _bodyHtml;
            set
            {
                if (value == _bodyHtml) return;
                _bodyHtml = value;
                OnPropertyChanged(nameof(BodyHtml));
            }
        }

        public string? BodyDesignObjectJson
        {
            get => _bodyDesignObjectJson;
            set
            {
                if (value == _bodyDesignObjectJson) return;
                _bodyDesignObjectJson = value;
                OnPropertyChanged(nameof(BodyDesignObjectJson));
            }
        }
        public string? HtmlHeader
        {
            get => _htmlHeader;
            set
            {
                if (value == _htmlHeader) return;
                _htmlHeader = value;
                OnPropertyChanged(nameof(HtmlHeader));
            }
        }

        public bool UseRawBodyHtml
        {
            get => _useRawBodyHtml;
            set
            {
                if (value == _useRawBodyHtml) return;
                _useRawBodyHtml = value;
                OnPropertyChanged(nameof(UseRawBodyHtml));
            }
        }

        public bool EnableBodyHtmlMarkdown
        {
            get => _enableBodyHtmlMarkdown;
            set
            {
                if (value == _enableBodyHtmlMarkdown) return;
                _enableBodyHtmlMarkdown = value;
                OnPropertyChanged(nameof(EnableBodyHtmlMarkdown));
            }
        }
        [MaxLength(4000)]
        public string? CustomCss
        {
            get => _customCss;
            set
            {
                if (value == _customCss) return;
                _customCss = value;
                OnPropertyChanged(nameof(CustomCss));
            }
        }
        [MaxLength(4000)]
        public string? CustomJs
        {
            get => _customJs;
            set
            {
                if (value == _customJs) return;
                _customJs = value;
                OnPropertyChanged(nameof(CustomJs));
            }
        }

        /// <summary>
        /// PageFlags is a plain integer with no change notification.
        /// </summary>
        public int PageFlags { get; set; }
        [MaxLength(256)]
        public string? InternalName
        {
            get => _internalName;
            set
            {
                if (value == _internalName) return;
                _internalName = value;
                OnPropertyChanged(nameof(InternalName));
            }
        }
        /// <summary>
        /// RandomKey is limited to 10 characters by attribute only and raises no notification when
        /// set.
        /// </summary>
        [MaxLength(10)]
        public string? RandomKey { get; set; }


        public DateTime LastModifiedDate { get; set; }
        public Guid LastModifiedById { get; set; }
        /// <summary>
        /// Computed on every read from PageId, so PageId 42 gives "[MS-Url-Page-42]". Although it
        /// is declared nullable, the interpolation always produces a string.
        /// </summary>
        public string? WebUrlKeywordById => $"[MS-Url-Page-{PageId}]";
        public string WebUrlKeywordByName
        {
            get
            {
                // A null, empty or whitespace-only InternalName falls through to the instruction
                // text instead of a token. InternalName "about" yields "[MS-Url-Page-about]".
                if (!string.IsNullOrWhiteSpace(InternalName)) return $"[MS-Url-Page-{InternalName}]";
                return "Give this Page an 'Internal Name' to see this Keyword";
            }
        }
        /// <summary>
        /// These three URL strings are plain settable values, not derived from other members here,
        /// and changing them raises no notification.
        /// </summary>
        public string WebUrlById { get; set; }
        public string WebUrlName { get; set; }
        public string WebUrlSlug { get; set; }



        //GeneratedAbove 'PortalPage'
    }
}
