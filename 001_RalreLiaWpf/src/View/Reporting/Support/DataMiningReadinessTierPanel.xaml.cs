/*
 * Code-behind for a readiness tier panel. It passes mouse-wheel scrolling from an inner control up
 * to its parent, and turns remove-button clicks into calls on the report view model's What-If
 * remove commands. It also shows or hides two Applications-only controls when the panel's data
 * context changes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.Reporting;
using RalreLia.Wpf.ViewModel.Reporting.Support;

namespace RalreLia.Wpf.View.Reporting.Support
{
    /// <summary>
    /// Interaction logic for DataMiningReadinessTierPanel.xaml
    /// </summary>
    public partial class DataMiningReadinessTierPanel
    {
        public DataMiningReadinessTierPanel()
        {
            InitializeComponent();
        }

        private void ProcessReadiness_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the event handled stops the inner control from scrolling itself. A copy is
            // then raised as a bubbling MouseWheelEvent on the parent, so the enclosing scroll
            // area scrolls instead.
            if (e.Handled) return;
            e.Handled = true;
            var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent, Source = sender,
            };
            (((Control)sender).Parent as UIElement)?.RaiseEvent(e2);
        }

        /// <summary>
        /// Removes one What-If id; the report's remove commands take the id with this tier's
        /// module id.
        /// </summary>
        private void RemoveWhatIfId_Click(object sender, RoutedEventArgs e)
        {
            // All three checks must pass or the click does nothing. The button's DataContext must
            // be a boxed int, and the view model is taken from the ItemsControl that generated
            // this panel as its item container.
            if (DataContext is not ReadinessTierPanel tier || sender is not FrameworkElement { DataContext: int id } button
                || ItemsControl.ItemsControlFromItemContainer(this)?.DataContext is not DataMiningReportViewModel vm)
                return;

            var remove = new KeyValuePair<int, int>(id, tier.ModuleId);
            // A Tag of "Ready" picks the ready command, and any other Tag, null included, picks
            // the Oos command; for example, id 7 on module 3 sends the pair (7, 3).
            if (Equals(button.Tag, "Ready"))
                vm.RemoveWhatIfReadyIdCommand.Execute(remove);
            else
                vm.RemoveWhatIfOosIdCommand.Execute(remove);
        }

        private void ReadinessPanel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is ReadinessTierPanel dataContext)
            {
                // Both toggles are visible only for the Applications module; if the new
                // DataContext is not a ReadinessTierPanel, their visibility stays as it was.
                IncludePendingApplications.Visibility = dataContext.ModuleId == (int)ModuleType.Applications ? Visibility.Visible : Visibility.Collapsed;
                ExcludeCoreApplications.Visibility = dataContext.ModuleId == (int)ModuleType.Applications ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
