/*
 * View model for an If/Else block whose two branches each hold a nested element view model, copied
 * to and from PortalPageUIIfElse by the base class; its label is empty.
 */
using RalreLia.Shared.Project.Portal;

namespace RalreLia.Wpf.ViewModel.Administration.PortalPages
{
    public class PortalPageUIIfElseViewModel : PortalPageUIElementBaseViewModel<PortalPageUIIfElse>
    {
        public PortalPageUIIfElseViewModel(PortalPageUIIfElse model = null)
            : base("If / Else Block", model)
        {

        }

        /// <summary>
        /// Plain properties that raise no change notification; because they are declared as the
        /// interface, converting back to the model relies on each branch's own CreateModel.
        /// </summary>
        public IPortalPageUIElementViewModel<IPortalPageUIElement> TrueUIElement { get; set; }
        public IPortalPageUIElementViewModel<IPortalPageUIElement> FalseUIElement { get; set; }
        protected override string CreateControlLabel()
        {
            return string.Empty;
        }
    }
}
