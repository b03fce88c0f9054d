/*
 * Loads, reloads and saves the named custom forms of the current instance. Each form is keyed by
 * its name in CustomForms, and its busy state uses the same name in IsBusy. WireCustomFormCommands
 * must run before the commands are used; reading needs read rights, while saving needs write
 * rights and IsNotLad(). A save writes the fields and fetches the form again, and when a button
 * triggered the save it runs that button afterwards.
 */
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Extensions;
using static RalreLia.Wpf.Extensions.AlertUIViewModelExtensions;

namespace RalreLia.Wpf.ViewModel.BaseViewModel;

public partial class DetailsViewModelBase<TDetails>
    where TDetails : CommonDetailsViewProperties, IModuleItemDetails
{
    private void WireCustomFormCommands()
    {
        GetCustomFormCommand = new RelayCommand<string>(GetCustomForm, _ => Api.User.CanRead(Module));
        ReloadCustomFormCommand = new RelayCommand<string>(ReloadCustomForm, _ => Api.User.CanRead(Module));
        SaveCustomFormCommand =
            new RelayCommand<CustomFormClientUpdater>(SaveCustomForm, _ => Api.User.CanWrite(Module) && IsNotLad());
    }

    /// <summary>
    /// Only the save command is re-queried; the get and reload commands are not refreshed here.
    /// </summary>
    private void CanExecuteChangedCustomFormCommands()
    {
        SaveCustomFormCommand.NotifyCanExecuteChanged();
    }

    #region Get/Reload Custom Forms

    public RelayCommand<string> GetCustomFormCommand { get; set; }

    private void GetCustomForm(string customFormName)
    {
        TaskUtilities.FireAndForgetAsync(GetCustomFormTask(customFormName),
            IsBusy[customFormName], "Get Data", false);
    }

    /// <summary>
    /// Stores the fetched form into the existing CustomForms entry for that name instead of
    /// replacing the entry.
    /// </summary>
    private async Task GetCustomFormTask(string customFormName)
    {
        var customForm = await Api.ServiceLocator.Base(Module).CustomForms.GetAsync(InstanceId, customFormName);
        CustomForms[customFormName].CustomForm = customForm;
    }

    public RelayCommand<string> ReloadCustomFormCommand { get; set; }

    private void ReloadCustomForm(string customFormName)
    {
        TaskUtilities.FireAndForgetAsync(ReloadCustomFormTask(customFormName),
            IsBusy[customFormName], "Reload Data", false);
    }

    private async Task ReloadCustomFormTask(string customFormName)
    {
        var customForm = await Api.ServiceLocator.Base(Module).CustomForms.GetAsync(InstanceId, customFormName);
        CustomForms[customFormName].CustomForm = customForm;
        // Unlike the plain get, a reload confirms with a short alert kept out of the sidebar.
        this.AlertUI(new MsMessage("Reloaded...", MsMessageStatus.Success, 0)
        {
            AddToSideBar = false
        });
    }

    #endregion

    #region Save Custom form

    public RelayCommand<CustomFormClientUpdater> SaveCustomFormCommand
    {
        get;
        set;
    }

    private void SaveCustomForm(CustomFormClientUpdater clientUpdater)
    {
        TaskUtilities.FireAndForgetAsync(SaveCustomFormTask(clientUpdater), IsBusy[clientUpdater.CustomFormName],
            "Saving", false);
    }

    private async Task SaveCustomFormTask(CustomFormClientUpdater clientUpdater)
    {
        // The form is fetched again after the update so the view shows the saved values.
        var saveResult = await Api.ServiceLocator.Base(Module).CustomForms.UpdateManyAsync(clientUpdater.Fields);
        var customForm = await Api.ServiceLocator.Base(Module).CustomForms.GetAsync(InstanceId, clientUpdater.CustomFormName);
        CustomForms[clientUpdater.CustomFormName].CustomForm = customForm;

        // If this save action was by pressing a custom form button,
        // we also need to execute that button
        if (clientUpdater.ExecuteButtonField != null)
        {
            // The button runs only after its form's fields are saved. The form is then reloaded,
            // which shows its own "Reloaded..." alert, and the button's messages follow it one by
            // one.
            var buttonResult = await CustomFormHelper.ExecuteCustomFormButton(Module,
                clientUpdater.ExecuteButtonField,
                IsBusy[clientUpdater.CustomFormName]);
            await ReloadCustomFormTask(clientUpdater.CustomFormName);
            foreach (var msMessage in buttonResult)
            {
                this.AlertUI(msMessage);
            }
        }
        else
        {
            // Without a button, the update's own result message is shown.
            this.AlertUI(saveResult);
        }
    }

    #endregion
}
