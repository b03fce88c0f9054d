/*
 * Clears the selections of two tree views and two grid views when their data-loaded handlers run,
 * and closes a context menu from a click handler.
 */
using System;
using System.Windows.Controls;
using Telerik.Windows;

namespace RalreLia.Wpf.View.SharedTabs;

public partial class DependenciesTabView : UserControl
{
    public DependenciesTabView()
    {
        InitializeComponent();
    }

    private void TreeView_OnDataLoaded(object sender, EventArgs e)
    {
        // Both trees are cleared together, whichever one raised the event.
        DependencyOfTreeView.SelectedItem = null;
        DependencyOnTreeView.SelectedItem = null;
    }

    private void GridView_OnDataLoaded(object sender, EventArgs e)
    {
        DependencyOnGridView.SelectedItem = null;
        DependencyOfGridView.SelectedItem = null;
    }

    private void AddDependency_OnClick(object sender, RadRoutedEventArgs e)
    {
        AddDependencyContextMenu.IsOpen = false;
    }
}
