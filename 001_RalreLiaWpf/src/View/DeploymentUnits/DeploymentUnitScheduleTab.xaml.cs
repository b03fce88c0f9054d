/*
 * Fills the Telerik schedule grid of a deployment unit with columns taken from the target module's
 * own grid settings, and lets the user copy selected rows. A change to Details passes the new
 * value, null or not, to BuildGridColumns. That method reads DuScheduleGridColumns from the
 * MainViewModel in the IoC container and falls back to six default names when none are set. It
 * always adds isarchived, then builds settings that BuildGridColumnsInternal turns into typed
 * columns. The grid's ItemsSource is not set here.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace RalreLia.Wpf.View.DeploymentUnits;

/// <summary>
/// Interaction logic for DeploymentUnitScheduleTab.xaml
/// </summary>
public partial class DeploymentUnitScheduleTab : UserControl
{
    /// <summary>
    /// Set once columns have been built, so later Details changes add nothing more.
    /// </summary>
    private bool  _gridConfigLoaded;
    /// <summary>
    /// Created on the first copy click that has rows selected, then reused.
    /// </summary>
    private AdvCopyWindow? _advCopyWindow;

    public static readonly DependencyProperty DetailsProperty = DependencyProperty.Register(nameof(Details), typeof(DeploymentUnitDetails),
        typeof(DeploymentUnitScheduleTab),
        new PropertyMetadata(null, DetailsChangedCallback));

    /// <summary>
    /// The null check is left to BuildGridColumns, so clearing Details ends there without effect.
    /// </summary>
    private static void DetailsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DeploymentUnitScheduleTab? scheduleTab = (DeploymentUnitScheduleTab) d;
        DeploymentUnitDetails? newDetailsValue = (DeploymentUnitDetails) e.NewValue;

        scheduleTab.BuildGridColumns(newDetailsValue!);
    }

    public DeploymentUnitDetails Details
    {
        get => (DeploymentUnitDetails)GetValue(DetailsProperty);
        set => SetValue(DetailsProperty, value);
    }

    public DeploymentUnitScheduleTab()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A null details, a target id outside 1 to 5, or a missing config entry returns early with the
    /// flag still false, so a later call can try again.
    /// </summary>
    public void BuildGridColumns(DeploymentUnitDetails details)
    {
        if (_gridConfigLoaded) // Only ever load this once. 
            return;

        if (details == null)
            return;

        int targetModuleId = details.TargetModuleId;

        if (!new[] { 1, 2, 3, 4, 5 }.Contains(targetModuleId))
            return;

        var mainVm = Ioc.Default.GetService<MainViewModel>();

        if (!mainVm.ProjectConfig.DeploymentUnit.ModuleConfig.ContainsKey(targetModuleId))
            return;

        string? relevantGridColums = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].DuScheduleGridColumns;
        // For example "Title , ID,title" becomes ["title", "id"]; a null setting gives null here.
        List<string?>? mainGridSelectedNames = relevantGridColums?.Split(',').Select(i => i.Trim().ToLower()).Distinct().ToList()!;
        // Only a null setting or an empty list falls back to the defaults; an empty string splits
        // into one blank name, so no defaults are used and no column matches that name.
        if (mainGridSelectedNames == null || mainGridSelectedNames.Count == 0)
        {
            mainGridSelectedNames = new List<string?>() { "id", "title", "deployunitslotstart", "deployunitslotend", "process", "subprocess" }; // Artifically create default values
        }

        // Added at the end unless already listed, so with the defaults IsArchived gets display
        // order 6.
        if (!mainGridSelectedNames.Contains("isarchived")) // Always ensure that IsArchived is selected
            mainGridSelectedNames.Add("isarchived");

        int displayOrder = 0;
        var mainGridColumnSettings = new List<MainGridColumnSetting>();
        foreach (string? displayName in mainGridSelectedNames)
        {
            // Matching ignores case and takes the first setting found; names with no match are
            // skipped without using a display order.
            foreach (MainGridColumnSetting? item in mainVm.ProjectConfig.Core[targetModuleId].GridColumns)
            {
                if (item.MsInternalName.ToLower() == displayName)
                {
                    MainGridColumnSetting? newItem = item.ShallowCopy();
                    newItem.IsVisibleGrid = true;
                    newItem.DisplayOrderGrid = displayOrder;
                    mainGridColumnSettings.Add(newItem);
                    displayOrder++;
                    break;
                }
            }
        }

        BuildGridColumnsInternal(mainGridColumnSettings);

        // Set even if no names matched, so nothing is tried again.
        _gridConfigLoaded = true;
    }

    /// <summary>
    /// Adds columns in list order without clearing the grid or sorting by DisplayOrderGrid.
    /// </summary>
    public void BuildGridColumnsInternal(List<MainGridColumnSetting> items)
    {
        foreach (MainGridColumnSetting item in items)
        {
            if (item.IsVisibleGrid)
            {
                string actualField = item.MsInternalName;

                // userlist fields and CreatedBy bind to their "DisplayName" property, for example
                // CreatedByDisplayName.
                if (item.MsControlType.ToLower() == "userlist")
                    actualField = actualField + "DisplayName";

                if (item.MsInternalName.ToLower() == "createdby")
                    actualField = actualField + "DisplayName";

                GridViewDataColumn? newField = new()
                {
                    Header = item.DisplayName,
                    DataMemberBinding = new Binding(actualField),
                };

                // These id fields, compared with case, are never added as columns.
                if (item.MsInternalName == "AppId"
                    || item.MsInternalName == "MigrationId"
                    || item.MsInternalName == "DeviceId"
                    || item.MsInternalName == "DeployUnitId"
                    || item.MsInternalName == "MailId"
                    || item.MsInternalName == "BespokeId"
                    || item.MsInternalName == "DefectId"
                    || item.MsInternalName == "ContactId")
                {
                    // Do Nothing.
                }
                else
                {
                    // Types not listed keep the column's default DataType; datetime also applies
                    // FormatString.
                    switch (item.MsControlType.ToLower())
                    {
                        case "datetime":
                            newField.DataType = typeof(System.DateTime);
                            newField.DataFormatString = item.FormatString;
                            break;
                        case "bool":
                            newField.DataType = typeof(bool);
                            break;
                        case "decimal":
                            newField.DataType = typeof(decimal);
                            break;
                        case "int":
                            newField.DataType = typeof(int);
                            break;
                        case "long":
                            newField.DataType = typeof(long);
                            break;
                    }

                    ScheduleGridView.Columns.Add(newField);
                }
            }
        }
    }

    /// <summary>
    /// Needs at least one selected row; the window is shown only if LoadGridView returns true.
    /// </summary>
    private void ScheduleGridCopy_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        if (ScheduleGridView?.SelectedItems == null || ScheduleGridView.SelectedItems.Count == 0)
        {
            MessageBox.Show("No rows selected");
            return;
        }

        _advCopyWindow ??= new AdvCopyWindow();

        if (_advCopyWindow.LoadGridView(ScheduleGridView!))
            _advCopyWindow.ShowDialog();
    }
}
