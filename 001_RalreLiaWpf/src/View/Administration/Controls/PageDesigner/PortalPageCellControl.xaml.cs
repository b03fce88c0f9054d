/*
 * Code-behind for a WPF control exposing one bindable Row property that holds a page design row
 * view model.
 */
using System.Windows;
using RalreLia.Wpf.ViewModel.Administration.PortalPages;

namespace RalreLia.Wpf.View.Administration.Controls.PageDesigner;

public partial class PortalPageCellControl
{
    /// <summary>
    /// Defaults to null with no change callback, so the cell has no row until a binding or setter
    /// supplies one.
    /// </summary>
    public static readonly DependencyProperty RowProperty = DependencyProperty.Register(
        nameof(Row),
        typeof(PortalPageDesignRowViewModel),
        typeof(PortalPageCellControl),
        new PropertyMetadata(null));

    public PortalPageDesignRowViewModel Row
    {
        // WPF bindings call GetValue and SetValue directly rather than going through these
        // accessors.
        get => (PortalPageDesignRowViewModel)GetValue(RowProperty);
        set => SetValue(RowProperty, value);
    }

    public PortalPageCellControl()
    {
        InitializeComponent();
    }
}
