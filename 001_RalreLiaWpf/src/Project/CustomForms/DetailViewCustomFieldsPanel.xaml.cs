/*
 * Shows an item's detail-view custom fields as read-only controls. Setting ModuleItemDetails runs
 * the change callback, which hands the item's DetailViewCustomFields to BuildControls. That method
 * builds a grid of controls through the base class and swaps it into DisplayGrid.
 */
using System.Collections.Generic;
using System.Windows;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Wpf.Project.CustomForms;

public partial class DetailViewCustomFieldsPanel : BuildCustomFormUI
{
    public DetailViewCustomFieldsPanel()
    {
        InitializeComponent();
    }

    public static readonly DependencyProperty ModuleItemDetailsProperty =
        DependencyProperty.Register(
            nameof(ModuleItemDetails),
            typeof(IModuleItemDetails),
            typeof(DetailViewCustomFieldsPanel),
            new PropertyMetadata(null, ModuleItemDetailsChangedCallback));

    public IModuleItemDetails ModuleItemDetails
    {
        get => (IModuleItemDetails)GetValue(ModuleItemDetailsProperty);
        set => SetValue(ModuleItemDetailsProperty, value);
    }

    private static void ModuleItemDetailsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var sender = (DetailViewCustomFieldsPanel)d;

        // A null new value returns here, so the controls from the previous item stay on screen.
        if (e.NewValue is not IModuleItemDetails moduleItemDetails)
        {
            return;
        }

        sender.BuildControls(moduleItemDetails.DetailViewCustomFields);
    }

    public void BuildControls(List<CustomFieldClientConfig> detailCustomFields)
    {
        foreach (var field in detailCustomFields)
        {
            // This changes the caller's config objects themselves, not copies.
            field.IsReadOnly = true;
        }
        RecycleFormControls();
        var gridControl = AddUIControlsToGrid(detailCustomFields);
        DisplayGrid.ShowGridLines = true;
        // Clearing first means each rebuild leaves only one generated grid in DisplayGrid.
        DisplayGrid.Children.Clear();
        DisplayGrid.Children.Add(gridControl);
    }
}
