using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Extensions;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.ViewModel.Dashboard;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TabControl;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace RalreLia.Wpf.View.Dashboard
{
    /// <summary>
    /// Interaction logic for DashboardDesignerView.xaml
    /// </summary>
    public partial class DashboardDesignerView : UserControl, IOnNavToPage
    {
        public DashboardDesignerView()
        {
            InitializeComponent();
            DataContext = Ioc.Default.GetService<DashboardDesignerViewModel>();
            // The handler uses the recipient argument r instead of capturing this, so the closure
            // does not keep the view alive against the messenger's weak reference.
            WeakReferenceMessenger.Default.Register<DashboardDesignerView, DashboardMessages.SelectWidget>(this, (r,m) => r.OnSelectWidgetIdChanged(m));
        }

        /// <summary>
        /// Scans every pair for a "lastpage" key, ignoring case, and loads the dashboard whose id
        /// follows the first underscore. For example, "Dashboard_42" becomes "dashboard_42", the
        /// slice after index 9 is "42", and dashboard 42 loads. Without an underscore, IndexOf
        /// returns -1, the slice starts at 0, parsing fails and nothing loads.
        /// </summary>
        public void OnNavTo(params KeyValuePair<string, string>[] list)
        {
            foreach (var pair in list)
            {
                if (pair.Key.TrimSafe().ToLower() == "lastpage")
                {
                    var val = pair.Value.TrimSafe().ToLower();
                    if (val.StartsWith("dashboard"))
                    {
                        if (int.TryParse(val[(val.IndexOf('_') + 1)..], out int itemId))
                        {
                            var vm = Ioc.Default.GetService<DashboardDesignerViewModel>();
                            vm.LoadDashboard(itemId);
                        }
                    }
                }
            }
        }

        public void OnSelectWidgetIdChanged(DashboardMessages.SelectWidget msg)
        {
            // Picks index 0 unless the ribbon currently shows a RadRibbonTab. In that case it
            // picks index 1 when the message carries a widget id, and 0 when it does not.
            var toSelect = DashboardRibbon.SelectedItem is not RadRibbonTab ? 0 : msg.WidgetId.HasValue ? 1 : 0;
            DashboardRibbon.SelectedIndex = toSelect;
        }

        private void OnRemoveTabClick(object sender, PreviewTabChangedEventArgs e)
        {
            // Runs before the tab is removed. Declining the confirmation sets Cancel, so the panel
            // stays.
            if (!ConfirmWindow.ShowWarning("Remove Panel", "Remove this Panel of Dashboard Widgets?", "Remove Panel"))
            {
                e.Cancel = true;
            }
        }

        private void AfterRemoveTabClick(object sender, TabChangedEventArgs e)
        {
            var viewModel = (DashboardDesignerViewModel)DataContext;
            // Removing the last panel is followed by adding a fresh one, so the designer is never
            // left with zero panels.
            if (viewModel.Panels.Count == 0)
            {
                viewModel.AddNewPanel();
            }
        }

        private void OnPanelReordered(object sender, ItemReorderedEventArgs e)
        {
            var viewModel = (DashboardDesignerViewModel)DataContext;

            // Update DisplayOrder for all panels based on their new position in PanelsTabControl
            int newDisplayOrder = 0;
            // Numbers panels 0, 1, 2 in tab order, matching by LocalGuid. A tab with no matching
            // view-model panel does not use up a number. Every item must be a
            // DashboardConfigPanel, or the cast throws.
            foreach (DashboardConfigPanel panel in PanelsTabControl.Items)
            {
                var matchingPanel = viewModel.Panels.FirstOrDefault(x => x.LocalGuid == panel.LocalGuid);
                if (matchingPanel != null)
                {
                    matchingPanel.DisplayOrder = newDisplayOrder++;
                }
            }
        }
    }
}
