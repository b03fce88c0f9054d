/*
 * Hosts one module's details-field grid, reporting selection changes to the shared administration
 * view model, and answers preview messages sent for its own ModuleId with a preview window.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Wpf.View.Administration.Resources.Messages;
using RalreLia.Wpf.ViewModel.Administration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalreLia.Wpf.View.Administration.Controls;

public partial class DetailsAdmin : UserControl
{
    public int ModuleId
    {
        get => (int)GetValue(ModuleIdProperty);
        set => SetValue(ModuleIdProperty, value);
    }

    public static readonly DependencyProperty ModuleIdProperty =
        DependencyProperty.Register(nameof(ModuleId), typeof(int), typeof(DetailsAdmin), new PropertyMetadata(0));

    /// <summary>
    /// Created on the first matching preview and reused afterwards.
    /// </summary>
    private DetailsPreviewWindow _preview;

    public DetailsAdmin()
    {
        InitializeComponent();

        var adminVm = Ioc.Default.GetService<AdministrationViewModel>();
        GridView.SelectionChanged += (s, e) =>
        {
            adminVm.SelectedMainDetailsFieldRowsChanged(GridView.SelectedItems);
        };

        // The weak messenger does not keep this control alive; the handler reaches it through r
        // instead of capturing it.
        WeakReferenceMessenger.Default.Register<DetailsAdmin, PreviewDetailsMessage>(this, (r, m) =>
        {
            r.PreviewCommand(m);
        });
    }

    private void PreviewCommand(PreviewDetailsMessage cmd)
    {
        // Each instance ignores other modules: with ModuleId 3, a message for module 5 returns
        // here.
        if ((int)cmd.Module != ModuleId) return;

        _preview ??= new DetailsPreviewWindow();
        _preview.Show();
        _preview.LoadPreview((int)cmd.Module);
    }

    private void GridView_MouseLeave(object sender, MouseEventArgs e)
    {
        ((Telerik.Windows.Controls.GridView.GridViewDataControl)sender).CommitEdit();
    }
}
