using System;
using System.Windows.Controls;
using RalreLia.Wpf.ViewModel.Dashboard;

namespace RalreLia.Wpf.View.Dashboard.Support;

/// <summary>
/// View for the palette mapping editor.
/// </summary>
public partial class PaletteMappingEditorView : UserControl
{
    /// <summary>
    /// Hosts the controls that edit the palette mapping.
    /// </summary>
    public PaletteMappingEditorView()
    {
        InitializeComponent();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        // This view must be the direct content of a RadWindow. DialogResult tells the opener
        // whether to apply the mapping.
        var window = Parent as Telerik.Windows.Controls.RadWindow;
        window.DialogResult = false;
        window.Close();
    }

    private void Category_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The picked category becomes the entry's key. Picking one rebuilds the list without it,
        // which clears the pick again, so a cleared pick is not taken.
        if (sender is ComboBox { SelectedItem: string key, DataContext: PaletteMappingEntryViewModel entry })
            entry.Key = key;
    }

    private void Apply_Click(object sender, EventArgs e)
    {
        var window = Parent as Telerik.Windows.Controls.RadWindow;
        window.DialogResult = true;
        window.Close();
    }
}
