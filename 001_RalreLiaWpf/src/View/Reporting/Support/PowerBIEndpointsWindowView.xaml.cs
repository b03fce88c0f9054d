/*
 * Builds and shows the endpoint URLs for a data-mining report and copies a chosen one to the
 * clipboard. Init hides all four grids and blanks all six text boxes, then, for each enabled flag
 * on the description, shows the matching grid and fills its boxes with URLs built from urlBase,
 * the report id and the access key. The click handler reads the clicked button's CommandParameter
 * to pick which text box to copy, then sends a success notice through the default weak-reference
 * messenger.
 */
using CommunityToolkit.Mvvm.Messaging;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Reporting.Support;

public partial class PowerBIEndpointsWindowView : ProjectWindowBase
{
    public PowerBIEndpointsWindowView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Everything is reset first so that calling Init again with another description does not leave
    /// a grid visible with an earlier report's URLs.
    /// </summary>
    public void Init(DataminingReportDescription desc, string urlBase)
    {
        AuthWebGrid.Visibility = Visibility.Collapsed;
        AnonWebGrid.Visibility = Visibility.Collapsed;
        AuthGrid.Visibility = Visibility.Collapsed;
        AnonGrid.Visibility = Visibility.Collapsed;

        WebEndpointHtmlTable.Text = "";
        WebEndpointExcelFile.Text = "";
        AnonWebEndpointHtmlTable.Text = "";
        AnonWebEndpointExcelFile.Text = "";
        AuthEndpointFriendlyNameV2.Text = "";
        AnonEndpointFriendlyNameV2.Text = "";

        if (desc.EnableWebEndpoint)
        {
            AuthWebGrid.Visibility = Visibility.Visible;
            // For example, urlBase B, ReportId 7 and key K give B/p/u/dmr/7/html/K. The Anon flags
            // use "a" in place of "u", and the last path segment before the key (html, excel or
            // pbi3) selects the format.
            WebEndpointHtmlTable.Text = $"{urlBase}/p/u/dmr/{desc.ReportId}/html/{desc.EndpointAccessKey}";
            WebEndpointExcelFile.Text = $"{urlBase}/p/u/dmr/{desc.ReportId}/excel/{desc.EndpointAccessKey}";
        }

        if (desc.EnableWebEndpointAnon)
        {
            AnonWebGrid.Visibility = Visibility.Visible;
            AnonWebEndpointHtmlTable.Text = $"{urlBase}/p/a/dmr/{desc.ReportId}/html/{desc.EndpointAccessKey}";
            AnonWebEndpointExcelFile.Text = $"{urlBase}/p/a/dmr/{desc.ReportId}/excel/{desc.EndpointAccessKey}";
        }

        // The JSON endpoint flags map to the pbi3 path, and those URLs go into the FriendlyNameV2
        // boxes.
        if (desc.EnableJsonEndpoint)
        {
            AuthGrid.Visibility = Visibility.Visible;
            AuthEndpointFriendlyNameV2.Text = $"{urlBase}/p/u/dmr/{desc.ReportId}/pbi3/{desc.EndpointAccessKey}";
        }

        if (desc.EnableJsonEndpointAnon)
        {
            AnonGrid.Visibility = Visibility.Visible;
            AnonEndpointFriendlyNameV2.Text = $"{urlBase}/p/a/dmr/{desc.ReportId}/pbi3/{desc.EndpointAccessKey}";
        }
    }

    private void CopyEndpointUrl_Click(object sender, RoutedEventArgs e)
    {
        // A CommandParameter that matches no case copies nothing.
        switch (((RadPathButton)e.Source).CommandParameter.ToString())
        {
            case "AuthJsonDisplayNameV2":
                Clipboard.SetText(AuthEndpointFriendlyNameV2.Text, TextDataFormat.Text);
                break;
            case "AnonJsonDisplayNameV2":
                Clipboard.SetText(AnonEndpointFriendlyNameV2.Text, TextDataFormat.Text);
                break;
            case "AuthWebHtml":
                Clipboard.SetText(WebEndpointHtmlTable.Text, TextDataFormat.Text);
                break;
            case "AuthWebExcel":
                Clipboard.SetText(WebEndpointExcelFile.Text, TextDataFormat.Text);
                break;
            case "AnonWebHtml":
                Clipboard.SetText(AnonWebEndpointHtmlTable.Text, TextDataFormat.Text);
                break;
            case "AnonWebExcel":
                Clipboard.SetText(AnonWebEndpointExcelFile.Text, TextDataFormat.Text);
                break;
        }

        // Sent after the switch whichever case ran, including when no case matched.
        WeakReferenceMessenger.Default.Send(new MsMessage("Copied to Clipboard", MsMessageStatus.Success));
    }
}
