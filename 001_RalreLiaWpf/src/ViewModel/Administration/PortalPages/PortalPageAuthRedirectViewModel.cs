/*
 * Editable state for one PortalPageAuthRedirect element on a portal page. The constructor passes
 * the base class a fixed title and the optional model. Four properties hold a wrapper and a portal
 * page as nullable id-and-name pairs, and each raises change notification through SetProperty.
 * CreateControlLabel gives the base a fixed label.
 */
using RalreLia.Shared.Project.Portal;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages
{
    class PortalPageAuthRedirectViewModel : PortalPageUIElementBaseViewModel<PortalPageAuthRedirect>
    {        

        /// <summary>
        /// Both ids are nullable, so "nothing chosen" is its own state, apart from id 0.
        /// </summary>
        private int? _wrapperId;
        private string _wrapperName;

        private int? _portalPageId;
        private string _portalPageName;


        public PortalPageAuthRedirectViewModel(PortalPageAuthRedirect model = null) : base("Landing Page Auth Redirect", model)
        {
        }
               

        public int? WrapperId
        {
            get { return _wrapperId; }
            set { SetProperty(ref _wrapperId, value); }
        }

        public string WrapperName
        {
            get { return _wrapperName; }
            set { SetProperty(ref _wrapperName, value); }
        }


        public int? PortalPageId
        {
            get { return _portalPageId; }
            set { SetProperty(ref _portalPageId, value); }
        }

        public string PortalPageName
        {
            get { return _portalPageName; }
            set { SetProperty(ref _portalPageName, value); }
        }

        protected override string CreateControlLabel()
        {
            return "Redirect User to Alt. Page from Auth Rule.";
        }


    }
}
