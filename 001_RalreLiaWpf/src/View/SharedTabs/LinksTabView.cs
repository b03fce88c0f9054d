/*
 * Code-behind for a tab that lists link rows in a Telerik RadGridView, with column groups for
 * applications, user migrations, devices, mailboxes and bespoke items. The constructor names the
 * columns from project configuration. Setting LinkTabKey then rebinds the grid, the ribbon
 * toggles, their small menu twins and the context-menu actions to one LinkTabs entry of the
 * DataContext. A DataContext change hides the link toggles for modules the configuration hides and
 * for the view's own module. The process-colour toggle swaps cell style selectors on the process
 * columns, and grid selection is passed to the view model's command. Every binding is a path
 * string, so whatever the DataContext is must expose LinkTabs.
 */
using RalreLia.Shared;
using RalreLia.Shared.DataPipe;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Shared.Utils;
using RalreLia.Shared.Utils.Extensions;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.ValueConverters;
using RalreLia.Wpf.Project.Links;
using RalreLia.Wpf.View.UserControls;
using RalreLia.Wpf.ViewModel;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using RalreLia.Wpf.ViewModel.SharedTabs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.SharedTabs;

/// <summary>
/// Interaction logic for LinksTabView.xaml
/// </summary>
public partial class LinksTabView : UserControl
{
    public LinksTabView()
    {
        // Must run first: every named element used below, such as ShowRibbon, PrimaryGrid and the
        // columns, is created here.
        InitializeComponent();

        // Start state: ribbon toggle off, process colouring on.
        ShowRibbon.IsChecked = false;
        ProcessColorBtn.IsChecked = true;
        // Headers are set once, at construction, from the configuration as it stands now.
        SetColumnHeaders();
        // The link actions act on the rows selected here.
        PrimaryGrid.SelectionChanged += (_, _) => (DataContext as IDetailsObservableObjectCommands)?.LinksGridSelectionChangedCommand.Execute(PrimaryGrid.SelectedItems);
    }

    /// <summary>
    /// Each header is the DisplayName of the first DetailFields entry whose MsInternalName matches.
    /// First throws InvalidOperationException when nothing matches, so every name used here must
    /// exist in that module's field list. Process, SubProcess and ProcessStatus are looked up in
    /// each module's own list, so the same internal name can show a different header per module;
    /// Domain is likewise read separately for user migrations and devices.
    /// </summary>
    private void SetColumnHeaders()
    {
        // The shared MainViewModel comes from the CommunityToolkit default service provider, not
        // from DataContext. It must be registered before this view is built, or GetService returns
        // null and the first header line throws.
        var m = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<MainViewModel>();
        AppId.Header = m.ProjectConfig.Application.Settings.DetailFields.First(x => x.MsInternalName == "AppId").DisplayName;
        AppVendor.Header = m.ProjectConfig.Application.Settings.DetailFields.First(x => x.MsInternalName == "AppVendor").DisplayName;
        AppName.Header = m.ProjectConfig.Application.Settings.DetailFields.First(x => x.MsInternalName == "AppName").DisplayName;
        AppVersion.Header = m.ProjectConfig.Application.Settings.DetailFields.First(x => x.MsInternalName == "AppVersion").DisplayName;
        AppProcess.Header = m.ProjectConfig.Application.Settings.DetailFields.First(x => x.MsInternalName == "Process").DisplayName;
        AppSubProcess.Header = m.ProjectConfig.Application.Settings.DetailFields.First(x => x.MsInternalName == "SubProcess").DisplayName;
        AppProcessStatus.Header = m.ProjectConfig.Application.Settings.DetailFields.First(x => x.MsInternalName == "ProcessStatus").DisplayName;

        // User migration columns, from UserMigration settings.
        MigrationId.Header = m.ProjectConfig.UserMigration.Settings.DetailFields.First(x => x.MsInternalName == "MigrationId").DisplayName;
        FirstName.Header = m.ProjectConfig.UserMigration.Settings.DetailFields.First(x => x.MsInternalName == "FirstName").DisplayName;
        LastName.Header = m.ProjectConfig.UserMigration.Settings.DetailFields.First(x => x.MsInternalName == "LastName").DisplayName;
        SamAccount.Header = m.ProjectConfig.UserMigration.Settings.DetailFields.First(x => x.MsInternalName == "SamAccount").DisplayName;
        Domain.Header = m.ProjectConfig.UserMigration.Settings.DetailFields.First(x => x.MsInternalName == "Domain").DisplayName;
        UserProcess.Header = m.ProjectConfig.UserMigration.Settings.DetailFields.First(x => x.MsInternalName == "Process").DisplayName;
        UserSubProcess.Header = m.ProjectConfig.UserMigration.Settings.DetailFields.First(x => x.MsInternalName == "SubProcess").DisplayName;
        UserProcessStatus.Header = m.ProjectConfig.UserMigration.Settings.DetailFields.First(x => x.MsInternalName == "ProcessStatus").DisplayName;

        // Device columns; DeviceDomain reads the Device module's own "Domain" field.
        DeviceId.Header = m.ProjectConfig.Device.Settings.DetailFields.First(x => x.MsInternalName == "DeviceId").DisplayName;
        HostName.Header = m.ProjectConfig.Device.Settings.DetailFields.First(x => x.MsInternalName == "HostName").DisplayName;
        DeviceDomain.Header = m.ProjectConfig.Device.Settings.DetailFields.First(x => x.MsInternalName == "Domain").DisplayName;
        OperatingSystem.Header = m.ProjectConfig.Device.Settings.DetailFields.First(x => x.MsInternalName == "OperatingSystem").DisplayName;
        DeviceProcess.Header = m.ProjectConfig.Device.Settings.DetailFields.First(x => x.MsInternalName == "Process").DisplayName;
        DeviceSubProcess.Header = m.ProjectConfig.Device.Settings.DetailFields.First(x => x.MsInternalName == "SubProcess").DisplayName;
        DeviceProcessStatus.Header = m.ProjectConfig.Device.Settings.DetailFields.First(x => x.MsInternalName == "ProcessStatus").DisplayName;

        // Mailbox columns.
        MailId.Header = m.ProjectConfig.Mailbox.Settings.DetailFields.First(x => x.MsInternalName == "MailId").DisplayName;
        MailName1.Header = m.ProjectConfig.Mailbox.Settings.DetailFields.First(x => x.MsInternalName == "MailName1").DisplayName;
        MailName2.Header = m.ProjectConfig.Mailbox.Settings.DetailFields.First(x => x.MsInternalName == "MailName2").DisplayName;
        MailName3.Header = m.ProjectConfig.Mailbox.Settings.DetailFields.First(x => x.MsInternalName == "MailName3").DisplayName;
        MailProcess.Header = m.ProjectConfig.Mailbox.Settings.DetailFields.First(x => x.MsInternalName == "Process").DisplayName;
        MailSubProcess.Header = m.ProjectConfig.Mailbox.Settings.DetailFields.First(x => x.MsInternalName == "SubProcess").DisplayName;
        MailProcessStatus.Header = m.ProjectConfig.Mailbox.Settings.DetailFields.First(x => x.MsInternalName == "ProcessStatus").DisplayName;

        // Bespoke columns.
        BespokeId.Header = m.ProjectConfig.Bespoke.Settings.DetailFields.First(x => x.MsInternalName == "BespokeId").DisplayName;
        BespokeName1.Header = m.ProjectConfig.Bespoke.Settings.DetailFields.First(x => x.MsInternalName == "BespokeName1").DisplayName;
        BespokeName2.Header = m.ProjectConfig.Bespoke.Settings.DetailFields.First(x => x.MsInternalName == "BespokeName2").DisplayName;
        BespokeName3.Header = m.ProjectConfig.Bespoke.Settings.DetailFields.First(x => x.MsInternalName == "BespokeName3").DisplayName;
        BespokeProcess.Header = m.ProjectConfig.Bespoke.Settings.DetailFields.First(x => x.MsInternalName == "Process").DisplayName;
        BespokeSubProcess.Header = m.ProjectConfig.Bespoke.Settings.DetailFields.First(x => x.MsInternalName == "SubProcess").DisplayName;
        BespokeProcessStatus.Header = m.ProjectConfig.Bespoke.Settings.DetailFields.First(x => x.MsInternalName == "ProcessStatus").DisplayName;
    }

    /// <summary>
    /// Bindable LinkTabInstance value stored in the dependency property below; its default is null.
    /// </summary>
    public LinkTabInstance LinkTabInstance
    {
        get { return (LinkTabInstance)GetValue(LinkTabInstanceProperty); }
        set { SetValue(LinkTabInstanceProperty, value); }
    }
    /// <summary>
    /// Backing store for LinkTabInstance, registered on LinksTabView with no change callback.
    /// </summary>
    public static readonly DependencyProperty LinkTabInstanceProperty =
        DependencyProperty.Register("LinkTabInstance", typeof(LinkTabInstance), typeof(LinksTabView), new PropertyMetadata(null));

    /// <summary>
    /// Index of the LinkTabs entry this view shows. The default is 0, and WPF runs the change
    /// callback only when the value really changes, so assigning 0 to a new view builds no
    /// bindings; any other key, such as 2, does.
    /// </summary>
    public int LinkTabKey
    {
        get { return (int)GetValue(LinkTabKeyProperty); }
        set { SetValue(LinkTabKeyProperty, value); }
    }
    /// <summary>
    /// Backing store for LinkTabKey; LinkTabKeyChangedCallback does all the key-dependent wiring.
    /// </summary>
    public static readonly DependencyProperty LinkTabKeyProperty =
        DependencyProperty.Register("LinkTabKey", typeof(int), typeof(LinksTabView), new PropertyMetadata(0, LinkTabKeyChangedCallback));

    /// <summary>
    /// Rebuilds every binding that depends on the key. None of these bindings sets a Source, so
    /// each resolves against the element's inherited DataContext. The key is written into the path:
    /// key 3 gives "LinkTabs[3].Links". A new SetBinding replaces the earlier binding on the same
    /// property, so changing the key again moves everything to the new entry.
    /// </summary>
    private static void LinkTabKeyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        LinksTabView linksTabView = (LinksTabView)d;

        int LinkTab = (int)e.NewValue;

        // The reload command receives the same key as its parameter.
        linksTabView.ReloadButton.CommandParameter = LinkTab;

        // Grid rows are the Links collection of the selected entry.
        linksTabView.PrimaryGrid.SetBinding(RadGridView.ItemsSourceProperty, new Binding($"LinkTabs[{LinkTab}].Links"));

        // Large ribbon toggles bind two-way to the Include flags, so clicking one writes the flag
        // back to the LinkTabs entry.
        linksTabView.ApplicationLinkBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeAppLinks") { Mode = BindingMode.TwoWay });
        linksTabView.UserMigrationLinkBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeUserLinks") { Mode = BindingMode.TwoWay });
        linksTabView.DeviceLinkBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeDeviceLinks") { Mode = BindingMode.TwoWay });
        linksTabView.MailboxLinkBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeMailboxLinks") { Mode = BindingMode.TwoWay });
        linksTabView.BespokeLinkBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeBespokeLinks") { Mode = BindingMode.TwoWay });

        // The small menu items bind two-way to the same flags as the large toggles, so a change
        // made in either one reaches the other through the shared source property.
        linksTabView.ApplicationLinkBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeAppLinks") { Mode = BindingMode.TwoWay });
        linksTabView.UserMigrationLinkBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeUserLinks") { Mode = BindingMode.TwoWay });
        linksTabView.DeviceLinkBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeDeviceLinks") { Mode = BindingMode.TwoWay });
        linksTabView.MailboxLinkBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeMailboxLinks") { Mode = BindingMode.TwoWay });
        linksTabView.BespokeLinkBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeBespokeLinks") { Mode = BindingMode.TwoWay });

        // Filter toggles for link info, tags, rejected, archive-deleted, pending queue,
        // pre-rationalisation and affinity, bound the same two-way way.
        linksTabView.LinkInfoLinkBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Mode = BindingMode.TwoWay });
        linksTabView.LinkTagsBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkTags") { Mode = BindingMode.TwoWay });
        linksTabView.RejectedLinksBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeRejectedLinks") { Mode = BindingMode.TwoWay });
        linksTabView.ArchiveDeletedBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeArchiveDeleted") { Mode = BindingMode.TwoWay });
        linksTabView.PendingQueueBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludePendingQueue") { Mode = BindingMode.TwoWay });
        linksTabView.AppPreRationalisationBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].AppPreRationalisation") { Mode = BindingMode.TwoWay });
        linksTabView.AffinityBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeAffinity") { Mode = BindingMode.TwoWay });

        // Menu twins of the filter toggles above, bound to the same paths.
        linksTabView.LinkInfoLinkBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Mode = BindingMode.TwoWay });
        linksTabView.LinkTagsBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkTags") { Mode = BindingMode.TwoWay });
        linksTabView.RejectedLinksBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeRejectedLinks") { Mode = BindingMode.TwoWay });
        linksTabView.ArchiveDeletedBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeArchiveDeleted") { Mode = BindingMode.TwoWay });
        linksTabView.PendingQueueBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludePendingQueue") { Mode = BindingMode.TwoWay });
        linksTabView.AppPreRationalisationBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].AppPreRationalisation") { Mode = BindingMode.TwoWay });
        linksTabView.AffinityBtnSml.SetBinding(RadMenuItem.IsCheckedProperty, new Binding($"LinkTabs[{LinkTab}].IncludeAffinity") { Mode = BindingMode.TwoWay });

        // Binds straight to a Visibility property on the entry, so no converter is needed here.
        linksTabView.AppSupersededWarning.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].AppSupersededWarningVisibility"));

        // Each reject action is shown only while its matching Include flag is true, by way of
        // BoolToVisibilityConverter; each binding gets its own converter instance. Reject by link
        // id follows IncludeLinkInfo instead of a module flag.
        linksTabView.RejectAppsCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeAppLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RejectUsersCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeUserLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RejectDevicesCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeDeviceLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RejectMailCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeMailboxLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RejectBespokeCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeBespokeLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RejectByLinkIdCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Converter = new BoolToVisibilityConverter() });

        // Restore-rejected follows IncludeRejectedLinks; the per-module restore actions below
        // follow the same flags as the reject actions.
        linksTabView.RestoreRejectedCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeRejectedLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RestoreAppsCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeAppLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RestoreUsersCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeUserLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RestoreDevicesCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeDeviceLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RestoreMailCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeMailboxLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RestoreBespokeCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeBespokeLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RestoreByLinkIdCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Converter = new BoolToVisibilityConverter() });

        // Delete actions use the same flag-to-visibility rule as reject and restore.
        linksTabView.DeleteAppsCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeAppLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.DeleteUsersCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeUserLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.DeleteDevicesCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeDeviceLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.DeleteMailCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeMailboxLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.DeleteBespokeCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeBespokeLinks") { Converter = new BoolToVisibilityConverter() });
        linksTabView.DeleteByLinkIdCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Converter = new BoolToVisibilityConverter() });

        // Bound to the same flag as the link-info actions, but the converter gets the parameter
        // "NOT", which none of the other bindings here pass.
        linksTabView.MoreOptionsInfo.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Converter = new BoolToVisibilityConverter(), ConverterParameter = "NOT" });

        // Tag actions and setting the last used date appear only while IncludeLinkInfo is true.
        linksTabView.AddLinkTagsCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Converter = new BoolToVisibilityConverter() });
        linksTabView.RemoveLinkTagsCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Converter = new BoolToVisibilityConverter() });
        linksTabView.SetLastUsedDateCtxBtn.SetBinding(VisibilityProperty, new Binding($"LinkTabs[{LinkTab}].IncludeLinkInfo") { Converter = new BoolToVisibilityConverter() });
    }

    /// <summary>
    /// Gives each of the fifteen process columns the cell style selector for its module. Columns
    /// are matched by UniqueName, and the prefix chooses the resource; for example "UserSubProcess"
    /// starts with "User", so it gets UserProcessStatusCellStyleSelector. The five prefixes do not
    /// overlap, so at most one branch runs per column. Columns outside the list keep their
    /// selector.
    /// </summary>
    private void ProcessColor_Checked(object sender, RoutedEventArgs e)
    {
        List<string> columns = [
            "AppProcess", "AppSubProcess", "AppProcessStatus",
            "UserProcess", "UserSubProcess", "UserProcessStatus",
            "DeviceProcess", "DeviceSubProcess", "DeviceProcessStatus",
            "MailProcess", "MailSubProcess", "MailProcessStatus",
            "BespokeProcess", "BespokeSubProcess", "BespokeProcessStatus"
        ];

        // Walks the grid's current columns, so only columns already present when the toggle fires
        // are styled.
        foreach (Telerik.Windows.Controls.GridViewColumn column in PrimaryGrid.Columns)
        {
            foreach (var name in columns)
            {
                if (column.UniqueName == name)
                {
                    if (name.StartsWith("App"))
                    {
                        // FindResource searches upward from this control and throws if the key is
                        // not found, so all five selector resources must be reachable.
                        column.CellStyleSelector = (ConditionalStyleSelector)FindResource("AppProcessStatusCellStyleSelector");
                    }

                    if (name.StartsWith("User"))
                    {
                        column.CellStyleSelector = (ConditionalStyleSelector)FindResource("UserProcessStatusCellStyleSelector");
                    }

                    if (name.StartsWith("Device"))
                    {
                        column.CellStyleSelector = (ConditionalStyleSelector)FindResource("DeviceProcessStatusCellStyleSelector");
                    }

                    if (name.StartsWith("Mail"))
                    {
                        column.CellStyleSelector = (ConditionalStyleSelector)FindResource("MailProcessStatusCellStyleSelector");
                    }

                    if (name.StartsWith("Bespoke"))
                    {
                        column.CellStyleSelector = (ConditionalStyleSelector)FindResource("BespokeProcessStatusCellStyleSelector");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Undoes ProcessColor_Checked by clearing the selector on the same fifteen columns and leaves
    /// all other columns as they are.
    /// </summary>
    private void ProcessColor_Unchecked(object sender, RoutedEventArgs e)
    {
        List<string> columns = [
            "AppProcess", "AppSubProcess", "AppProcessStatus",
            "UserProcess", "UserSubProcess", "UserProcessStatus",
            "DeviceProcess", "DeviceSubProcess", "DeviceProcessStatus",
            "MailProcess", "MailSubProcess", "MailProcessStatus",
            "BespokeProcess", "BespokeSubProcess", "BespokeProcessStatus"
        ];

        foreach (Telerik.Windows.Controls.GridViewColumn column in PrimaryGrid.Columns)
        {
            foreach (var name in columns)
            {
                if (column.UniqueName == name)
                {
                    // With no selector, the cells use the grid's default cell style.
                    column.CellStyleSelector = null;
                }
            }
        }
    }

    /// <summary>
    /// Sets the visibility of the link toggles when the DataContext changes. Any other DataContext
    /// type returns at once and leaves the previous visibilities in place. The steps run in a fixed
    /// order: configuration first, then the view's own module is hidden, then the Add buttons copy
    /// the result. For example, in a Devices view with Applications visible in configuration,
    /// ApplicationLinkBtn stays visible while DeviceLinkBtn and AddDeviceLinkBtn are collapsed.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext is not CommonViewModelBase m)
        {
            return;
        }

        // Core is indexed by the ModuleType value cast to int, so its entries must be in the same
        // order as the enum's numeric values.
        ApplicationLinkBtn.Visibility = m.ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        ApplicationLinkBtnSml.Visibility = m.ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        UserMigrationLinkBtn.Visibility = m.ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        UserMigrationLinkBtnSml.Visibility = m.ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        DeviceLinkBtn.Visibility = m.ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        DeviceLinkBtnSml.Visibility = m.ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        MailboxLinkBtn.Visibility = m.ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        MailboxLinkBtnSml.Visibility = m.ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        BespokeLinkBtn.Visibility = m.ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        BespokeLinkBtnSml.Visibility = m.ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;

        // A module cannot link to itself, so its own toggle and menu item are hidden after the
        // configuration pass; a Module outside these five cases keeps the configuration result.
        switch (m.Module)
        {
            case ModuleType.Applications:
                ApplicationLinkBtn.Visibility = Visibility.Collapsed;
                ApplicationLinkBtnSml.Visibility = Visibility.Collapsed;
                break;
            case ModuleType.UserMigrations:
                UserMigrationLinkBtn.Visibility = Visibility.Collapsed;
                UserMigrationLinkBtnSml.Visibility = Visibility.Collapsed;
                break;
            case ModuleType.Devices:
                DeviceLinkBtn.Visibility = Visibility.Collapsed;
                DeviceLinkBtnSml.Visibility = Visibility.Collapsed;
                break;
            case ModuleType.Mailboxes:
                MailboxLinkBtn.Visibility = Visibility.Collapsed;
                MailboxLinkBtnSml.Visibility = Visibility.Collapsed;
                break;
            case ModuleType.BespokeModule:
                BespokeLinkBtn.Visibility = Visibility.Collapsed;
                BespokeLinkBtnSml.Visibility = Visibility.Collapsed;
                break;
        }

        // Must come after the switch so the Add buttons also hide the view's own module. They copy
        // the large toggles, which always share a visibility with their small twins.
        AddApplicationLinkBtn.Visibility = ApplicationLinkBtn.Visibility;
        AddUserMigrationLinkBtn.Visibility = UserMigrationLinkBtn.Visibility;
        AddDeviceLinkBtn.Visibility = DeviceLinkBtn.Visibility;
        AddMailboxLinkBtn.Visibility = MailboxLinkBtn.Visibility;
        AddBespokeLinkBtn.Visibility = BespokeLinkBtn.Visibility;
    }

    /// <summary>
    /// GetValueOrDefault treats an unset (null) IsChecked as false, so the ribbon collapses in that
    /// state.
    /// </summary>
    private void ShowRibbon_CheckedChanged(object sender, RoutedEventArgs e)
    {
        RibbonView.Visibility = ShowRibbon.IsChecked.GetValueOrDefault() ? Visibility.Visible : Visibility.Collapsed;
    }
}
