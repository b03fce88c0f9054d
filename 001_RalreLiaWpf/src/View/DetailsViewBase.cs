/*
 * A base class for module detail screens: it shows and orders the tabs of a Telerik tab control
 * from module tab settings, and it sends Ctrl+S, Ctrl+N and Ctrl+R to commands for the selected
 * tab. A subclass must call BuildModuleTabs, which stores the tab control; until then the
 * shortcuts do nothing and Dispose returns at once. Each shortcut is routed by the selected tab's
 * Name, either to the data context through IDetailsObservableObjectCommands or to a
 * CustomFormTabView that is the first child of the tab's Grid.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Project.CustomForms;
using RalreLia.Wpf.View.SharedTabs;
using RalreLia.Wpf.ViewModel;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View;

public class DetailsViewBase : UserControl, IDisposable
{
    /// <summary>
    /// Used only to choose the role that controls whether TabHiddenTab may be shown; the
    /// parameterless constructor leaves it at its default value.
    /// </summary>
    private readonly ModuleType _moduleType;
    private RadTabControl _tabControl;

    public int ClientWindowId { get; set; }

    /// <summary>
    /// Registers no key bindings, so Ctrl+S, Ctrl+N and Ctrl+R do nothing for instances built this
    /// way.
    /// </summary>
    public DetailsViewBase() { }
    public DetailsViewBase(ModuleType moduleType)
    {
        _moduleType = moduleType;
        // Each RoutedCommand is created here and is triggered only by its own key gesture; because
        // the bindings sit on this control, they react only while keyboard focus is inside it.
        CommandBindings.Add(new CommandBinding(new RoutedCommand
        {
            InputGestures = { new KeyGesture(Key.S, ModifierKeys.Control) }
        }, KeyGestureSave));
        CommandBindings.Add(new CommandBinding(new RoutedCommand
        {
            InputGestures = { new KeyGesture(Key.N, ModifierKeys.Control) }
        }, KeyGestureNew));
        CommandBindings.Add(new CommandBinding(new RoutedCommand
        {
            InputGestures = { new KeyGesture(Key.R, ModifierKeys.Control) }
        }, KeyGestureReload));
    }

    private void KeyGestureSave(object sender, ExecutedRoutedEventArgs e)
    {
        ActOnGesture(Shortcut.Save);
    }

    private void KeyGestureReload(object sender, ExecutedRoutedEventArgs e)
    {
        ActOnGesture(Shortcut.Reload);
    }

    private void KeyGestureNew(object sender, ExecutedRoutedEventArgs e)
    {
        ActOnGesture(Shortcut.New);
    }

    private enum Shortcut
    {
        Save,
        New,
        Reload
    }

    /// <summary>
    /// Only some pairs of tab and shortcut do anything: Save does nothing on Defects, Contacts and
    /// Attachments, New does nothing on the custom form tabs, and History reacts only to Reload.
    /// For example, Ctrl+N on TabDefects runs NewDefectCommand.
    /// </summary>
    private void ActOnGesture(Shortcut shortcut)
    {
        if (_tabControl?.SelectedItem == null) return;
        var tab = (RadTabItem)_tabControl?.SelectedItem;

        // This check comes before the switch, so the custom form tabs also need a data context
        // that implements the interface, even though they never use it.
        if (DataContext is not IDetailsObservableObjectCommands viewModel) return;
        switch (tab.Name)
        {
            case "TabDetails":
                switch (shortcut)
                {
                    case Shortcut.New:
                        viewModel.CreateNoteCommand.Execute(null);
                        break;
                    case Shortcut.Save:
                        viewModel.UpdateInstanceCommand.Execute(null);
                        break;
                    case Shortcut.Reload:
                        viewModel.ReloadInstanceCommand.Execute(null);
                        break;
                }
                break;
            case "TabDiscovery":
            case "TabHiddenTab":
            case "TabCustomTab1":
            case "TabCustomTab2":
                // Children[0] is read without a count check, so an empty Grid throws here. On
                // Reload, the form's CustomFormName is passed as the command parameter.
                if (tab.Content is not Grid grid) return;
                if (grid.Children[0] is not CustomFormTabView resultsViewer) return;
                switch (shortcut)
                {
                    case Shortcut.Save:
                        resultsViewer.Save();
                        break;
                    case Shortcut.Reload:
                        resultsViewer.ReloadCommand.Execute(resultsViewer.CustomFormName);
                        break;
                }
                break;
            case "TabDefects":
                switch (shortcut)
                {
                    case Shortcut.New:
                        viewModel.NewDefectCommand.Execute(null);
                        break;
                    case Shortcut.Reload:
                        viewModel.ReloadDefectsCommand.Execute(null);
                        break;
                }
                break;
            case "TabContacts":
                switch (shortcut)
                {
                    case Shortcut.New:
                        viewModel.ShowAddContactWindowCommand.Execute(null);
                        break;
                    case Shortcut.Reload:
                        viewModel.ReloadContactsCommand.Execute(null);
                        break;
                }
                break;
            case "TabAttachments":
                if (tab.Content is not Grid attachmentTab) return;
                // This only checks the tab's layout; the work itself is done by commands on the
                // data context.
                if (attachmentTab.Children[0] is not AttachmentsTabView) return;
                switch (shortcut)
                {
                    case Shortcut.New:
                        viewModel.AddAttachmentsCommand.Execute(null);
                        break;
                    case Shortcut.Reload:
                        viewModel.ReloadAttachmentsCommand.Execute(null);
                        break;
                }
                break;
            case "TabHistory":
                if (shortcut == Shortcut.Reload)
                    viewModel.GetHistoryCommand.Execute(null);
                break;
        }
    }

    /// <summary>
    /// Also adds a sort on Tag and selects the first visible tab, or the first item if none is
    /// visible.
    /// </summary>
    protected void BuildModuleTabs(RadTabControl tabControl, List<ModuleTabSetting> moduleConfigTabs)
    {
        _tabControl = tabControl;

        //Set tabs to hidden
        foreach (RadTabItem tabs in tabControl.Items)
        {
            // Tag 99 sorts tabs without a matching setting after the configured ones, which are
            // numbered upward from 2.
            tabs.Tag = 99;
            tabs.Visibility = Visibility.Collapsed;
        }

        //Make visible the tabs that are configured to be visible
        var tabOrder = 2;
        // Builds a new sorted list, so the caller's list is not reordered.
        moduleConfigTabs = [.. moduleConfigTabs.OrderBy(x => x.DisplayOrder)];
        foreach (var moduleTabSetting in moduleConfigTabs)
        {
            var tabName = $"Tab{moduleTabSetting.MsInternalName}";

            foreach (RadTabItem tab in tabControl.Items)
            {
                // Names match case-insensitively. Hidden configured tabs still get an order
                // number; with three settings, the tags are 2, 3 and 4.
                if (!string.Equals(tab.Name, tabName, System.StringComparison.CurrentCultureIgnoreCase)) continue;
                tab.Visibility = moduleTabSetting.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                tab.Tag = tabOrder;
                tabOrder++;

                // The hidden tab is shown only if the user has the role for this module, whatever
                // its setting says.
                if (tab.Name == "TabHiddenTab" &&
                    !Ioc.Default.GetService<MainViewModel>().Api.User.IsInRole(SecurityRoles.GetHiddenTabAccessRole(_moduleType)))
                {
                    tab.Visibility = Visibility.Collapsed;
                }
            }
        }

        //Sorting the tabs based on the tag property
        tabControl.Items.SortDescriptions.Add(new SortDescription("Tag", ListSortDirection.Ascending));

        //Selecting the first visible tab in the collection
        tabControl.SelectedItem = tabControl.Items.OfType<RadTabItem>().FirstOrDefault(t => t.Visibility == Visibility.Visible) ?? tabControl.Items[0];
    }

    public void Dispose()
    {
        // Does nothing if BuildModuleTabs was never called.
        if (_tabControl == null) return;
        foreach (RadTabItem item in _tabControl.Items)
        {
            // Any exception for one tab, including an empty Grid, is swallowed so the remaining
            // tabs are still disposed.
            try
            {
                if (item.Content is Grid grid)
                {
                    //Dispose the grids of all details tabs
                    if (grid.Children[0] is IDisposable grid1)
                        grid1.Dispose();
                }
            }
            catch { }
        }
    }
}
