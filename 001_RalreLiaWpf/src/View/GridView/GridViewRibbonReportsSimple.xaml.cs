/*
 * Builds the report menus of a ribbon group whose report logic matches GridViewRibbonReports, with
 * separate buttons for the blueprint action and the two ACE actions. A new ModuleTypeId runs the
 * static callback, which re-filters the shared report list and sets button visibility. The two
 * messenger handlers edit that list and re-filter for the module already set. Both groups work on
 * one collection from the main view model.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;

using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Wpf.Project.Messages.SharedMessages;

using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls;

using MainViewModel = RalreLia.Wpf.ViewModel.MainViewModel;

namespace RalreLia.Wpf.View.GridView;

public partial class GridViewRibbonReportsSimple : RadRibbonGroup
{
    /// <summary>
    /// The callback fires only when the effective value changes, so setting the same id again does
    /// not rebuild the menus.
    /// </summary>
    public static readonly DependencyProperty ModuleTypeIdProperty = DependencyProperty.Register(nameof(ModuleTypeId), typeof(int), typeof(GridViewRibbonReportsSimple), new PropertyMetadata(0, ModuleIdChangedCallback));

    public int ModuleTypeId
    {
        get => (int)GetValue(ModuleTypeIdProperty);
        set => SetValue(ModuleTypeIdProperty, value);
    }

    private void RefreshReports(int moduleId, DataMiningReport? updatedDmr = null, bool delete = false)
    {
        // The list is resolved on each call, so every refresh works on whatever list ProjectConfig
        // holds at that moment.
        var dataminingReports = Ioc.Default.GetService<MainViewModel>().ProjectConfig.DataminingReports;

        if (updatedDmr is not null)
        {
            // Only the first entry with this ReportId is removed. When both ribbon groups handle
            // the same message, the second removes the entry the first just added and adds it
            // back, so the update is not duplicated.
            var oldDmr = dataminingReports.FirstOrDefault(r => r.ReportDescription.ReportId == updatedDmr.ReportDescription.ReportId);

            if (oldDmr is not null)
                dataminingReports.Remove(oldDmr);

            if (!delete)
                dataminingReports.Add(updatedDmr);
        }

        var builtInReports = dataminingReports.Where(x => x.ReportDescription.IsBuiltIn && x.ReportDescription.ModuleId == moduleId).OrderBy(x => x.ReportDescription.ReportName);
        var myReports = dataminingReports.Where(x => x.ReportDescription.IsMyReport && x.ReportDescription.ModuleId == moduleId).OrderBy(x => x.ReportDescription.ReportName);
        var favouriteReports = dataminingReports.Where(x => x.ReportDescription.IsFavorite && x.ReportDescription.ModuleId == moduleId).OrderBy(x => x.ReportDescription.ReportName);

        BuiltInDmrMenuItem.ItemsSource = builtInReports;
        MyReportsDmrMenuItem.ItemsSource = myReports;
        FavouriteDmrMenuItem.ItemsSource = favouriteReports;

        // ItemsSource gets unevaluated queries over the live list, so the detail menus show the
        // groups above minus every entry whose DetailReportId is 0, evaluated when each menu reads
        // them.
        var builtInDetailReports = dataminingReports.Where(x => x.ReportDescription.IsBuiltIn && x.ReportDescription.ModuleId == moduleId)
            .Where(x => x.ReportDescription.DetailReportId != 0).OrderBy(x => x.ReportDescription.ReportName);
        var myDetailReports = dataminingReports.Where(x => x.ReportDescription.IsMyReport && x.ReportDescription.ModuleId == moduleId)
            .Where(x => x.ReportDescription.DetailReportId != 0).OrderBy(x => x.ReportDescription.ReportName);
        var favouriteDetailReports = dataminingReports.Where(x => x.ReportDescription.IsFavorite && x.ReportDescription.ModuleId == moduleId)
            .Where(x => x.ReportDescription.DetailReportId != 0).OrderBy(x => x.ReportDescription.ReportName);

        BuiltInSdrMenuItem.ItemsSource = builtInDetailReports;
        MyReportsSdrMenuItem.ItemsSource = myDetailReports;
        FavouriteSdrMenuItem.ItemsSource = favouriteDetailReports;
    }

    private static void ModuleIdChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var view = (GridViewRibbonReportsSimple) d;
        var moduleId = (int) e.NewValue;

        // The menus are rebuilt before visibility changes, and with no updatedDmr the list itself
        // is left as it is.
        view.RefreshReports(moduleId);

        if (!moduleId.IsCoreFiveModule())
        {
            view.ProjectionReportButton.Visibility = Visibility.Collapsed;
            view.LinkHistoryButton.Visibility = Visibility.Collapsed;
        }

        // Blueprint Report only available for Core 6 Modules
        if (!moduleId.IsCoreSixModule())
        {
            view.BlueprintReportButton.Visibility = Visibility.Collapsed;
        }

        // Both ACE items follow the same rule and appear only for the applications
        // module.
        view.AceRationalisationButton.Visibility = moduleId == (int) ModuleType.Applications ? Visibility.Visible : Visibility.Collapsed;
        view.AceNormalisationButton.Visibility = moduleId == (int) ModuleType.Applications ? Visibility.Visible : Visibility.Collapsed;
    }

    public GridViewRibbonReportsSimple()
    {
        // The weak messenger needs no unregistration when the control is discarded. The delete
        // handler passes the deleted report with delete set to true, so it is removed rather than
        // replaced.
        WeakReferenceMessenger.Default.Register<GridViewRibbonReportsSimple, DmrUpdated>(this,
            (r, m) => { r.RefreshReports(r.ModuleTypeId, m.UpdatedDmr); });
        WeakReferenceMessenger.Default.Register<GridViewRibbonReportsSimple, DmrDeleted>(this,
            (r, m) => { r.RefreshReports(r.ModuleTypeId, m.DeletedDmr, true); });

        InitializeComponent();
    }
}
