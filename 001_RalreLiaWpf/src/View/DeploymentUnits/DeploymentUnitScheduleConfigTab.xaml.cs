/*
 * Code-behind for a tab that pairs a Telerik grid of schedule configs with a schedule view that
 * users cannot edit directly. A scroll message brings the first slot appointment into view, and
 * edited grid cells are committed and then revalidated. These steps act only when the DataContext
 * is a DeploymentUnitDetailsViewModel.
 */
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.ViewModel.DeploymentUnits;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace RalreLia.Wpf.View.DeploymentUnits;

/// <summary>
/// Interaction logic for DeploymentUnitScheduleConfigTab.xaml
/// </summary>
public partial class DeploymentUnitScheduleConfigTab : UserControl
{
    public DeploymentUnitScheduleConfigTab()
    {
        InitializeComponent();
        // The weak registration lets the tab be collected without unregistering. The handler
        // receives the tab as r, so the lambda captures no instance.
        WeakReferenceMessenger.Default.Register<DeploymentUnitScheduleConfigTab, ScrollCalAppointmentsIntoView>(this, (r, m) => { r.ScrollIntoView(m); });
    }

    /// <summary>
    /// Commits any open cell edit when the pointer leaves the grid.
    /// </summary>
    private void ScheduleConfigsGridView_OnMouseLeave(object sender, MouseEventArgs e)
    {
        ((RadGridView)sender).CommitEdit();
    }

    private void ScheduleView_ShowDialog(object sender, ShowDialogEventArgs e)
    {
        switch (e.DialogViewModel)
        {
            // Only appointment dialogs are cancelled; other dialog types still open.
            case AppointmentDialogViewModel:
                e.Cancel = true;
                break;
        }
    }

    private void ScheduleView_AppointmentEditing(object sender, AppointmentEditingEventArgs e)
    {
        e.Cancel = true;
    }

    /// <summary>
    /// The message content is unused. With a null or empty appointment list, nothing scrolls.
    /// </summary>
    private void ScrollIntoView(ScrollCalAppointmentsIntoView obj)
    {
        switch (DataContext)
        {
            case DeploymentUnitDetailsViewModel vm:
                {
                    if (vm.SlotCalAppointments != null)
                    {
                        var firstApp = vm.SlotCalAppointments.FirstOrDefault();
                        if (firstApp != null)
                        {
                            ScheduleView.ScrollIntoView(firstApp);
                        }
                    }
                    break;
                }
        }
    }

    private void DeploymentUnitScheduleConfigsGridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
    {
        switch (DataContext)
        {
            case DeploymentUnitDetailsViewModel vm:
                {
                    // With a null ScheduleConfig, validation is skipped.
                    vm.ScheduleConfig?.ValidateSlotConfig();
                    break;
                }
        }

    }

    private void CancelTextInput(object sender, TextCompositionEventArgs e)
    {
        // Marking the input handled discards typed characters.
        e.Handled = true;
    }
}
