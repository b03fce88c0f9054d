/*
 * Shows a report description in a modal dialog and, on Save, copies the edited fields back into
 * that same object, so the caller sees them through its own reference once the dialog returns
 * true. Init must run before the window is shown, because Save writes through the description that
 * Init stores. Cancel leaves the description unchanged.
 */
using System.Collections.Generic;
using System.Windows;
using RalreLia.Shared.Project.Portal;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Reporting.Support;

/// <summary>
/// Asks for a report's name, description, sharing and endpoints before it is saved. Save writes
/// the name, description, public flag and portal wrapper back to the description; the caller
/// reads the endpoint boxes itself.
/// </summary>
public partial class SaveDataMiningReportWindowView : ProjectWindowBase
{
    /// <summary>
    /// Kept by reference from Init; Save changes this object in place.
    /// </summary>
    private DataminingReportDescription _description;

    public SaveDataMiningReportWindowView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Endpoint options show only where the module's portal offers them, and only users who may
    /// manage portal reports can change them.
    /// </summary>
    public void Init(DataminingReportDescription desc, bool canManageDmrReports, bool requireSecureWebFilter,
        SettingsCollection moduleSettings, List<PortalWrapper> portalWrappers)
    {
        _description = desc;

        ReportName.Text = desc.ReportName;
        ReportDescription.Text = desc.Description;
        IsPublic.IsChecked = desc.IsPublic;

        PortalWrapper.ItemsSource = portalWrappers;
        // Set after ItemsSource so the wrapper id is looked up in the new list.
        PortalWrapper.SelectedValue = desc.PortalWrapperId;
        // A null or empty wrapper list hides both the label and the picker.
        var hasWrappers = portalWrappers != null && portalWrappers.Count > 0;
        PortalWrapperLabel.Visibility = hasWrappers ? Visibility.Visible : Visibility.Collapsed;
        PortalWrapper.Visibility = hasWrappers ? Visibility.Visible : Visibility.Collapsed;

        var portal = moduleSettings?.PortalConfig;
        WebEndpoint.IsChecked = desc.EnableWebEndpoint;
        WebAnonEndpoint.IsChecked = desc.EnableWebEndpointAnon;
        JsonEndpoint.IsChecked = desc.EnableJsonEndpoint;
        JsonAnonEndpoint.IsChecked = desc.EnableJsonEndpointAnon;
        RequireSecureFilter.IsChecked = requireSecureWebFilter;

        // Visibility follows the portal settings, while IsEnabled below follows the user's right.
        // A null moduleSettings or PortalConfig hides all four endpoint boxes, because null never
        // equals true.
        WebEndpoint.Visibility = portal?.EnableDmrWebEndpoint == true ? Visibility.Visible : Visibility.Collapsed;
        WebAnonEndpoint.Visibility = portal?.EnableDmrWebAnonEndpoint == true ? Visibility.Visible : Visibility.Collapsed;
        JsonEndpoint.Visibility = portal?.EnableDmrEndPoints == true ? Visibility.Visible : Visibility.Collapsed;
        JsonAnonEndpoint.Visibility = portal?.EnableDmrAnonEndPoints == true ? Visibility.Visible : Visibility.Collapsed;

        WebEndpoint.IsEnabled = canManageDmrReports;
        WebAnonEndpoint.IsEnabled = canManageDmrReports;
        JsonEndpoint.IsEnabled = canManageDmrReports;
        JsonAnonEndpoint.IsEnabled = canManageDmrReports;
        RequireSecureFilter.IsEnabled = canManageDmrReports;
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        _description.ReportName = ReportName.Text;
        _description.Description = ReportDescription.Text;
        // An unchecked or indeterminate box both save as false.
        _description.IsPublic = IsPublic.IsChecked == true;
        // The as cast gives null when nothing is selected or the value is not an int, which clears
        // the description's wrapper.
        _description.PortalWrapperId = PortalWrapper.SelectedValue as int?;

        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
