using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.DeploymentUnits;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.DeploymentUnits;

/// <summary>
/// Details of one deployment unit, in a grid page tab or a window of its own. Besides the shared
/// tabs it has the schedule, the schedule config and the four related module tabs.
/// </summary>
public class DeploymentUnitDetailsView : ModuleDetailsView
{
    public DeploymentUnitDetailsView() : this(true)
    {
    }

    /// <param name="showTitleBox">False in a grid page tab, whose header already names the item.</param>
    public DeploymentUnitDetailsView(bool showTitleBox) : base(ModuleType.DeploymentUnits, showTitleBox, DeploymentUnitTabs())
    {
    }

    private static IEnumerable<RadTabItem> DeploymentUnitTabs()
    {
        var scheduleTab = new DeploymentUnitScheduleTab();
        scheduleTab.SetBinding(DeploymentUnitScheduleTab.DetailsProperty, new Binding("InstanceDetails"));
        scheduleTab.ScheduleGridView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ScheduleItemList"));
        // The schedule commands act on the rows selected here.
        scheduleTab.ScheduleGridView.SelectionChanged += (_, _) =>
            (scheduleTab.DataContext as DeploymentUnitDetailsViewModel)?.ScheduleGridSelectionChangedCommand.Execute(scheduleTab.ScheduleGridView.SelectedItems);
        yield return NewTab("TabSchedule", "ScheduleTabHeader", scheduleTab);

        var scheduleConfigTab = new DeploymentUnitScheduleConfigTab();
        // Blocking and unblocking act on the slots selected here.
        scheduleConfigTab.SlotUtilisationGridView.SelectionChanged += (_, _) =>
            (scheduleConfigTab.DataContext as DeploymentUnitDetailsViewModel)?.SlotUtilisationSelectionChangedCommand.Execute(scheduleConfigTab.SlotUtilisationGridView.SelectedItems);
        yield return NewTab("TabScheduleConfig", "TabDictionary[ScheduleConfig].String", scheduleConfigTab);

        for (int number = 1; number <= 4; number++)
        {
            var relatedTab = new DeploymentUnitRelatedModuleTab { RelatedTabNumber = number };
            relatedTab.SetBinding(DeploymentUnitRelatedModuleTab.DetailsProperty, new Binding("InstanceDetails"));
            yield return NewTab($"TabRelatedModule{number}", $"RelatedModule{number}TabHeader", relatedTab);
        }
    }

    private static RadTabItem NewTab(string name, string headerPath, UIElement content)
    {
        var tab = new RadTabItem { Name = name, Content = new Grid { Children = { content } } };
        tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding(headerPath));
        return tab;
    }
}
