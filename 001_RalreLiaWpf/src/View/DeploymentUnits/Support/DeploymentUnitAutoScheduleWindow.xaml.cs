/*
 * Dialog for choosing a scheduling range. LoadForm limits both date pickers to the range between
 * startTime and endTime, preselects those two ends, and sets the percentage to 100. Save and
 * Cancel close the window with DialogResult true or false for the caller to read.
 */
using System;
using System.Windows;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.DeploymentUnits.Support;

/// <summary>
/// Form to simplify schedule system
/// </summary>
public partial class DeploymentUnitAutoScheduleWindow : ProjectWindowBase
{
    public DeploymentUnitAutoScheduleWindow()
    {
        InitializeComponent();
    }

    public void LoadForm(DateTime? startTime, DateTime? endTime)
    {
        ScheduleFrom.SelectedValue = startTime;
        ScheduleFrom.SelectableDateStart = startTime;
        ScheduleFrom.SelectableDateEnd = endTime;

        ScheduleTo.SelectedValue = endTime;
        ScheduleTo.SelectableDateStart = startTime;
        ScheduleTo.SelectableDateEnd = endTime;

        this.PercentToSchedule.Value = 100;
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        this.DialogResult = false;
        this.Close();
    }

    /// <summary>
    /// The caller reads the chosen values from the controls after ShowDialog returns true.
    /// </summary>
    private void Save_Click(object sender, EventArgs e)
    {
        this.DialogResult = true;
        this.Close();
    }
}
