/*
 * Manages the defects linked to the current instance. It lists and reloads them, creates a new
 * defect, links existing ones picked from all defects, unlinks after a warning and opens a
 * defect's details. Commands that change links need write rights and IsNotLad(), while reload and
 * view need read rights. CanExecuteChangedDefectsCommands re-queries only the changing ones. After
 * each create or link, the defect list is reloaded first and the tab counts after it.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Modules.Defects;
using System.Windows;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.Project;
using RalreLia.Wpf.Project.Messages;
using static RalreLia.Wpf.Extensions.AlertUIViewModelExtensions;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

public partial class DetailsViewModelBase<TDetails>
    where TDetails : CommonDetailsViewProperties, IModuleItemDetails
{
    private void OnNavToDefects()
    {
        TaskUtilities.FireAndForgetAsync(GetDefectsTask(), IsBusy["Defects"], "Getting Defects");
    }

    private void WireDefectsCommands()
    {
        NewDefectCommand = new RelayCommand(NewDefect, () => Api.User.CanWrite(Module) && IsNotLad());
        AddExistingDefectCommand =
            new RelayCommand(AddExistingDefect, () => Api.User.CanWrite(Module) && IsNotLad());
        UnlinkDefectCommand =
            new RelayCommand<object>(UnlinkDefect, x => Api.User.CanWrite(Module) && IsNotLad());
        ReloadDefectsCommand = new RelayCommand(ReloadDefects, () => Api.User.CanRead(Module));
        ViewDefectCommand = new RelayCommand<object>(ViewDefect, _ => Api.User.CanRead(Module));
    }

    private void CanExecuteChangedDefectsCommands()
    {
        NewDefectCommand.NotifyCanExecuteChanged();
        AddExistingDefectCommand.NotifyCanExecuteChanged();
        UnlinkDefectCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Sets the Defects busy flag around the fetch and clears it only once the fetch has returned.
    /// </summary>
    public async Task GetDefectsTask()
    {
        IsBusy["Defects"].IsBusy = true;
        Defects = await Api.ServiceLocator.Base(Module).Defects.GetDefectsAsync(InstanceId);
        IsBusy["Defects"].IsBusy = false;
    }

    public RelayCommand ReloadDefectsCommand { get; private set; }

    public void ReloadDefects()
    {
        TaskUtilities.FireAndForgetAsync(ReloadDefectsTask(), IsBusy["Defects"]);
    }

    /// <summary>
    /// Same fetch as GetDefectsTask, plus a short success alert kept out of the sidebar for the
    /// explicit reload.
    /// </summary>
    private async Task ReloadDefectsTask()
    {
        IsBusy["Defects"].IsBusy = true;
        Defects = await Api.ServiceLocator.Base(Module).Defects.GetDefectsAsync(InstanceId);
        IsBusy["Defects"].IsBusy = false;
        this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Success, 0)
            { AddToSideBar = false });
    }

    public RelayCommand NewDefectCommand { get; private set; }

    /// <summary>
    /// The window is built once and reused, and Reset(null) clears it before each use. A disabled
    /// window is not shown, and only a true dialog result goes on to create the defect.
    /// </summary>
    private void NewDefect()
    {
        _newDefectWindow ??= new NewItemWindow(ProjectConfig, ModuleType.Defects);

        _newDefectWindow.Reset(null);

        if (!_newDefectWindow.IsEnabled)
        {
            return;
        }

        if (_newDefectWindow.ShowDialog() != true)
        {
            return;
        }

        {
            // The new defect carries this instance's id, and creation runs under both the Defects
            // and Details busy indicators.
            NewDefect newDefect = _newDefectWindow.GetItemItemDto(new NewDefect
            {
                InstanceId = InstanceId
            });

            TaskUtilities.FireAndForgetAsync(
                NewDefectTask(newDefect, _newDefectWindow.OpenDetailsInNewWindow),
                IsBusy["Defects"], IsBusy["Details"], "Creating Defect");
        }

    }

    private async Task NewDefectTask(NewDefect newDefect, bool openDetailsInNewWindow)
    {
        DefectDetails createdDefect =
            await Api.ServiceLocator.Base(Module).Defects.AddAsync(newDefect);
        if (openDetailsInNewWindow)
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg(Shared.Enum.ModuleType.Defects, createdDefect.Id));
        }
        this.AlertUI("Defect Created");

        await GetDefectsTask();
        await RefreshTabCountsTask();
    }

    public RelayCommand AddExistingDefectCommand { get; private set; }

    private void AddExistingDefect()
    {
        TaskUtilities.FireAndForgetAsync(AddExistingDefectTask(), IsBusy["Defects"], IsBusy["Defects"], "Adding Defect");
    }

    /// <summary>
    /// The selector window is created once and shown from inside this task, after the full defect
    /// list has arrived from Api.Defects.Filters.AllAsync.
    /// </summary>
    private async Task AddExistingDefectTask()
    {
        _defectSelectorWindow ??= new ItemSelectorWindow();

        List<DefectsList> allDefects =
            await Api.Defects.Filters.AllAsync();

        _defectSelectorWindow.SetupDialog("Select Defect", "Add existing Defect", allDefects,
            "Title", true, "Add Defect", true);

        if (_defectSelectorWindow.ShowDialog() != true)
        {
            return;
        }

        // Duplicate picks are removed before linking, so picks 3, 3 and 5 send ids 3 and 5, both
        // linked to a list holding only this instance.
        var existingDefectIds = _defectSelectorWindow.SelectedItems<DefectsList>().Select(x => x.DefectId).Distinct().ToList();
        await Api.ServiceLocator.Base(Module).Defects.AddExistingDefectAsync(new DefectsToInstancesDto(
            (int)Module, existingDefectIds, new List<int> { InstanceId }));
        this.AlertUI("Defect(s) Added");

        await GetDefectsTask();
        // The defect list reload is awaited, but the tab counts refresh in the background under
        // the Details busy indicator.
        TaskUtilities.FireAndForgetAsync(RefreshTabCountsTask(), IsBusy["Details"]);
    }

    public RelayCommand<object> UnlinkDefectCommand { get; private set; }

    /// <summary>
    /// Declining the warning returns before anything is removed; otherwise UnlinkDefectTask runs
    /// under the Defects and Details busy indicators.
    /// </summary>
    public void UnlinkDefect(object defect)
    {
        if (!ConfirmWindow.ShowWarning("Remove Defect", "Confirm Remove Defect?", "Remove Defect"))
        {
            return;
        }

        TaskUtilities.FireAndForgetAsync(UnlinkDefectTask(defect), IsBusy["Defects"], IsBusy["Details"],
            "Removing Defect");
    }
}
