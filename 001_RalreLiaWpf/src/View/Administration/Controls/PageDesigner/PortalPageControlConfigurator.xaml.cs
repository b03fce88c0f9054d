/*
 * Shows exactly one editor panel, or the card's three panels, for the portal page element view
 * model currently set as this control's DataContext. The constructor and the DataContext-changed
 * handler both run the same routine. That routine first hides and unbinds every editor, then
 * matches the DataContext against each known view model type. It shows the matching editor and
 * hands the view model to it directly.
 */
using RalreLia.Wpf.ViewModel.Administration.PortalPages;
using System.Windows;
using System.Windows.Controls;

namespace RalreLia.Wpf.View.Administration.Controls.PageDesigner
{
    /// <summary>
    /// Interaction logic for PortalPageControlConfigurator.xaml
    /// </summary>
    public partial class PortalPageControlConfigurator : UserControl
    {
        /// <summary>
        /// Builds the named parts, then applies the initial show/hide state for whatever
        /// DataContext is present at that point.
        /// </summary>
        public PortalPageControlConfigurator()
        {
            InitializeComponent();
            ShowHideConfigControls();
        }

        /// <summary>
        /// Resets all editors to collapsed and unbound, then reveals only the editors that match
        /// the DataContext's type.
        /// </summary>
        private void ShowHideConfigControls()
        {
            // The outer configurator is shown for any non-null DataContext, even one of a type no
            // branch below handles; in that case it appears with every editor collapsed.
            Configurator.Visibility = DataContext is null ? Visibility.Collapsed : Visibility.Visible;
            PortalPageUIPieBarChart.Visibility = Visibility.Collapsed;
            PortalPageUIText.Visibility = Visibility.Collapsed;
            PortalPageUIButton.Visibility = Visibility.Collapsed;
            PortalPageUIImage.Visibility = Visibility.Collapsed;
            PortalPageUICallOut.Visibility = Visibility.Collapsed;
            PortalPageUICard.Visibility = Visibility.Collapsed;
            PortalPageUIDataminingReport.Visibility = Visibility.Collapsed;
            PortalPageAuthRedirect.Visibility = Visibility.Collapsed;
            
            // Assigning null as a local value stops each editor from inheriting this control's
            // DataContext. This also drops the view model bound on the previous pass, so an editor
            // whose type no longer matches keeps no stale binding.
            PortalPageUIPieBarChart.DataContext = null;
            PortalPageUIText.DataContext = null;
            PortalPageUIButton.DataContext = null;
            PortalPageUIImage.DataContext = null;
            PortalPageUICallOut.DataContext = null;
            PortalPageUICard.DataContext = null;
            PortalPageUIDataminingReport.DataContext = null;
            PortalPageAuthRedirect.DataContext = null;

            if (DataContext is PortalPageUITextViewModel pageUIText)
            {
                PortalPageUIText.Visibility = Visibility.Visible;
                PortalPageUIText.DataContext = pageUIText;
            }

            if (DataContext is PortalPageUIButtonViewModel pageUIButton)
            {
                PortalPageUIButton.Visibility = Visibility.Visible;
                PortalPageUIButton.DataContext = pageUIButton;
            }

            if (DataContext is PortalPageUIImageViewModel pageUIImage)
            {
                PortalPageUIImage.Visibility = Visibility.Visible;
                PortalPageUIImage.DataContext = pageUIImage;
            }

            if (DataContext is PortalPageUICallOutViewModel pageUICallOut)
            {
                PortalPageUICallOut.Visibility = Visibility.Visible;
                PortalPageUICallOut.DataContext = pageUICallOut;
            }

            if (DataContext is PortalPageAuthRedirectViewModel pageAuthRedirect)
            {
                PortalPageAuthRedirect.Visibility = Visibility.Visible;
                PortalPageAuthRedirect.DataContext = pageAuthRedirect;
            }

            // A card reuses the image and button editors beside its own. The image editor is bound
            // to the card's ImageCap and the button editor to its Action, not to the card itself.
            if (DataContext is PortalPageUICardViewModel pageUICard)
            {
                PortalPageUIImage.Visibility = Visibility.Visible;
                PortalPageUICard.Visibility = Visibility.Visible;
                PortalPageUIButton.Visibility = Visibility.Visible;
                PortalPageUICard.DataContext = pageUICard;
                PortalPageUIImage.DataContext = pageUICard.ImageCap;
                PortalPageUIButton.DataContext = pageUICard.Action;
            }

            if (DataContext is PortalPageUIDataminingReportViewModel pageUIDataminingReport)
            {
                PortalPageUIDataminingReport.Visibility = Visibility.Visible;
                PortalPageUIDataminingReport.DataContext = pageUIDataminingReport;
            }

            if (DataContext is PortalPageUIPieBarChartViewModel pageUIPieBarChart)
            {
                PortalPageUIPieBarChart.Visibility = Visibility.Visible;
                PortalPageUIPieBarChart.DataContext = pageUIPieBarChart;
            }
        }

        /// <summary>
        /// Re-evaluates the visible editor whenever a different view model is assigned as
        /// DataContext.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ShowHideConfigControls();
        }
    }
}
