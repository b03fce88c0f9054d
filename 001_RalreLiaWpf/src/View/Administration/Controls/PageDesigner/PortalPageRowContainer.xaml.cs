/*
 * Lays out one page-designer row as up to six equal-width cells and lets the user grow or shrink
 * it between one and six cells. It also tracks which cell is selected. The row view model comes
 * from the DataContext, and its NumOfCells drives column widths and cell visibility. Clicking a
 * cell writes SelectedCell, and that property's change callback moves the IsSelected flag from the
 * old value to the new one. The callback also publishes the selected cell's UIElement through
 * SelectedUIElement, so outer bindings can pick up the element to configure.
 */
using RalreLia.Shared.Project.Portal;
using RalreLia.Wpf.ViewModel.Administration.PortalPages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalreLia.Wpf.View.Administration.Controls.PageDesigner
{
    /// <summary>
    /// Interaction logic for PortalPageRowContainer.xaml
    /// </summary>
    public partial class PortalPageRowContainer : UserControl
    {
        /// <summary>
        /// The row whose NumOfCells and Cell1–Cell6 this control shows. It has no change callback,
        /// so assigning Row directly does not re-run the layout; only the DataContext handler and
        /// the add/remove buttons do that.
        /// </summary>
        public static readonly DependencyProperty RowProperty = DependencyProperty.Register(nameof(Row), typeof(PortalPageDesignRowViewModel), typeof(PortalPageRowContainer), new PropertyMetadata(null));
        public PortalPageDesignRowViewModel Row {
            get { return (PortalPageDesignRowViewModel)GetValue(RowProperty); }
            set { SetValue(RowProperty, value); }
        }
        
        /// <summary>
        /// Runs only when SelectedCell actually changes value. It clears IsSelected on the old
        /// value and sets it on the new one, when those implement the element view model interface.
        /// It then mirrors the new cell's UIElement into SelectedUIElement, which becomes null when
        /// the selection is cleared.
        /// </summary>
        private static void OnSelectedUielementChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var c = s as PortalPageRowContainer;
            if (c is null) return;

            if (e.OldValue is IPortalPageUIElementViewModel<IPortalPageUIElement> oldValue) oldValue.IsSelected = false;
            if (e.NewValue is IPortalPageUIElementViewModel<IPortalPageUIElement> newValue) newValue.IsSelected = true;

            c.SelectedUIElement = (e.NewValue as PortalPageDesignCellViewModel)?.UIElement;
        }

        /// <summary>
        /// Output property holding the UI element of the selected cell; it is written by the
        /// SelectedCell callback.
        /// </summary>
        public static readonly DependencyProperty SelectedUIElementProperty = DependencyProperty.Register(nameof(SelectedUIElement), typeof(IPortalPageUIElementViewModel<IPortalPageUIElement>), typeof(PortalPageRowContainer));
        public IPortalPageUIElementViewModel<IPortalPageUIElement> SelectedUIElement {
            get { return (IPortalPageUIElementViewModel<IPortalPageUIElement>)GetValue(SelectedUIElementProperty); }
            set { SetValue(SelectedUIElementProperty, value); }
        }

        /// <summary>
        /// Setting this property triggers OnSelectedUielementChanged, which keeps the selection
        /// flags and SelectedUIElement in step with it.
        /// </summary>
        public static readonly DependencyProperty SelectedCellProperty = DependencyProperty.Register(nameof(SelectedCell), typeof(PortalPageDesignCellViewModel), typeof(PortalPageRowContainer), new PropertyMetadata(OnSelectedUielementChanged));
        public PortalPageDesignCellViewModel SelectedCell {
            get { return (PortalPageDesignCellViewModel)GetValue(SelectedCellProperty); }
            set { SetValue(SelectedCellProperty, value); }
        }

        public PortalPageRowContainer()
        {
            InitializeComponent();

            // Row is still null at this point unless something set it during initialization, in
            // which case the layout returns early.
            SetGridVisibility();
        }

        /// <summary>
        /// A DataContext that is not a row view model is ignored, so Row and the current layout
        /// stay as they were.
        /// </summary>
        private void PortalPageRowContainer_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is not PortalPageDesignRowViewModel row) return;

            Row = row;
            SetGridVisibility();
        }

        /// <summary>
        /// For NumOfCells = N, the first N columns get 1* width and their cells are visible, while
        /// the rest get 0* and are collapsed. With N = 3, for example, each visible cell takes a
        /// third of the width. Any value outside 1–6 matches no case and leaves the previous layout
        /// in place. The code indexes ColumnDefinitions 0–5, so the grid must define at least six
        /// columns.
        /// </summary>
        private void SetGridVisibility()
        {
            if (Row is null) return;

            switch (Row.NumOfCells)
            {
                case 1:
                    LayoutGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[1].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Star);
                    Cell1.Visibility = Visibility.Visible;
                    Cell2.Visibility = Visibility.Collapsed;
                    Cell3.Visibility = Visibility.Collapsed;
                    Cell4.Visibility = Visibility.Collapsed;
                    Cell5.Visibility = Visibility.Collapsed;
                    Cell6.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    LayoutGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Star);
                    Cell1.Visibility = Visibility.Visible;
                    Cell2.Visibility = Visibility.Visible;
                    Cell3.Visibility = Visibility.Collapsed;
                    Cell4.Visibility = Visibility.Collapsed;
                    Cell5.Visibility = Visibility.Collapsed;
                    Cell6.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    LayoutGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[3].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Star);
                    Cell1.Visibility = Visibility.Visible;
                    Cell2.Visibility = Visibility.Visible;
                    Cell3.Visibility = Visibility.Visible;
                    Cell4.Visibility = Visibility.Collapsed;
                    Cell5.Visibility = Visibility.Collapsed;
                    Cell6.Visibility = Visibility.Collapsed;
                    break;
                case 4:
                    LayoutGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[4].Width = new GridLength(0, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Star);
                    Cell1.Visibility = Visibility.Visible;
                    Cell2.Visibility = Visibility.Visible;
                    Cell3.Visibility = Visibility.Visible;
                    Cell4.Visibility = Visibility.Visible;
                    Cell5.Visibility = Visibility.Collapsed;
                    Cell6.Visibility = Visibility.Collapsed;
                    break;
                case 5:
                    LayoutGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[4].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[5].Width = new GridLength(0, GridUnitType.Star);
                    Cell1.Visibility = Visibility.Visible;
                    Cell2.Visibility = Visibility.Visible;
                    Cell3.Visibility = Visibility.Visible;
                    Cell4.Visibility = Visibility.Visible;
                    Cell5.Visibility = Visibility.Visible;
                    Cell6.Visibility = Visibility.Collapsed;
                    break;
                case 6:
                    LayoutGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[3].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[4].Width = new GridLength(1, GridUnitType.Star);
                    LayoutGrid.ColumnDefinitions[5].Width = new GridLength(1, GridUnitType.Star);
                    Cell1.Visibility = Visibility.Visible;
                    Cell2.Visibility = Visibility.Visible;
                    Cell3.Visibility = Visibility.Visible;
                    Cell4.Visibility = Visibility.Visible;
                    Cell5.Visibility = Visibility.Visible;
                    Cell6.Visibility = Visibility.Visible;
                    break;
            }
        }
        /// <summary>
        /// Increments the cell count only while it is below 6, then refreshes the layout either
        /// way.
        /// </summary>
        private void AddColumn_OnButtonClick(object sender, EventArgs e)
        {
            if (Row.NumOfCells < 6)
                Row.NumOfCells++;

            SetGridVisibility();
        }
        
        /// <summary>
        /// Decrements the cell count only while it is above 1, so a row never drops to zero cells.
        /// </summary>
        private void RemoveColumn_OnButtonClick(object sender, EventArgs e)
        {
            if (Row.NumOfCells > 1)
                Row.NumOfCells--;

            SetGridVisibility();
        }
        /// <summary>
        /// Each cell handler selects the matching cell of the current row. With no row, it passes
        /// null, which clears the selection.
        /// </summary>
        private void Cell1_OnClick(object sender, MouseButtonEventArgs e)
        {
            SetSelectedCell(Row?.Cell1);
        }

        private void Cell2_OnClick(object sender, MouseButtonEventArgs e)
        {
            SetSelectedCell(Row?.Cell2);
        }

        private void Cell3_OnClick(object sender, MouseButtonEventArgs e)
        {
            SetSelectedCell(Row?.Cell3);
        }

        private void Cell4_OnClick(object sender, MouseButtonEventArgs e)
        {
            SetSelectedCell(Row?.Cell4);
        }

        private void Cell5_OnClick(object sender, MouseButtonEventArgs e)
        {
            SetSelectedCell(Row?.Cell5);
        }

        private void Cell6_OnClick(object sender, MouseButtonEventArgs e)
        {
            SetSelectedCell(Row?.Cell6);
        }

        /// <summary>
        /// Writing null first forces a real change even when the same cell is clicked again. For a
        /// second click on Cell2, null fires the callback with old value Cell2, which deselects it
        /// and clears SelectedUIElement. Writing Cell2 again then fires it with old value null,
        /// which reselects it and republishes its UIElement. Without the null step, the second
        /// write would raise no change at all.
        /// </summary>
        private void SetSelectedCell(PortalPageDesignCellViewModel cell)
        {
            SelectedCell = null;
            SelectedCell = cell;
        }
    }
}
