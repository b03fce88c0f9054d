/*
 * Describes one portal wrapper for a project: label, internal name, description, enable switch and
 * seven nullable block ids. It raises PropertyChanged for its own properties. Block ids can be
 * reached by name or by PortalBlockTypes through SetBlockIdByType and GetBlockIdByType. They can
 * also be saved into a private array with StoreBlockIds and put back with RestoreBlockIds. The
 * setters for IsEnabled and Label also notify UiLabel, which is computed from both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Portal
{
    public class PortalWrapper : INotifyPropertyChanged
    {
        /// <summary>
        /// Computed on each read: Label "Main" with IsEnabled false gives "Main (disabled)". A null
        /// Label renders as empty, giving " (disabled)".
        /// </summary>
        public string UiLabel => $"{Label} ({(IsEnabled ? "enabled" : "disabled")})";

        public int WrapperId { get; set; }

        public int ProjectId { get; set; }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // The guard skips notification when the value is unchanged. Otherwise UiLabel is
                // announced too, since its text depends on this value.
                if (value == _isEnabled) return;
                _isEnabled = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(UiLabel));
            }
        }

        private string _label;
        /// <summary>
        /// MaxLength is checked only when validation runs; assignment stores longer strings as
        /// given.
        /// </summary>
        [MaxLength(256)]
        public string Label
        {
            get => _label;
            set
            {
                // Same guard as IsEnabled; a changed label also refreshes UiLabel.
                if (value == _label) return;
                _label = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(UiLabel));
            }
        }

        private string _internalName;
        [MaxLength(500)]
        public string InternalName
        {
            get => _internalName;
            set
            {
                // Unlike Label, a change here does not notify UiLabel, because the internal name
                // is not part of the computed text.
                if (value == _internalName) return;
                _internalName = value;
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

        private int? _bannerBlockId;

        /// <summary>
        /// Nullable block reference. Each of the seven block id setters notifies only when the
        /// value actually changes.
        /// </summary>
        public int? BannerBlockId
        {
            get => _bannerBlockId;
            set
            {
                if (value == _bannerBlockId) return;
                _bannerBlockId = value;
                OnPropertyChanged(nameof(BannerBlockId));
            }
        }

        private int? _navBarBlockId;

        public int? NavBarBlockId
        {
            get => _navBarBlockId;
            set
            {
                if (value == _navBarBlockId) return;
                _navBarBlockId = value;
                OnPropertyChanged(nameof(NavBarBlockId));
            }
        }

        private int? _cssBlockId;

        public int? CssBlockId
        {
            get => _cssBlockId;
            set
            {
                if (value == _cssBlockId) return;
                _cssBlockId = value;
                OnPropertyChanged(nameof(CssBlockId));
            }
        }

        private int? _htmlHeadBlockId;

        public int? HtmlHeadBlockId
        {
            get => _htmlHeadBlockId;
            set
            {
                if (value == _htmlHeadBlockId) return;
                _htmlHeadBlockId = value;
                OnPropertyChanged(nameof(HtmlHeadBlockId));
            }
        }

        private int? _jsBlockId;

        public int? JsBlockId
        {
            get => _jsBlockId;
            set
            {
                if (value == _jsBlockId) return;
                _jsBlockId = value;
                OnPropertyChanged(nameof(JsBlockId));
            }
        }

        private int? _footerBlockId;

        public int? FooterBlockId
        {
            get => _footerBlockId;
            set
            {
                if (value == _footerBlockId) return;
                _footerBlockId = value;
                OnPropertyChanged(nameof(FooterBlockId));
            }
        }

        private int? _authRuleId;

        public int? AuthRuleId
        {
            get => _authRuleId;
            set
            {
                if (value == _authRuleId) return;
                _authRuleId = value;
                OnPropertyChanged(nameof(AuthRuleId));
            }
        }

        /// <summary>
        /// WrapperFlags and the last-modified values are plain auto-properties and raise no
        /// PropertyChanged.
        /// </summary>
        public int WrapperFlags { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public Guid LastModifiedById { get; set; }

        // Array holding a saved copy of the block IDs
        private readonly int?[] _blockIds = new int?[7];

        /// <summary>
        /// Maps a block type to its property. The property setter already notifies on a change, and
        /// the explicit call notifies again, so a changed value yields two PropertyChanged events
        /// and an unchanged one yields one. NotSet is ignored, and any other value outside the
        /// listed cases throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetBlockIdByType(PortalBlockTypes blockType, int? blockId)
        {
            switch (blockType)
            {
                case PortalBlockTypes.Banner:
                    BannerBlockId = blockId;
                    OnPropertyChanged(nameof(BannerBlockId));
                    break;
                case PortalBlockTypes.Nav:
                    NavBarBlockId = blockId;
                    OnPropertyChanged(nameof(NavBarBlockId));
                    break;
                case PortalBlockTypes.Css:
                    CssBlockId = blockId;
                    OnPropertyChanged(nameof(CssBlockId));
                    break;
                case PortalBlockTypes.Js:
                    JsBlockId = blockId;
                    OnPropertyChanged(nameof(JsBlockId));
                    break;
                case PortalBlockTypes.Footer:
                    FooterBlockId = blockId;
                    OnPropertyChanged(nameof(FooterBlockId));
                    break;
                case PortalBlockTypes.AuthRule:
                    AuthRuleId = blockId;
                    OnPropertyChanged(nameof(AuthRuleId));
                    break;
                case PortalBlockTypes.HtmlHead:
                    HtmlHeadBlockId = blockId;
                    OnPropertyChanged(nameof(HtmlHeadBlockId));
                    break;
                case PortalBlockTypes.NotSet:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(blockType), blockType, null);
            }
        }

        /// <summary>
        /// Reverse lookup of SetBlockIdByType, except that NotSet throws here instead of being
        /// ignored, so callers have to rule it out before reading.
        /// </summary>
        public int? GetBlockIdByType(PortalBlockTypes blockType)
        {
            switch (blockType)
            {
                case PortalBlockTypes.Banner:
                    return BannerBlockId;
                case PortalBlockTypes.Nav:
                    return NavBarBlockId;
                case PortalBlockTypes.Css:
                    return CssBlockId;
                case PortalBlockTypes.Js:
                    return JsBlockId;
                case PortalBlockTypes.Footer:
                    return FooterBlockId;
                case PortalBlockTypes.AuthRule:
                    return AuthRuleId;
                case PortalBlockTypes.HtmlHead:
                    return HtmlHeadBlockId;
                case PortalBlockTypes.NotSet:
                default:
                    throw new ArgumentOutOfRangeException(nameof(blockType), blockType, null);
            }
        }

        // Store block IDs in the array
        public void StoreBlockIds()
        {
            // Index order is Banner, Nav, Css, Js, Footer, AuthRule, HtmlHead. RestoreBlockIds
            // relies on the same order, so both methods have to change together.
            _blockIds[0] = BannerBlockId;
            _blockIds[1] = NavBarBlockId;
            _blockIds[2] = CssBlockId;
            _blockIds[3] = JsBlockId;
            _blockIds[4] = FooterBlockId;
            _blockIds[5] = AuthRuleId;
            _blockIds[6] = HtmlHeadBlockId;
        }

        // Restore block IDs from the array
        public void RestoreBlockIds()
        {
            // Assigns through the property setters, so only ids that differ from the current ones
            // raise PropertyChanged. If called before any StoreBlockIds, it sets all seven ids to
            // null, since the array starts with null entries.
            BannerBlockId = _blockIds[0];
            NavBarBlockId = _blockIds[1];
            CssBlockId = _blockIds[2];
            JsBlockId = _blockIds[3];
            FooterBlockId = _blockIds[4];
            AuthRuleId = _blockIds[5];
            HtmlHeadBlockId = _blockIds[6];
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // With no subscribers, the null-conditional call does nothing. CallerMemberName fills
            // in the calling property's name when none is passed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Generic setter helper. It compares with EqualityComparer&lt;T&gt;.Default and returns
        /// false, leaving the field alone, when the values are equal; otherwise it stores the
        /// value, notifies and returns true.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
