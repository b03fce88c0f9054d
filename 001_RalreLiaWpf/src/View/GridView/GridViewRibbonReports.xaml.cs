/*
 * Fills a ribbon group's report menus with the project's reports for one module and hides the
 * actions that module lacks. Setting ModuleTypeId runs the change callback, which rebuilds the
 * menus and sets button visibility. DmrUpdated and DmrDeleted messages edit the report list and
 * rebuild the menus for the current module. That list lives in the main view model's project
 * config, and GridViewRibbonReportsSimple edits the same collection.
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

public partial class GridViewRibbonReports : RadRibbonGroup
{
    /// <summary>
    /// With a default of 0 the callback does not run until a different value is set, so the menus
    /// stay empty until a module id arrives.
    /// </summary>
    public static readonly DependencyProperty ModuleTypeIdProperty = DependencyProperty.Register(nameof(ModuleTypeId), typeof(int), typeof(GridViewRibbonReports), new PropertyMetadata(0, ModuleIdChangedCallback));

    public int ModuleTypeId
    {
        get => (int)GetValue(ModuleTypeIdProperty);
        set => SetValue(ModuleTypeIdProperty, value);
    }

    /// <summary>
    /// When updatedDmr is given, the entry with its ReportId is replaced, or removed when delete is
    /// true; when it is null, the list is only re-filtered. Deleting a report that is not in the
    /// list changes nothing and still refreshes the menus.
    /// </summary>
    private void RefreshReports(int moduleId, DataMiningReport? updatedDmr = null, bool delete = false)
    {
        var dataminingReports = Ioc.Default.GetService<MainViewModel>().ProjectConfig.DataminingReports;

        if (updatedDmr is not null)
        {
            // The match needs only the same ReportId, so an update that renames a report replaces
            // the old entry.
            var oldDmr = dataminingReports.FirstOrDefault(r => r.ReportDescription.ReportId == updatedDmr.ReportDescription.ReportId);

            if (oldDmr is not null)
                dataminingReports.Remove(oldDmr);

            if (!delete)
                dataminingReports.Add(updatedDmr);
        }

        // These are deferred queries: a menu enumerates the list when it reads ItemsSource and
        // gets no change events, so edits show only after the next call assigns fresh queries. A
        // report that is both built-in and favourite appears in both menus.
        var builtInReports = dataminingReports.Where(x => x.ReportDescription.IsBuiltIn && x.ReportDescription.ModuleId == moduleId).OrderBy(x => x.ReportDescription.ReportName);
        var myReports = dataminingReports.Where(x => x.ReportDescription.IsMyReport && x.ReportDescription.ModuleId == moduleId).OrderBy(x => x.ReportDescription.ReportName);
        var favouriteReports = dataminingReports.Where(x => x.ReportDescription.IsFavorite && x.ReportDescription.ModuleId == moduleId).OrderBy(x => x.ReportDescription.ReportName);

        BuiltInDmrMenuItem.ItemsSource = builtInReports;
        MyReportsDmrMenuItem.ItemsSource = myReports;
        FavouriteDmrMenuItem.ItemsSource = favouriteReports;

        // The detail menus take the same groups minus the entries whose DetailReportId is 0. For
        // example, a built-in report with DetailReportId 0 is in BuiltInDmrMenuItem but not in
        // BuiltInSdrMenuItem.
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
        var view = (GridViewRibbonReports) d;
        var moduleId = (int) e.NewValue;

        view.RefreshReports(moduleId);

        if (!moduleId.IsCoreFiveModule())
        {
            view.ProjectionReportButton.Visibility = Visibility.Collapsed;
            view.LinkHistoryButton.Visibility = Visibility.Collapsed;
        }

        // Blueprint Report only available for Core 6 Modules
        if (!moduleId.IsCoreSixModule())
        {
            view.LaunchBlueprintReportCommand.Visibility = Visibility.Collapsed;
        }

        // ACE is the one action that is both shown and hidden here, and only for the applications
        // module.
        view.AceButton.Visibility = moduleId == (int) ModuleType.Applications ? Visibility.Visible : Visibility.Collapsed;
    }

    public GridViewRibbonReports()
    {
        // The handlers use their r argument rather than this, so the lambdas capture nothing and
        // the weak messenger does not keep the control alive.
        WeakReferenceMessenger.Default.Register<GridViewRibbonReports, DmrUpdated>(this,
            (r, m) => { r.RefreshReports(r.ModuleTypeId, m.UpdatedDmr); });
        WeakReferenceMessenger.Default.Register<GridViewRibbonReports, DmrDeleted>(this,
            (r, m) => { r.RefreshReports(r.ModuleTypeId, m.DeletedDmr, true); });

        InitializeComponent();
    }
}
