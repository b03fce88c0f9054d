/*
 * Grid view model for defect lists, pairing DefectsList rows with a DefectDetailsViewModel through
 * the Defects module base.
 */
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.ChartView;
using RalreLia.Shared.FieldDefinitions;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Wpf.Support;
using RalreLia.Shared.Modules.Defects;

namespace RalreLia.Wpf.ViewModel.Defects;
public class DefectsGridViewModel : GridObservableObject<DefectsList, DefectDetailsViewModel>
{
    public DefectsGridViewModel() : base(ModuleType.Defects)
    {
        // In the designer it returns early, so no commands are wired and DetailsViewModel stays at
        // whatever the base sets.
        if (DesignMode.IsInDesignMode) return;
        WireCommands();
        // Uses the constructor that loads no instance, so the details start empty.
        DetailsViewModel = new DefectDetailsViewModel();
    }

    private void WireCommands() {}
}
