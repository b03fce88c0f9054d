/*
 * View model for an image element, holding its source as a resource id and name or as a URL, along
 * with alt text, size limits and border and rounding flags. The base class's name-matched
 * reflection copies all of these to and from PortalPageUIImage. The control label is taken from
 * the alt text.
 */
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Portal;
using System;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages
{
    public class PortalPageUIImageViewModel : PortalPageUIElementBaseViewModel<PortalPageUIImage>
    {
        /// <summary>
        /// These defaults remain only when no model is given or the model has no property of the
        /// same name; they are set before the base constructor copies model values over them.
        /// </summary>
        private string _baseClass = "";
        private int? _imgSrcResourceId;
        private string _imgSrcResourceName;
        private string _imgSrcUrl;
        private string _imgAltText;
        private int? _maxHeight;
        private int? _maxWidth;
        private bool _imgBorder = true;
        private bool _rounded;

        public PortalPageUIImageViewModel(PortalPageUIImage model = null)
            : base("Image", model)
        {

        }

        public int? ImgSrcResourceId
        {
            get { return _imgSrcResourceId; }
            set { SetProperty(ref _imgSrcResourceId, value); }
        }

        public string ImgSrcResourceName
        {
            get { return _imgSrcResourceName; }
            set { SetProperty(ref _imgSrcResourceName, value); }
        }

        public string ImgSrcUrl
        {
            get { return _imgSrcUrl; }
            set { SetProperty(ref _imgSrcUrl, value); }
        }

        public string ImgAltText
        {
            get { return _imgAltText; }
            set { SetProperty(ref _imgAltText, value); }
        }

        public string BaseClass
        {
            get { return _baseClass; }
            set { SetProperty(ref _baseClass, value); }
        }
        public int? MaxHeight
        {
            get { return _maxHeight; }
            set { SetProperty(ref _maxHeight, value); }
        }

        public int? MaxWidth
        {
            get { return _maxWidth; }
            set { SetProperty(ref _maxWidth, value); }
        }

        public bool ImgBorder
        {
            get { return _imgBorder; }
            set { SetProperty(ref _imgBorder, value); }
        }

        public bool Rounded
        {
            get { return _rounded; }
            set { SetProperty(ref _rounded, value); }
        }

        /// <summary>
        /// Trims the alt text, keeps at most 25 characters and always appends an ellipsis: a
        /// 40-character alt text gives its first 25 characters plus "...", "Team photo" gives "Team
        /// photo...", and an empty text gives just "...".
        /// </summary>
        protected override string CreateControlLabel()
        {
            string alttext = ImgAltText.TrimSafe();
            return alttext.Substring(0, Math.Min(25, alttext.Length)) + "...";
        }
    }
}
