using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Dashboard;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Dashboard.Support;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.Dashboard
{
    /// <summary>
    /// Shows a saved dashboard: one tab per panel, each holding its widgets. A panel's data is
    /// fetched when its tab is first shown, and again, bypassing the server's cache, from the
    /// reload button on its tab header.
    /// </summary>
    public partial class DashboardView : UserControl
    {
        public ObservableIsBusy IsBusy { get; } = new() { BusyContent = "Loading Dashboard" };

        public DashboardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Id 0 asks the server for the default dashboard.
        /// </summary>
        public void LoadDashboard(int dashboardId)
        {
            TaskUtilities.FireAndForgetAsync(LoadDashboardTask(dashboardId), IsBusy, "Loading Dashboard...");
        }

        /// <summary>
        /// Old panels are cleared only after the fetch returns, so the previous dashboard stays on
        /// screen while loading. A null result leaves the view empty and sends an error message.
        /// </summary>
        public async Task LoadDashboardTask(int dashboardId)
        {
            var main = Ioc.Default.GetService<MainViewModel>();
            var dashboard = await main.Api.Dashboards.GetDashboardConfigAsync(dashboardId);

            ClearPanels();
            if (dashboard == null)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage($"Dashboard {dashboardId} could not be loaded", MsMessageStatus.Error));
                return;
            }

            DashboardTitle.Text = dashboard.Title;
            // Tabs follow DisplayOrder. Widgets follow the order of PanelItems as received.
            foreach (var panel in dashboard.Panels.OrderBy(x => x.DisplayOrder))
            {
                var displayPanel = new DashboardDisplayPanel(panel);
                foreach (var item in panel.PanelItems)
                {
                    displayPanel.Widgets.Add(displayPanel.CreateWidget(item));
                }

                // ReloadPanel_OnClick expects the panel id as the header button's
                // CommandParameter.
                PanelsTabControl.Items.Add(new RadTabItem
                {
                    Header = DashboardUtilities.TabHeader(panel.TabHeader, panel.PanelId, ReloadPanel_OnClick),
                    Content = displayPanel
                });
            }

            // Selecting the first tab loads its data through the selection handler.
            if (PanelsTabControl.Items.Count > 0)
            {
                PanelsTabControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Fetches a panel's content and hands each widget the data points of its own panel item.
        /// </summary>
        public async Task LoadPanelDataTask(DashboardDisplayPanel panel, bool useCache)
        {
            panel.IsBusy.IsBusy = true;
            try
            {
                var main = Ioc.Default.GetService<MainViewModel>();
                var data = await main.Api.Dashboards.GetPanelDataAsync(panel.DashboardPanel.PanelId, useCache);
                var points = data?.WidgetData ?? new List<DashboardWidgetData>();

                foreach (var widget in panel.Widgets)
                {
                    // A widget with no matching ItemId gets an empty list.
                    widget.LoadData(points.Where(x => x.ItemId == widget.WidgetInfo.ItemId).ToList());
                }

                // This is reached only when the fetch did not throw. A throw leaves the flag
                // false, so selecting the tab again retries.
                panel.DataIsLoaded = true;
            }
            finally
            {
                panel.IsBusy.IsBusy = false;
            }
        }

        private void LoadSelectedPanel()
        {
            // Selection fetches only panels not yet loaded, and through the cache. The reload
            // button is what bypasses the cache.
            if ((PanelsTabControl.SelectedItem as RadTabItem)?.Content is DashboardDisplayPanel { DataIsLoaded: false } panel)
            {
                TaskUtilities.FireAndForgetSafeAsync(LoadPanelDataTask(panel, true));
            }
        }

        private void PanelsTabControl_OnSelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            LoadSelectedPanel();
        }

        private void ReloadPanel_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicks from anything but a RadPathButton holding an int id are ignored.
            if ((sender as RadPathButton)?.CommandParameter is not int panelId)
            {
                return;
            }

            // The panel is found by id rather than by the selected tab, so a reload works from any
            // tab's header.
            var panel = PanelsTabControl.Items.OfType<RadTabItem>().Select(x => x.Content).OfType<DashboardDisplayPanel>()
                .FirstOrDefault(x => x.DashboardPanel.PanelId == panelId);
            if (panel != null)
            {
                TaskUtilities.FireAndForgetSafeAsync(LoadPanelDataTask(panel, false));
            }
        }

        /// <summary>
        /// Panels are disposed before the items are cleared, because once the items are cleared
        /// they can no longer be reached.
        /// </summary>
        private void ClearPanels()
        {
            foreach (var panel in PanelsTabControl.Items.OfType<RadTabItem>().Select(x => x.Content).OfType<DashboardDisplayPanel>())
            {
                panel.Dispose();
            }

            PanelsTabControl.Items.Clear();
            DashboardTitle.Text = string.Empty;
        }
    }
}
