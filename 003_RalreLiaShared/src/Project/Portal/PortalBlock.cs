/*
 * Describes one content block of a portal page (banner, nav bar, CSS, script, head markup or
 * footer) with a label, description, type code, two parsing switches and the content text. The
 * typed constructor stores the enum as an int in BlockType and seeds the label, the switches and
 * starter content for that type; the parameterless constructor leaves everything at defaults. Text
 * and switch setters raise a change notification only when the value differs.
 */
using RalreLia.Shared.Enum;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalBlock : INotifyPropertyChanged
    {
        public PortalBlock()
        {
        }
        /// <summary>
        /// Types not listed in the switch get only BlockType, leaving Label, ContentBlock and both
        /// switches null or false. The setters run during construction, but no handler can be
        /// attached yet, so nothing reaches listeners.
        /// </summary>
        public PortalBlock(PortalBlockTypes portalBlockType)
        {
            // Stored as the enum's underlying int; nothing here converts it back.
            BlockType = (int)portalBlockType;
            // Banner and Footer turn on both keyword and markdown parsing, Nav turns on keyword
            // parsing only, and CSS, JS and Html Head turn both off.
            switch (portalBlockType)
            {
                case PortalBlockTypes.Banner:
                {
                    Label = "Banner";
                        EnableKeywordParsing = true;
                        EnableMarkdownParsing = true;

                        // Verbatim string: each doubled quote is one quote character in the text,
                        // and the content starts with a line break before <header>.
                        ContentBlock = @"
<header>
    <!-- Add your banner html here -->
    <div class=""container"" id=""header-container"">               		
		<!-- Eg 1 - Project Resource (replace xx with Resource Id) -->
		<img src=""[MS-Url-Resource-XX]"" title=""BannerImage"" height=""80px"">
		
		<!-- Eg 2 - File/Url -->
		<img src=""/images/RalreLiaBanner.png"" title=""BannerImage"" height=""80px"">
				
    </div>
</header>
";

                        break;
                    }
                case PortalBlockTypes.Nav:
                    {
                        Label = "Nav Bar";
                        EnableKeywordParsing = true;
                        EnableMarkdownParsing = false;
                        // Starter nav text written as unindented headings followed by indented
                        // entries that pair a label with a bracketed keyword after a pipe.
                        ContentBlock = @"
Applications
    All Applications | [MS-Url-DMR-15]
User Migrations
    All User Migrations | [MS-Url-DMR-16]
";
                        break;
                    }
                case PortalBlockTypes.Css:
                    {
                        Label = "CSS";
                        EnableKeywordParsing = false;
                        EnableMarkdownParsing = false;
                        ContentBlock = @"
body {background-color: powderblue;}
h1   {color: blue;}
p    {color: red;}
";
                        break;
                    }
                case PortalBlockTypes.Js:
                    {
                        Label = "JS";
                        EnableKeywordParsing = false;
                        EnableMarkdownParsing = false;
                        ContentBlock = @"
alert( 'Hello, world!' );
";
                        break;
                    }
                case PortalBlockTypes.HtmlHead:
                    {
                        Label = "Html Head";
                        EnableKeywordParsing = false;
                        EnableMarkdownParsing = false;
                        ContentBlock = @"
<link rel=""icon"" type=""image/x-icon"" href=""/images/favicon.ico"">
";
                        break;
                    }
                case PortalBlockTypes.Footer:
                    {
                        Label = "Footer";
                        EnableKeywordParsing = true;
                        EnableMarkdownParsing = true;
                        // Unlike the other templates, this string ends right after </footer> with
                        // no trailing line break.
                        ContentBlock = @"
 <footer class=""border-top footer text-muted"">
     <div class=""container"" id=""footer-container"">
         <a href=""https://www.portal-vendor.example/"" target=""_blank"">RalreLia</a>
     </div>
 </footer>";
                        break;
                    }
            }
        }

        public int BlockId { get; set; }
        public int ProjectId { get; set; }

        private string _label;
        [MaxLength(256)]
        public string Label
        {
            get => _label;
            set
            {
                if (value == _label) return;
                _label = value;
                OnPropertyChanged();
            }
        }

        private string _description;
        [MaxLength(2000)]
        public string Description
        {
            get => _description;
            set
            {
                if (value == _description) return;
                _description = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Plain auto-property with no notification; changing it after construction does not reseed
        /// the content or the switches.
        /// </summary>
        public int BlockType { get; set; }

        private bool _enableKeywordParsing;

        public bool EnableKeywordParsing
        {
            get => _enableKeywordParsing;
            set
            {
                if (value == _enableKeywordParsing) return;
                _enableKeywordParsing = value;
                OnPropertyChanged();
            }
        }

        private bool _enableMarkdownParsing;

        public bool EnableMarkdownParsing
        {
            get => _enableMarkdownParsing;
            set
            {
                if (value == _enableMarkdownParsing) return;
                _enableMarkdownParsing = value;
                OnPropertyChanged();
            }
        }

        private string _contentBlock;

        /// <summary>
        /// No MaxLength is declared here, unlike Label and Description.
        /// </summary>
        public string ContentBlock
        {
            get => _contentBlock;
            set
            {
                if (value == _contentBlock) return;
                _contentBlock = value;
                OnPropertyChanged();
            }
        }

        public DateTime LastModifiedDate { get; set; }
        public Guid LastModifiedById { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A helper matching the other models; the setters in this class compare inline instead.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
