using System.Windows;
using RalreLia.Shared.Project.Reporting.Support;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Reporting.Support;

/// <summary>
/// Lets the user pick between a loaded report's own data source and the current one. Closing the
/// window without choosing keeps the current one.
/// </summary>
public partial class ChooseBetweenTwoDataSourcesWindowView : ProjectWindowBase
{
    public ChooseBetweenTwoDataSourcesWindowView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// True when the report's saved data source was chosen.
    /// </summary>
    public bool UseDrmDataSource { get; private set; }

    public void Init(ReportDataSource dmrDataSource, ReportDataSource uiDataSource)
    {
        UseDrmDataSource = false;
        DmrDataSource.Text = dmrDataSource.ToJson();
        UiDataSource.Text = uiDataSource.ToJson();
    }

    private void UseDmr_Click(object sender, RoutedEventArgs e)
    {
        UseDrmDataSource = true;
        DialogResult = true;
        Close();
    }

    private void UseUi_Click(object sender, RoutedEventArgs e)
    {
        UseDrmDataSource = false;
        DialogResult = true;
        Close();
    }
}
