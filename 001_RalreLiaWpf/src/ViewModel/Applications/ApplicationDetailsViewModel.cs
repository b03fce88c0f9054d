/*
 * Shows the details of one application record and offers commands to supersede it to a new or
 * existing application, to clear that supersede, and to accept, reject or set it pending. Each
 * command needs a user permission on the module plus IsNotLad(), and the enabled states are
 * refreshed whenever an instance finishes loading. Every action runs as a fire-and-forget task
 * under the "Details" busy indicator, calls Api.Applications.Crud with the current InstanceId,
 * shows the returned message, and then reloads the instance so the panel shows the new state.
 */
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace RalreLia.Wpf.ViewModel.Applications;

public class ApplicationDetailsViewModel : DetailsViewModelBase<ApplicationDetails>, IInFocusTabChanged
{
    /// <summary>
    /// Commands are created before the load so the command properties are never null for bindings,
    /// and the InstanceLoaded subscription makes every later load re-run the CanExecute checks.
    /// </summary>
    public ApplicationDetailsViewModel(int instanceId) : base(ModuleType.Applications)
    {
        WireCommands();
        GetInstance(instanceId);
		InstanceLoaded += OnInstanceLoaded;
    }

    private void OnInstanceLoaded(object sender, EventArgs e)
    {
        CanExecuteChangedCommands();
    }

    /// <summary>
    /// The parameterless constructor loads no instance; the grid's details panel loads them later,
    /// and each load refreshes the command states.
    /// </summary>
    public ApplicationDetailsViewModel() : base(ModuleType.Applications)
    {
		WireCommands();
		InstanceLoaded += OnInstanceLoaded;
    }
    public void InFocusTabChanged()
    {
        if (string.IsNullOrEmpty(InFocusTab)) return;
    }
    private void WireCommands()
    {
        // New-target superseding needs create permission, while the other three commands need
        // write permission, and all four also require IsNotLad(). The Rationalise predicate
        // ignores its string parameter.
        SupersedeToNewCommand = new RelayCommand(SupersedeToNew, () => Api.User.CanCreate(Module) && IsNotLad());
        SupersedeToExistingCommand = new RelayCommand(SupersedeToExisting, () => Api.User.CanWrite(Module) && IsNotLad());
        RationaliseCommand = new RelayCommand<string>(GridCxtRationalise, x => Api.User.CanWrite(Module) && IsNotLad());
        ClearSupersedeCommand = new RelayCommand(GridCxtClearSupersede, () => Api.User.CanWrite(Module) && IsNotLad());
    }
    /// <summary>
    /// RelayCommand does not re-query CanExecute on its own, so bound buttons keep their old
    /// enabled state until these notifications fire.
    /// </summary>
    private void CanExecuteChangedCommands()
    {
        SupersedeToNewCommand.NotifyCanExecuteChanged();
        SupersedeToExistingCommand.NotifyCanExecuteChanged();
        RationaliseCommand.NotifyCanExecuteChanged();
        ClearSupersedeCommand.NotifyCanExecuteChanged();
    }

    public RelayCommand SupersedeToNewCommand { get; set; }
    private void SupersedeToNew() => TaskUtilities.FireAndForgetAsync(SupersedeToNewTask(), IsBusy["Details"], "Superseding Application(s)");

    /// <summary>
    /// A null id from NewInstanceTask means no application was created, and nothing is superseded.
    /// If it returns 42, the current instance is superseded to 42.
    /// </summary>
    private async Task SupersedeToNewTask()
    {
        int? newAppId = await NewInstanceTask();
        if (newAppId == null)
            return;

        await DoSupersedeApplicationTask((int)newAppId);
    }
    public RelayCommand SupersedeToExistingCommand { get; set; }
    private void SupersedeToExisting()
    {
        SupersedeToExistingSelector();
    }
    
    /// <summary>
    /// The picker is built on first use and reused afterwards. It lists accepted, pending and
    /// rationalised items, and its create-new option is enabled only when the user can create.
    /// </summary>
    private ModuleItemPickerWindow _supersedeTargetPicker;
    private void SupersedeToExistingSelector()
    {

        _supersedeTargetPicker ??= new ModuleItemPickerWindow(ModuleType.Applications,
                "Supersede " + ModuleConfig.ModuleSettings.PluralName,
                $"Select an existing {ModuleConfig.ModuleSettings.SingularName} or create a new one to supersede this {ModuleConfig.ModuleSettings.SingularName} to. " +
                $"The selected {ModuleConfig.ModuleSettings.SingularName} will automatically be accepted into the main queue if it is not already present.",
                "Supersede",
                "New " + ModuleConfig.ModuleSettings.SingularName,
                    Api.User.CanCreate(Module),
                    false,
                    new GridViewExtensions { AppPendingQueue = { ShowAccepted = true, ShowPending = true, ShowRationalised = true } }
                );
		// The grid is filtered by the current application's name and filled without awaiting, so
		// the dialog can open before its rows arrive.
		var filterValue = InstanceDetails.AppName;

        TaskUtilities.FireAndForgetSafeAsync(_supersedeTargetPicker.GetGridDataTask(filterValue));


        _supersedeTargetPicker.ShowDialog();

        // Anything other than true, including a dialog closed without choosing, counts as no
        // selection; a warning is shown and the Details busy flag is cleared.
        if (_supersedeTargetPicker.DialogResult != true)
        {
            this.AlertUI($"No target {ModuleConfig.ModuleSettings.SingularName} selected to Supersede to.", MsMessageStatus.Warning);
            IsBusy["Details"].IsBusy = false;
            return;
        }
        int toAppId = _supersedeTargetPicker.SelectedItem.Id;
        TaskUtilities.FireAndForgetAsync(DoSupersedeApplicationTask(toAppId), IsBusy["Details"], "Superseding Application(s)");
    }
    private async Task DoSupersedeApplicationTask(int toAppId)
    {
		// A one-item list holding only the current instance is superseded to the chosen target.
		// GridCxtClearSupersedeTask undoes this with the same call, a null target and false.
		var msg = await Api.Applications.Crud.SupersedeAsync(new List<int> { InstanceId }, toAppId, true);
        this.AlertUI(msg);
        ReloadInstance();
    }
    public RelayCommand<string> RationaliseCommand { get; set; }
    private void GridCxtRationalise(string action) => TaskUtilities.FireAndForgetAsync(RationaliseAppsTask(action), IsBusy["Details"], "RationaliseApps", true);

    /// <summary>
    /// Only "accept", "reject" and "pending" reach the API; any other action string returns at once
    /// with no alert and no reload.
    /// </summary>
    private async Task RationaliseAppsTask(string action)
    {
        MsMessage result;
        switch (action)
        {
            case "accept":
                result = await Api.Applications.Crud.AcceptAsync([InstanceId]);
				break;
            case "reject":
                result = await Api.Applications.Crud.RejectAsync([InstanceId]);
                break;
            case "pending":
                result = await Api.Applications.Crud.PendingAsync([InstanceId]);
                break;
            default:
                return; // No action is required
        }
        this.AlertUI(result);

        ReloadInstance();
    }
    public RelayCommand ClearSupersedeCommand { get; set; }

	private void GridCxtClearSupersede() => TaskUtilities.FireAndForgetAsync(GridCxtClearSupersedeTask(), IsBusy["Details"], "Undoing Rationalisation");

	private async Task GridCxtClearSupersedeTask()
    {
        var result = await Api.Applications.Crud.SupersedeAsync(new List<int> {InstanceId }, null, false);
		this.AlertUI(result);
		ReloadInstance();
    }
}
