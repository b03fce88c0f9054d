/*
 * Runs a drag-and-drop page designer in which rows, cells and portal elements are dragged from two
 * palette lists or from the page's own row list and dropped on the row list or a remove area. The
 * constructor wires Telerik's DragDropManager handlers. OnDragInitialize stores the dragged view
 * model and its source control in a payload under "DragData" and "DragSource", and OnDrop reads
 * them back. OnDrop then deletes, swaps or replaces cell content, or inserts into the target list,
 * wrapping loose cells and elements in new rows. Other handlers show the clicked element in
 * ControlConfigurator, copy text, save through the administration view model, and render the
 * design to HTML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Portal;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.View.Administration.Controls.PageDesigner;
using RalreLia.Wpf.ViewModel.Administration;
using RalreLia.Wpf.ViewModel.Administration.PortalPages;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using DragDropEffects = System.Windows.DragDropEffects;
using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;

namespace RalreLia.Wpf.View.Administration.Controls
{
    /// <summary>
    /// Interaction logic for PortalPages.xaml
    /// </summary>
    public partial class PortalPages : UserControl
    {
        public PortalPages()
        {
            // Runs first because the named controls used below are only assigned once the XAML is
            // loaded.
            InitializeComponent();

            AvailableRowsList.AllowDrop = true;
            AvailableElementsList.AllowDrop = true;
            PageRowsListBox.AllowDrop = true;
            RemoveArea.AllowDrop = true;

            // One initialize handler serves all three sources and tells them apart by sender.
            DragDropManager.AddDragInitializeHandler(AvailableRowsList, OnDragInitialize);
            DragDropManager.AddDragInitializeHandler(AvailableElementsList, OnDragInitialize);
            DragDropManager.AddDragInitializeHandler(PageRowsListBox, OnDragInitialize);

            // Drops are handled only on the row list and the remove area, so only those two get
            // feedback and drop handlers.
            DragDropManager.AddGiveFeedbackHandler(PageRowsListBox, OnGiveFeedback);
            DragDropManager.AddGiveFeedbackHandler(RemoveArea, OnGiveFeedback);

            DragDropManager.AddDropHandler(PageRowsListBox, OnDrop);
            DragDropManager.AddDropHandler(RemoveArea, OnDrop);

            // Another page starts with nothing in the configurator.
            DataContextChanged += (s, e) => ControlConfigurator.DataContext = null;
        }

        /// <summary>
        /// Builds the payload and drag visual, or cancels the drag when the press does not start on
        /// a draggable item.
        /// </summary>
        private void OnDragInitialize(object sender, DragInitializeEventArgs args)
        {
            // set allowed effects
            args.AllowedEffects = DragDropEffects.All;

            // Add data to the data package that will be provided with the drop event
            var payload = DragDropPayloadManager.GeneratePayload(null);

            // do not react to scrolling
            HitTestResult hitTestResult;
            // A press on a scrollbar inside a list, or one that hits nothing, cancels the drag so
            // the scrollbar can still be used.
            if (VisualTreeHelper.HitTest(args.Source as Visual, args.RelativeStartPoint) is { } htr &&
                htr.VisualHit.GetVisualParent<ScrollBar>() == null)
            {
                hitTestResult = htr;
            }
            else
            {
                args.Cancel = true;
                return;
            }

            // Only visuals whose DataContext is an element view model start a drag; otherwise no
            // payload is set.
            if ((hitTestResult.VisualHit as FrameworkElement)?.DataContext is not IPortalPageUIElementViewModel<IPortalPageUIElement> dragData)
            {
                args.Handled = false;
                return;
            }

            // An empty cell has no content to move, so the drag is promoted to its whole row,
            // found in the sender's ItemsSource; if no row contains it, dragData becomes null and
            // OnDrop later ignores it.
            if (dragData is PortalPageDesignCellViewModel { UIElement: null } cell)
            {
                // find the row that contains this cell iao the ItemsSource of the dragged cell
                if (sender is ItemsControl itemsControl)
                    dragData = itemsControl.ItemsSource.OfType<PortalPageDesignRowViewModel>().FirstOrDefault(r => r.Contains(cell));
            }

            // Palette items are cloned so the palette keeps its entry, while page rows go by
            // reference so OnDrop can find, move and remove the same instance.
            if (sender != PageRowsListBox)
                dragData = dragData?.Clone();

            payload.SetData("DragData", dragData);
            payload.SetData("DragSource", sender);

            args.Data = payload;

            // Set the amount of pixel the mouse pointer moves during the drag start process
            args.DragVisualOffset = args.RelativeStartPoint;

            // The drag visual depends on the type: a cell shows as a cell control, a row as a
            // 300-pixel row container, and a bare element is wrapped in a throwaway cell view
            // model just for display.
            if (dragData is PortalPageDesignCellViewModel)
                args.DragVisual = new PortalPageCellControl
                {
                    DataContext = dragData,
                    Background = Brushes.LightYellow
                };
            else if (dragData is PortalPageDesignRowViewModel)
                args.DragVisual = new PortalPageRowContainer
                {
                    DataContext = dragData,
                    Width = 300
                };
            else
                args.DragVisual = new PortalPageCellControl
                {
                    DataContext = new PortalPageDesignCellViewModel { UIElement = dragData },
                    Background = Brushes.LightYellow
                };
        }

        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs args)
        {
            args.SetCursor(Cursors.Arrow);
            args.Handled = true;
        }

        /// <summary>
        /// Starts at item and walks up the visual tree, returning true at the first ancestor of
        /// type T; a null item returns false.
        /// </summary>
        private bool IsChildOf<T>(DependencyObject item) where T : DependencyObject
        {
            if (item is T)
                return true;

            var parent = item;
            while (parent != null)
            {
                parent = VisualTreeHelper.GetParent(parent);
                if (parent is T)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same upward walk, but compares references with suspectedParent instead of checking type.
        /// </summary>
        private bool IsChildOfOrEqual(DependencyObject suspectedParent, DependencyObject item)
        {
            if (suspectedParent == item)
                return true;

            var parent = item;
            while (parent != null)
            {
                parent = VisualTreeHelper.GetParent(parent);
                if (parent == suspectedParent)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The checks run in order: remove area, then drop onto a cell, then insert into the list.
        /// The finally block marks the event handled on every early return.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs args)
        {
            try
            {
                if (((DataObject)args.Data).GetData("DragData") is not IPortalPageUIElementViewModel<IPortalPageUIElement> dragData)
                {
                    return;
                }

                var dragSource = ((DataObject)args.Data).GetData("DragSource") as DependencyObject;

                // Rows never count as dropped on a cell, so a row released over a cell falls
                // through to the insert path.
                var isDroppedOnCell = dragData is not PortalPageDesignRowViewModel && IsChildOf<PortalPageCellControl>(args.OriginalSource as DependencyObject);
                var isRemoveArea = IsChildOfOrEqual(RemoveArea, args.OriginalSource as DependencyObject);
                var isCellItem = dragData is not PortalPageDesignRowViewModel;

                // delete scenario
                if (isRemoveArea)
                {
                    // Deleting a cell only clears its element; the cell stays in its row as an
                    // empty slot.
                    if (dragData is PortalPageDesignCellViewModel cell)
                    {
                        cell.UIElement = null;
                        return;
                    }

                    // delete row
                    if (dragSource == PageRowsListBox)
                    {
                        (PageRowsListBox.ItemsSource as IList).Remove(dragData);
                        return;
                    }
                }

                // swap cell content
                if (isDroppedOnCell)
                {
                    // The target cell is the DataContext of the exact visual under the pointer;
                    // dropping a cell onto itself does nothing.
                    if ((args.OriginalSource as FrameworkElement).DataContext is not PortalPageDesignCellViewModel dropTarget || ReferenceEquals(dropTarget, dragData))
                        return;

                    // if drag source is cell control, swap celll content
                    if (dragData is PortalPageDesignCellViewModel dragCell)
                    {
                        // The three-step exchange also covers empty cells: dragging a filled cell
                        // onto an empty one moves the content and leaves the source empty.
                        var swap = dropTarget.UIElement;
                        dropTarget.UIElement = dragCell.UIElement;
                        dragCell.UIElement = swap;
                        return;
                    }

                    if (dragData is not PortalPageDesignRowViewModel)
                    {
                        // A palette element replaces existing content only after confirmation, but
                        // fills an empty cell without asking.
                        if (dropTarget.UIElement != null && !ConfirmWindow.ShowConfirm("Replace cell content?", "Cell content will be replaced, do you wish to continue?"))
                            return;

                        dropTarget.UIElement = dragData;
                    }

                    return;
                }

                // insert
                if (sender is not ItemsControl dropTargetItemsControl)
                    return;

                var itemsSource = (IList)null;
                var parent = VisualTreeHelper.GetParent(args.OriginalSource as DependencyObject);
                // Hit-testing at the drop point relative to the list finds the item under the
                // pointer; with no hit the drop is ignored.
                var dropPosition = args.GetPosition(dropTargetItemsControl);
                var item = VisualTreeHelper.HitTest(dropTargetItemsControl, dropPosition);
                if (item == null)
                    return;

                var droppedOnItem = (item.VisualHit as FrameworkElement)?.DataContext;

                // With a collection view as ItemsSource, edits go to its SourceCollection so the
                // view refreshes from the real list.
                if (dropTargetItemsControl.ItemsSource is ICollectionView view)
                    itemsSource = (view.SourceCollection as IList);
                else
                    itemsSource = dropTargetItemsControl.ItemsSource as IList;

                if (itemsSource == null) return;

                // is cell => wrap in row
                if (isCellItem)
                {
                    // A moved cell becomes a new row whose Cell1 holds its element, and the
                    // original cell is removed from its row in the target list.
                    if (dragData is PortalPageDesignCellViewModel cell)
                    {
                        dragData = new PortalPageDesignRowViewModel
                        {
                            Cell1 = new PortalPageDesignCellViewModel { UIElement = cell.UIElement }
                        };
                        var row = itemsSource.OfType<PortalPageDesignRowViewModel>().FirstOrDefault(r => r.Contains(cell));
                        row?.Remove(cell);
                    }
                    else
                    {
                        // A palette element that was not dropped on a cell becomes the first cell
                        // of a new row.
                        var x = dragData;
                        dragData = new PortalPageDesignRowViewModel
                        {
                            Cell1 = new PortalPageDesignCellViewModel { UIElement = x }
                        };
                    }
                }

                // Dropping on a cell resolves to the row that contains it, so the insert index is
                // always a row index.
                if (droppedOnItem != null && itemsSource.Count > 0)
                {
                    var targetData = droppedOnItem;
                    if (droppedOnItem is PortalPageDesignCellViewModel cell)
                    {
                        targetData = itemsSource.OfType<PortalPageDesignRowViewModel>().FirstOrDefault(r => r.Contains(cell));
                    }

                    var dropTargetIndex = itemsSource.IndexOf(targetData);
                    // When the target row is not in the list, the dragged data is removed if
                    // already present and then appended at the end.
                    if (dropTargetIndex < 0)
                    {
                        if (itemsSource.Contains(dragData))
                        {
                            dropTargetIndex = itemsSource.IndexOf(dragData);
                            itemsSource.Remove(dragData);
                        }
                        itemsSource.Add(dragData);
                        return;
                    }

                    // no drag/drop needed
                    if (ReferenceEquals(dragData, droppedOnItem))
                        return;

                    // if dropped on the page rows, remove the row from its current position
                    if (ReferenceEquals(dropTargetItemsControl, PageRowsListBox))
                        itemsSource.Remove(dragData);

                    itemsSource.Insert(dropTargetIndex, dragData);
                }
                else
                {
                    // An empty list, or a hit with no DataContext, appends the dragged data at the
                    // end.
                    itemsSource.Add(dragData);
                }
            }
            finally
            {
                args.Handled = true;
            }
        }

        private void CopyToClipBoard_OnButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The button's CommandParameter supplies the text, which is also shown in the info
                // message.
                var text = ((FontIconOnlyButton)sender).CommandParameter.ToString();
                Clipboard.SetText(text ?? "");
                WeakReferenceMessenger.Default.Send(new MsMessage("Copied to clipboard", text, MsMessageStatus.Info));
            }
            catch (Exception)
            {
                // Any failure in the try block, including a clipboard error, shows this message
                // instead of ending the handler with an exception.
                MessageBox.Show("Clipboard access was unavailable, please try again.", "Clipboard Access", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Runs PortalConfigModel's SaveCommand with a null parameter on the
        /// AdministrationViewModel resolved from the Ioc container.
        /// </summary>
        private void SavePortalPageClick(object sender, EventArgs e)
        {
            // The page shown here is the one the portal settings edit.
            Ioc.Default.GetService<AdministrationViewModel>().PortalConfigModel.SaveCommand.Execute(null);
        }

        /// <summary>
        /// A press in a row has selected the cell under the pointer; its element is shown in the
        /// configurator.
        /// </summary>
        private void PageRowsListBox_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked visual to its row container; a click outside any row
            // leaves the configurator unchanged.
            if ((e.OriginalSource as DependencyObject)?.GetVisualParent<PortalPageRowContainer>() is { } row)
                ControlConfigurator.DataContext = row.SelectedUIElement;
        }

        private void CopyBuilderHelpToRawHtml_OnButtonClick(object sender, EventArgs e)
        {
            if (DataContext is not PortalPageViewModel vm)
                return;

            // ApplyDesign runs first, and only then is the design read back from
            // BodyDesignObjectJson and rendered.
            vm.ApplyDesign();
            var pageDesigner = PortalPageDesignTools.Deserialize(vm.Page.BodyDesignObjectJson);
            var html = pageDesigner.ToHtml();
            // The generic return token becomes a page-specific one, so for PageId 12 it reads
            // "[MS-Url-Page-12]".
            html = html.Replace("[ReturnToThisPortalPage]", $"[MS-Url-Page-{vm.Page.PageId}]");
            vm.Page.BodyHtml = html;

            WeakReferenceMessenger.Default.Send(new MsMessage("Html Copied", "Builder Html copied to Raw Html view."));
        }
    }
}
