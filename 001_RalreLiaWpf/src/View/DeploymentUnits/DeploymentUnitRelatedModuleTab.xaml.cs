/*
 * Fills a Telerik grid with the columns of one of up to four modules related to a deployment unit,
 * and lets the user copy selected rows. When Details gets a non-null value, its TargetModuleId
 * goes to BuildGridColumns. That method reads the project config from the MainViewModel taken from
 * the IoC container, and uses RelatedTabNumber to pick the related module and its comma-separated
 * column list. It also binds the grid's ItemsSource to the matching RelatedItemsNList path on the
 * DataContext. It turns the names into column settings, and BuildGridColumnsInternal adds one
 * typed column for each. RelatedTabNumber is read at the moment Details changes.
 */
using System;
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
using CommunityToolkit.Mvvm.DependencyInjection;

namespace RalreLia.Wpf.View.DeploymentUnits;

/// <summary>
/// Interaction logic for DeploymentUnitRelatedModuleTab.xaml
/// </summary>
public partial class DeploymentUnitRelatedModuleTab : UserControl
{
    /// <summary>
    /// Becomes true only after BuildGridColumns runs to its end; from then on that method returns
    /// at once, so later Details changes never add the columns a second time.
    /// </summary>
    private bool  _gridConfigLoaded;
    /// <summary>
    /// Created on the first copy click that has rows selected, then reused for every later click.
    /// </summary>
    private AdvCopyWindow? _advCopyWindow;

    /// <summary>
    /// A change to Details runs DetailsChangedCallback; the default value is null.
    /// </summary>
    public static readonly DependencyProperty DetailsProperty = DependencyProperty.Register(nameof(Details), typeof(DeploymentUnitDetails),
        typeof(DeploymentUnitRelatedModuleTab),
        new PropertyMetadata(null, DetailsChangedCallback));

    /// <summary>
    /// A null new value, such as when Details is cleared, is ignored; any other value hands its
    /// target module id to BuildGridColumns.
    /// </summary>
    private static void DetailsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DeploymentUnitRelatedModuleTab? relatedModuleTab = (DeploymentUnitRelatedModuleTab) d;
        DeploymentUnitDetails? newDetailsValue = (DeploymentUnitDetails)e.NewValue;

        if(newDetailsValue == null)
            return;

        relatedModuleTab.BuildGridColumns(newDetailsValue.TargetModuleId);
    }

    public DeploymentUnitDetails Details
    {
        get => (DeploymentUnitDetails)GetValue(DetailsProperty);
        set => SetValue(DetailsProperty, value);
    }

    /// <summary>
    /// Chooses the related-module slot, 1 to 4, that this tab shows; the default 0 matches no case
    /// in BuildGridColumns, so no columns are built.
    /// </summary>
    public static readonly DependencyProperty RelatedTabNumberProperty = DependencyProperty.Register("RelatedTabNumber", typeof(int), 
        typeof(DeploymentUnitRelatedModuleTab), new PropertyMetadata(0));
    public int RelatedTabNumber
    {
        get => (int)GetValue(RelatedTabNumberProperty);
        set => SetValue(RelatedTabNumberProperty, value);
    }

    public DeploymentUnitRelatedModuleTab()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each early return before the end leaves _gridConfigLoaded false, so a later Details change
    /// tries again.
    /// </summary>
    public void BuildGridColumns(int targetModuleId)
    {
        if (_gridConfigLoaded) // Only ever load this once. 
            return;

        // Only target module ids 1 to 5 are handled; any other id returns at once.
        if (!new[] { 1, 2, 3, 4, 5 }.Contains(targetModuleId))
            return;

        var mainVm = Ioc.Default.GetService<MainViewModel>();

        // Stops when the deployment-unit config has no entry for this target module.
        if (!mainVm.ProjectConfig.DeploymentUnit.ModuleConfig.ContainsKey(targetModuleId))
            return;

        int relatedTabModuleId = 0;
        string relevantGridColums = "";
        // Each case reads that slot's related module id and column list, and binds ItemsSource to
        // the matching list property of the inherited DataContext.
        switch (RelatedTabNumber)
        {
            case 1:
                relatedTabModuleId = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].RelatedModule1Id.GetValueOrDefault();
                relevantGridColums = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].RelatedModule1GridColumns!;
                BindingOperations.SetBinding(RelatedItemsGridView, Telerik.Windows.Controls.DataControl.ItemsSourceProperty, new Binding("RelatedItems1List"));
                break;
            case 2:
                relatedTabModuleId = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].RelatedModule2Id.GetValueOrDefault();
                relevantGridColums = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].RelatedModule2GridColumns!;
                BindingOperations.SetBinding(RelatedItemsGridView, Telerik.Windows.Controls.DataControl.ItemsSourceProperty, new Binding("RelatedItems2List"));
                break;
            case 3:
                relatedTabModuleId = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].RelatedModule3Id.GetValueOrDefault();
                relevantGridColums = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].RelatedModule3GridColumns!;
                BindingOperations.SetBinding(RelatedItemsGridView, Telerik.Windows.Controls.DataControl.ItemsSourceProperty, new Binding("RelatedItems3List"));
                break;
            case 4:
                relatedTabModuleId = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].RelatedModule4Id.GetValueOrDefault();
                relevantGridColums = mainVm.ProjectConfig.DeploymentUnit.ModuleConfig[targetModuleId].RelatedModule4GridColumns!;
                BindingOperations.SetBinding(RelatedItemsGridView, Telerik.Windows.Controls.DataControl.ItemsSourceProperty, new Binding("RelatedItems4List"));
                break;
        }

        // A null related module id becomes 0 through GetValueOrDefault, so it stops here, as does
        // a RelatedTabNumber outside 1 to 4.
        if (relatedTabModuleId == 0) // Not used. 
            return;

        // For example " Title, Id ,title" becomes ["title", "id"]: each name is trimmed,
        // lowercased and kept once. A null column string leaves the list null, and no columns are
        // added.
        List<string?>? mainGridSelectedNames = relevantGridColums?.Split(',').Select(i => i.Trim().ToLower()).Distinct().ToList()!;

        int displayOrder = 0;
        var mainGridColumnSettings = new List<MainGridColumnSetting>();
        if (mainGridSelectedNames != null)
        {
            foreach (string? displayName in mainGridSelectedNames)
            {
                // Names are matched without regard to case against the related module's settings,
                // not the target module's; only the first match is taken, and a name with no match
                // uses no display order.
                foreach (MainGridColumnSetting? item in mainVm.ProjectConfig.Core[relatedTabModuleId].GridColumns)
                {
                    if (item.MsInternalName.ToLower() == displayName)
                    {
                        MainGridColumnSetting? newItem = item.ShallowCopy();
                        newItem.IsVisibleGrid = true;
                        // displayOrder follows the order of the configured names: with "title,id",
                        // Title gets 0 and Id gets 1.
                        newItem.DisplayOrderGrid = displayOrder;
                        mainGridColumnSettings.Add(newItem);
                        displayOrder++;
                        break;
                    }
                }
            }
        }

        BuildGridColumnsInternal(mainGridColumnSettings);

        // Set even when no name matched, so a config that yields nothing is not tried again.
        _gridConfigLoaded = true;
    }

    /// <summary>
    /// Adds one column per visible setting, in list order; it does not sort by DisplayOrderGrid and
    /// does not clear columns already in the grid.
    /// </summary>
    public void BuildGridColumnsInternal(List<MainGridColumnSetting> items)
    {
        foreach (MainGridColumnSetting item in items)
        {
            if (item.IsVisibleGrid)
            {
                string? actualField = item.MsInternalName;

                // Settings of type userlist, and the CreatedBy field, bind to the property with
                // "DisplayName" appended, for example CreatedBy binds to CreatedByDisplayName.
                if (item.MsControlType.ToLower() == "userlist")
                    actualField = actualField + "DisplayName";

                if (item.MsInternalName.ToLower() == "createdby")
                    actualField = actualField + "DisplayName";

                Telerik.Windows.Controls.GridViewDataColumn? newField = new()
                {
                    Header = item.DisplayName,
                    DataMemberBinding = new Binding(actualField),
                };

                // These id fields, compared with case, get no column: the column object is built
                // but never added to the grid.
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
                    // Any other control type leaves DataType unset; only datetime also takes the
                    // configured format string.
                    switch (item.MsControlType.ToLower())
                    {
                        case "datetime":
                            newField.DataType = typeof(DateTime);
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

                    RelatedItemsGridView.Columns.Add(newField);
                }
            }
        }
    }

    /// <summary>
    /// With no rows selected, shows a message and stops; otherwise the shared window loads this
    /// grid and is shown modally only when LoadGridView returns true.
    /// </summary>
    private void ScheduleGridCopy_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        if (RelatedItemsGridView?.SelectedItems == null || RelatedItemsGridView.SelectedItems.Count == 0)
        {
            MessageBox.Show("No rows selected");
            return;
        }

        _advCopyWindow ??= new AdvCopyWindow();

        if (_advCopyWindow.LoadGridView(RelatedItemsGridView!))
            _advCopyWindow.ShowDialog();
    }
}
