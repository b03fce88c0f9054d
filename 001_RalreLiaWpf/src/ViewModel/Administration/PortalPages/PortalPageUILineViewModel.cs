/*
 * View model for a horizontal line element that adds no properties to the base class and shows an
 * empty label.
 */
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages
{
    public class PortalPageUILineViewModel : PortalPageUIElementBaseViewModel<PortalPageUILine>
    {
        public PortalPageUILineViewModel(PortalPageUILine model = null)
            : base("Horizontal Line", model)
        {

        }
        protected override string CreateControlLabel()
        {
            return string.Empty;
        }
    }
}
