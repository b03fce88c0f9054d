using System;
using System.Collections.Generic;
using System.Linq;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Asks which deployment-unit slot values to set on the selected items: each value is sent only
/// when its box is ticked (the Specified flags of DeploymentUnitSlotUpdate).
/// </summary>
public partial class DeploymentUnitUpdateSlotWindow : ProjectWindowBase
{
    public DeploymentUnitUpdateSlotWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Resets the form for items of the given module.
    /// </summary>
    public void LoadForm(SettingsCollection moduleConfig)
    {
        // Every value and its Specified box are reset, so a window reused for another selection
        // starts with nothing to send.
        DialogResult = false;
        Header = $"Update {moduleConfig.ModuleSettings.SingularName} Slot";
        SlotStartSpecified.IsChecked = false;
        SlotStart.SelectedValue = null;
        SlotEndSpecified.IsChecked = false;
        SlotEnd.SelectedValue = null;
        SelfScheduleIsLockedSpecified.IsChecked = false;
        SelfScheduleIsLocked.IsChecked = false;
        AllowExpiredSelfScheduleSpecified.IsChecked = false;
        AllowExpiredSelfSchedule.IsChecked = false;
        IsSchedulingExceptionSpecified.IsChecked = false;
        IsSchedulingException.IsChecked = false;
    }

    /// <summary>
    /// An unticked value is still passed, but with its Specified flag false. An indeterminate box
    /// counts as unticked. A specified slot may carry a null SelectedValue.
    /// </summary>
    public DeploymentUnitSlotUpdate GetUpdate(int instanceId)
    {
        return new DeploymentUnitSlotUpdate(instanceId,
            SlotStartSpecified.IsChecked == true, SlotStart.SelectedValue,
            SlotEndSpecified.IsChecked == true, SlotEnd.SelectedValue,
            SelfScheduleIsLockedSpecified.IsChecked == true, SelfScheduleIsLocked.IsChecked == true,
            AllowExpiredSelfScheduleSpecified.IsChecked == true, AllowExpiredSelfSchedule.IsChecked == true,
            IsSchedulingExceptionSpecified.IsChecked == true, IsSchedulingException.IsChecked == true);
    }

    /// <summary>
    /// Every item gets the same values from the form. An empty id list gives an empty list.
    /// </summary>
    public List<DeploymentUnitSlotUpdate> GetUpdates(List<int> instanceIds)
    {
        return instanceIds.Select(GetUpdate).ToList();
    }

    private void Update_Click(object sender, EventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
