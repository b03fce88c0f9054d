/*
 * Lets an administrator edit blueprint rules in a grid and choose, in a checkable tree, which
 * folders and blueprints each rule covers. The tree is the Blueprints list of the
 * AdministrationViewModel taken from the Ioc container, so all rules share one tree. That tree's
 * checks are rebuilt from a rule when the rule is selected or its Edit button is clicked. Clicking
 * Finish reads the checked nodes back into the rule's FolderIds and BlueprintIds and then clears
 * the tree. EditClick and FinishClick move the grid in and out of its edit state by swapping the
 * button columns and toggling the toolbar and the tree border.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Wpf.ViewModel.Administration;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RalreLia.Wpf.View.Administration.Controls;

public partial class AccountAdminBlueprintLimits : UserControl
{
    public AccountAdminBlueprintLimits()
    {
        InitializeComponent();
    }

    

    private void GridView_AddingNewDataItem(object? sender, GridViewAddingNewEventArgs e)
    {
        var gridView = e.OwnerGridViewItemsControl;

        // Makes the first column current, so editing of the new row starts there.
        gridView.CurrentColumn = gridView.Columns[0];

        //Blueprint Rules
        if (gridView.Name == "BlueprintRuleGrid")
        {
            // Only the grid named BlueprintRuleGrid gets a ready-made AdmBlueprintRule, flagged
            // HasUpdates from the start; other grids keep the grid's default new object.
            e.NewObject = new AdmBlueprintRule()
            {
                HasUpdates = true
            };
        }
        
    }

    private void GridView_RowEditEnded(object? sender, GridViewRowEditEndedEventArgs e)
    {
        // An edited row whose item implements IHasUpdates is flagged as changed; other items pass
        // untouched.
        if (e.NewData is IHasUpdates data)
        {
            data.HasUpdates = true;
        }
    }

    private void GridView_MouseLeave(object? sender, System.Windows.Input.MouseEventArgs e)
    {
        // The handler assumes it is attached only to RadGridView instances; committing here ends
        // an open edit when the pointer leaves the grid.
        var gridView = (RadGridView)sender!;

        gridView.CommitEdit();
    }

    private void BlueprintRuleEdit_OnClick(object? sender, RoutedEventArgs e)
    {
        // EditClick runs first to put the grid in edit state; then the tree is rebuilt from the
        // clicked row's rule, taken from the button's CommandParameter.
        EditClick(e, BlueprintRulesToolBar, BlueprintsBorder);

        var rule = (AdmBlueprintRule)(((RadButton)e.Source).CommandParameter)!;

        CheckBlueprintTreeItems(rule);

    }

    private void BlueprintRuleEditFinish_OnClick(object sender, RoutedEventArgs e)
    {
        FinishClick(e, BlueprintRulesToolBar, BlueprintsBorder);

        var vm = Ioc.Default.GetService<AdministrationViewModel>();

        var rule = (AdmBlueprintRule)(((RadButton)e.Source).CommandParameter)!;

        // Walks the whole tree, and the recursion fills the new list in place.
        var checkedBlueprintTreeItems = GetCheckedBlueprintTreeItems(vm.Blueprints, new List<BlueprintTreeItem>());

        //Folders
        rule.FolderIds = new List<int>();

        // Checked nodes are split by kind: a checked folder with ItemId 3 and a checked blueprint
        // with ItemId 7 give FolderIds [3] and BlueprintIds [7]. Both lists are replaced rather
        // than merged, so unchecked ids drop out.
        foreach (var item in checkedBlueprintTreeItems)
        {
            if (!item.IsBlueprint)
            {
                rule.FolderIds.Add(item.ItemId);
            }
        }
        //Blueprints
        rule.BlueprintIds = new List<int>();

        foreach (var item in checkedBlueprintTreeItems)
        {
            if (item.IsBlueprint)
            {
                rule.BlueprintIds.Add(item.ItemId);
            }
        }


        // Clearing after the read leaves the shared tree blank until another rule is selected or
        // edited.
        ClearCheckedBlueprintTreeItems(vm.Blueprints);

    }

    private void BlueprintRulesGrid_OnSelectionChanged(object? sender, SelectionChangeEventArgs e)
    {
        // Only the first newly selected item is used, and only when it is an AdmBlueprintRule; a
        // pure deselection leaves the tree as it is.
        if (e.AddedItems.Count > 0)
        {
            if(e.AddedItems[0] is AdmBlueprintRule rule)
            {
                CheckBlueprintTreeItems(rule);
            }
           
        }
    }



    /// <summary>
    /// Clears the previous rule's checks first so they do not mix with this rule's. It then marks
    /// folders and then blueprints by id, and finally expands every top-level node.
    /// </summary>
    private void CheckBlueprintTreeItems(AdmBlueprintRule rule)
    {
        var vm = Ioc.Default.GetService<AdministrationViewModel>();
        ClearCheckedBlueprintTreeItems(vm.Blueprints);

        SetCheckedBlueprintTreeItems(vm.Blueprints, rule.FolderIds, false);

        SetCheckedBlueprintTreeItems(vm.Blueprints, rule.BlueprintIds, true);


        foreach (var item in vm.Blueprints)
        {
            item.IsExpanded = true;
        }
    }

    /// <summary>
    /// Depth-first walk that appends each checked node to checkedItems, a parent before its
    /// children, and returns that same list.
    /// </summary>
    private List<BlueprintTreeItem> GetCheckedBlueprintTreeItems(List<BlueprintTreeItem> blueprints, List<BlueprintTreeItem> checkedItems)
    {
        foreach (var item in blueprints)
        {
            if (item.IsChecked)
            {
                checkedItems.Add(item);
            }

            if (item.SubItems.Count > 0)
            {
                GetCheckedBlueprintTreeItems(item.SubItems, checkedItems);
            }
        }

        return checkedItems;
    }

    /// <summary>
    /// Checks each node whose ItemId is in checkedItems and whose kind matches isBlueprint, so a
    /// folder and a blueprint that share an id are told apart. Returns whether any node at this
    /// level ended up expanded, which lets the caller expand the parent.
    /// </summary>
    private bool SetCheckedBlueprintTreeItems(List<BlueprintTreeItem> blueprints, List<int> checkedItems, bool isBlueprint)
    {
        bool found = false;

        foreach (var item in blueprints)
        {
            //Is there a subitem with a checked item
            if (item.SubItems.Count > 0)
            {
                // Sets found from the children's result; for a node without children, found keeps
                // the value it had after the previous sibling.
                found = SetCheckedBlueprintTreeItems(item.SubItems, checkedItems, isBlueprint);
            }

            foreach (var checkedItem in checkedItems)
            {
                if (isBlueprint && item.IsBlueprint || !isBlueprint && !item.IsBlueprint)
                {
                    if (item.ItemId == checkedItem)
                    {
                        item.IsChecked = true;
                        found = true;
                    }
                }
            }

            // A node that is already expanded stays expanded; a collapsed one opens only if found
            // is true at this point.
            if (!item.IsExpanded)
            {
                item.IsExpanded = found;
            }
        }

        // Any expanded node at this level, including one that was expanded beforehand, makes the
        // result true.
        foreach (var item in blueprints)
        {
            if (item.IsExpanded)
            {
                found = true;
            }
        }

        return found;
    }

    /// <summary>
    /// Resets the check and expansion state on every node at every depth.
    /// </summary>
    private void ClearCheckedBlueprintTreeItems(List<BlueprintTreeItem> blueprints)
    {
        foreach (var item in blueprints)
        {
            item.IsChecked = false;
            item.IsExpanded = false;

            if (item.SubItems.Count > 0)
            {
                ClearCheckedBlueprintTreeItems(item.SubItems);
            }
        }

    }

    private void BlueprintRulesTreeView_OnChecked(object? sender, RadRoutedEventArgs e)
    {
        // Copies the tree container's check state onto its bound BlueprintTreeItem; events from
        // containers bound to anything else are ignored.
        var menu = (e.OriginalSource as RadTreeViewItem);

        if (menu?.DataContext is not BlueprintTreeItem treeItem) return;

        treeItem.IsChecked = true;
    }

    private void BlueprintRulesTreeView_OnUnchecked(object? sender, RadRoutedEventArgs e)
    {
        var menu = (e.OriginalSource as RadTreeViewItem);

        if (menu?.DataContext is not BlueprintTreeItem treeItem) return;

        treeItem.IsChecked = false;
    }
}

public partial class AccountAdminBlueprintLimits
{
    /// <summary>
    /// Add in state change on Edit button clicked for a rad grid
    /// </summary>
    /// <param name="e"></param>
    /// <param name="toolbar"></param>
    /// <param name="border"></param>
    private void EditClick(RoutedEventArgs e, RadToolBar toolbar, Border border)
    {
        // Finds the grid that holds the clicked button, so this helper serves any grid with
        // EditButton and FinishedButton columns. Every item in that grid must implement
        // IHasEditMode, or the cast in the loop throws.
        var control = Assets.Helper.UIHelper.FindVisualParent<RadGridView>((DependencyObject)e.Source);

        //All items off edit mode
        foreach (IHasEditMode entry in control.Items)
        {
            entry.InEditMode = false;
        }

        //Swap the edit and finished button columns
        foreach (var column in control.Columns)
        {
            if (column.UniqueName == "EditButton")
            {
                column.IsVisible = false;
            }

            if (column.UniqueName == "FinishedButton")
            {
                column.IsVisible = true;
            }
        }


        //Toolbar is disabled
        toolbar.IsEnabled = false;
        // While editing, the toolbar is locked and the bordered tree is enabled and outlined
        // green, and new rows go to the bottom; FinishClick reverses all of this.
        border.IsEnabled = true;

        border.BorderBrush = Brushes.MediumSeaGreen;

        control.NewRowPosition = GridViewNewRowPosition.Bottom;
      

        //This one is in edit mode
        var dataItem = (IHasEditMode)((RadButton)e.Source).CommandParameter!;
        // Only the clicked row's item is left in edit mode, and it becomes the grid's selection.
        dataItem.InEditMode = true;
        control.SelectedItem = dataItem;

    }


    private void FinishClick(RoutedEventArgs e, RadToolBar toolbar, Border border)
    {
        var control = Assets.Helper.UIHelper.FindVisualParent<RadGridView>((DependencyObject)e.Source);

        //All items in edit mode
        foreach (IHasEditMode entry in control.Items)
        {
            // Every item is set to InEditMode true, the opposite of the first loop in EditClick.
            entry.InEditMode = true;
        }

        //Swap the edit and finished button columns
        foreach (var column in control.Columns)
        {
            if (column.UniqueName == "EditButton")
            {
                column.IsVisible = true;
            }

            if (column.UniqueName == "FinishedButton")
            {
                column.IsVisible = false;
            }
        }

        //Toolbar is enabled
        toolbar.IsEnabled = true;
        border.IsEnabled = false;

        border.BorderBrush = Brushes.Gray;

        control.NewRowPosition = GridViewNewRowPosition.Top;

        var dataItem = (IHasUpdates)((RadButton)e.Source).CommandParameter!;
        // The finished row's item, which must implement IHasUpdates, is flagged as changed.
        dataItem.HasUpdates = true;
    }

}
