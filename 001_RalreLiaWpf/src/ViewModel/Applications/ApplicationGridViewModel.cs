/*
 * Adds grid context-menu actions for the applications module: batch superseding (rationalising) of
 * selected rows into a chosen, new or typed-in target, queue status changes, clearing supersedence
 * links, cleaning version strings, and ACE recommendation dialogs. Each command's entry method
 * reads the grid selection, validates it and asks for confirmation through modal windows on the
 * calling thread. The server work then runs as a task passed to TaskUtilities.FireAndForgetAsync
 * with the shared "Grid" busy indicator. Every mutating path reports the API message through
 * AlertUI and reloads the main grid with LastGridFilter, except when the supersede-to-id dialog's
 * reload option is off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using RalreLia.Api;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Modules;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using CommunityToolkit.Mvvm.Input;
using Telerik.Windows.Controls;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;
using System.Collections;
using System.Windows.Input;
using RalreLia.Wpf.View;
using RalreLia.Api.Modules.Shared;
using System;
using System.Text.RegularExpressions;

namespace RalreLia.Wpf.ViewModel.Applications;

public class ApplicationGridViewModel : GridObservableObject<ApplicationsList, ApplicationDetailsViewModel>, IAlertUI
{
    /// <summary>
    /// Cached module display names, read once in WireCommands and reused in warning texts.
    /// </summary>
    private string _appPluralName;
    private string _appSingularName;
    /// <summary>
    /// Remembers the reload choice from the last supersede-to-id dialog so the next dialog opens
    /// with it; starts as true.
    /// </summary>
    private bool SupersedeToAppIdReloadGrid { get; set; } = true;
    /// <summary>
    /// Created on first use and reused, so the constructor arguments from that first call,
    /// including its prompt text, stay in place.
    /// </summary>
    private ModuleItemPickerWindow _supersedeTargetPicker;

    public ApplicationGridViewModel() : base(ModuleType.Applications)
    {
        // In the designer neither commands nor DetailsViewModel are created, so those properties
        // stay null there.
        if (DesignMode.IsInDesignMode) return;
        WireCommands();

        DetailsViewModel = new ApplicationDetailsViewModel();
    }

    private void WireCommands()
    {
        _appPluralName = this.ModuleConfig.ModuleSettings.PluralName;
        _appSingularName = this.ModuleConfig.ModuleSettings.SingularName;

        // Each CanExecute delegate checks the current user's rights on Module; only superseding to
        // a new application needs create rights, the rest need write rights.
        GridCxtAceAppRecommendationsCommand = new RelayCommand(GridCxtAceAppRecommendations, () => Api.User.CanWrite(Module));
        GridCxtAceAppNameNormalisationCommand = new RelayCommand(GridCxtAceAppNameNormalisation, () => Api.User.CanWrite(Module));
        GridCxtAceAppRationalisationCommand = new RelayCommand(GridCxtAceAppRationalisation, () => Api.User.CanWrite(Module));


        GridCxtSupersedeToNewCommand = new RelayCommand(SupersedeToNew, () => Api.User.CanCreate(Module));
        GridCxtSupersedeToExistingCommand = new RelayCommand(SupersedeToExisting, () => Api.User.CanWrite(Module));
        GridCxtSupersedeToAppIdCommand = new RelayCommand(SupersedeToAppId, () => Api.User.CanWrite(Module));

        GridCxtRationaliseCommand = new RelayCommand<string>(GridCxtRationalise, (string x) => Api.User.CanWrite(Module));
        GridCxtClearSupersedeCommand = new RelayCommand(GridCxtClearSupersede, () => Api.User.CanWrite(Module));

        GridCxtCleanVersionStringsCommand = new RelayCommand(GridCxtCleanVersionStrings, () => Api.User.CanWrite(Module));
    }

    #region Ace Rat Approve

    private AppAceApproveWindow AppRatApproveWindow { get; set; }
    public RelayCommand GridCxtAceAppRecommendationsCommand { get; set; }
    public RelayCommand GridCxtAceAppNameNormalisationCommand { get; set; }
    public RelayCommand GridCxtAceAppRationalisationCommand { get; set; }

    private void GridCxtAceAppRecommendations()
    {
        // The three ACE commands share one dialog and differ only in the view mode passed in.
        TaskUtilities.FireAndForgetAsync(GridCxtAceRecommendations(AppAceApproveWindow.AceViewMode.Both), IsBusy["Grid"], "Running ACE App Name Recommendations");
    }
    private void GridCxtAceAppNameNormalisation()
    {
        TaskUtilities.FireAndForgetAsync(GridCxtAceRecommendations(AppAceApproveWindow.AceViewMode.Normalisation), IsBusy["Grid"], "Running ACE App Name Normalisation");
    }
    private void GridCxtAceAppRationalisation()
    {
        TaskUtilities.FireAndForgetAsync(GridCxtAceRecommendations(AppAceApproveWindow.AceViewMode.Rationalisation), IsBusy["Grid"], "Running ACE App Rationalisation");
    }

    private Task GridCxtAceRecommendations(AppAceApproveWindow.AceViewMode mode)
    {
        // The window is built once and reused; its size limits are reset to the primary screen on
        // each opening.
        AppRatApproveWindow ??= new AppAceApproveWindow(Api);
        AppRatApproveWindow.MaxWidth = SystemParameters.PrimaryScreenWidth;
        AppRatApproveWindow.MaxHeight = SystemParameters.PrimaryScreenHeight;

        AppRatApproveWindow.SetViewMode(mode);
        // The dialog is loaded with the currently selected ids before it is shown modally.
        AppRatApproveWindow.Load(GetSelectedIds());

        AppRatApproveWindow.ShowDialog();
        // The work is synchronous and finishes when the dialog closes; the completed task just
        // fits the FireAndForgetAsync signature.
        return Task.CompletedTask;
    }

    #endregion

    #region SupersedeToAppId

    private SupersedeToAppIdWindow SupersedeToAppIdWindow { get; set; }
    public RelayCommand GridCxtSupersedeToAppIdCommand { get; set; }

    private void SupersedeToAppId()
    {
        TaskUtilities.FireAndForgetAsync(SupersedeToAppIdTask(), IsBusy["Grid"], "Rationalise Application(s)");
    }

    private async Task SupersedeToAppIdTask()
    {
        var fromAppIds = GetSelectedIds();
        if (fromAppIds.Count == 0)
        {
            this.AlertUI("No " + _appPluralName + " selected", MsMessageStatus.Warning);
            return;
        }

        SupersedeToAppIdWindow ??= new SupersedeToAppIdWindow(Api);
        // Reset receives the previous reload choice so the checkbox state carries over between
        // uses.
        SupersedeToAppIdWindow.Reset(SupersedeToAppIdReloadGrid);

        var res = SupersedeToAppIdWindow.ShowDialog();
        // ShowDialog returns a nullable bool; cancel or closing the window (false or null) ends
        // without changes.
        if (res != true) return;

        SupersedeToAppIdReloadGrid = SupersedeToAppIdWindow.ReloadGrid;
        var toAppId = SupersedeToAppIdWindow.AppId;
        // An id of 0 is taken to mean no target was entered, so nothing is superseded.
        if (toAppId == 0) return;


        await DoSupersedeApplicationTask(fromAppIds, toAppId, SupersedeToAppIdReloadGrid);
    }
    
    #endregion

    #region SupersedeToNew

    public RelayCommand GridCxtSupersedeToNewCommand { get; set; }

    private void SupersedeToNew()
    {
        TaskUtilities.FireAndForgetAsync(SupersedeToNewTask(), IsBusy["Grid"], "Rationalise Application(s)");
    }

    private async Task SupersedeToNewTask()
    {
        var fromAppIds = GetSelectedIds();
        if (fromAppIds.Count == 0)
        {
            this.AlertUI("No " + _appPluralName + " selected", MsMessageStatus.Warning);
            return;
        }

        var selItems = GetSelectedItems<ApplicationsList>();
        // Proposes the most frequent name among the selected rows; GroupBy keeps first-seen order
        // and OrderByDescending is stable, so ties go to the earliest row. Example: names A, B, A,
        // B, C give A.
        var initialAppName = selItems.GroupBy(x => x.AppName).Select(x => (x.Key, x.Count())).OrderByDescending(x => x.Item2).Select(x => x.Item1).FirstOrDefault();
        var initialAppVendor = selItems.GroupBy(x => x.AppVendor).Select(x => (x.Key, x.Count())).OrderByDescending(x => x.Item2).Select(x => x.Item1).FirstOrDefault();
        var initialParams = new Dictionary<string, string>
        {
            {"appname",initialAppName },
            {"appvendor",initialAppVendor}
        };
        // A null id means the new-item flow produced no application, so nothing is superseded.
        var newAppId = await NewInstanceTask(false, initialParams);
        if (newAppId == null) return;

        // The grid is always reloaded here so the newly created target appears.
        await DoSupersedeApplicationTask(fromAppIds, newAppId.Value, true);
    }

    #endregion

    #region SupersedeToExisting

    public RelayCommand GridCxtSupersedeToExistingCommand { get; set; }

    /// <summary>
    /// Runs synchronously on the UI thread and queues the server call only after both dialogs
    /// succeed; each early exit clears the grid busy flag.
    /// </summary>
    private void SupersedeToExisting()
    {
        var fromAppIds = GetSelectedIds();
        if (fromAppIds.Count == 0)
        {
            this.AlertUI("No " + _appPluralName + " selected", MsMessageStatus.Warning);
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        var txt = $"Select an existing {ModuleConfig.ModuleSettings.SingularName} or create a new one to rationalise these {fromAppIds.Count} {ModuleConfig.ModuleSettings.PluralName} to. " +
                  $"The selected {ModuleConfig.ModuleSettings.SingularName} will automatically be accepted into the main queue if it is not already present.";
        // Grid options show accepted and pending items but hide rationalised ones as candidate
        // targets.
        _supersedeTargetPicker ??= new ModuleItemPickerWindow( ModuleType.Applications, "Supersede " + ModuleConfig.ModuleSettings.PluralName, txt, "Rationalise", "New " + ModuleConfig.ModuleSettings.SingularName, Api.User.CanCreate(Module), false, new GridViewExtensions
        {
            AppPendingQueue =
            {
                ShowAccepted = true,
                ShowPending = true,
                ShowRationalised = false
            }
        });

        var appIds = string.Join(' ', fromAppIds);
        // The picker's grid load is started without awaiting, so the dialog opens while the data
        // is still arriving.
        _supersedeTargetPicker.GetGridDataTask(appIds).FireAndForgetSafeAsync();
        _supersedeTargetPicker.ShowDialog();
        if (_supersedeTargetPicker.DialogResult != true)
        {
            this.AlertUI("No target " + _appSingularName + " selected to Rationalise to.", MsMessageStatus.Warning);
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        var confirmText = $"Rationalise {fromAppIds.Count} {ModuleConfig.ModuleSettings.PluralName}";
        // A null title is shown as an empty string in the confirmation text.
        if (ConfirmWindow.ShowConfirm(confirmText, $"Supersede {fromAppIds.Count} {ModuleConfig.ModuleSettings.PluralName} to {_supersedeTargetPicker.SelectedItem.Title ?? string.Empty}? ", "Rationalise") != true)
        {
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        // The id is read only after DialogResult is true, when the picker has a selected item.
        var toAppId = _supersedeTargetPicker.SelectedItem.Id;
        TaskUtilities.FireAndForgetAsync(DoSupersedeApplicationTask(fromAppIds, toAppId, true), IsBusy["Grid"], "Rationalise Application(s)");
    }

    #endregion

    #region SupersedeTasks

    /// <summary>
    /// Shared by all three supersede paths; moveFromIdsToRationalised asks the API to move the
    /// source applications into the rationalised queue as well.
    /// </summary>
    private async Task DoSupersedeApplicationTask(List<int> fromAppIds, int toAppId, bool reloadGrid = true)
    {
        // Drops the target from the sources so an application is never superseded to itself; this
        // changes the caller's list. Example: sources [5, 7, 9] with target 7 send [5, 9].
        fromAppIds.Remove(toAppId);
        var msg = await Api.Applications.Crud.SupersedeAsync(fromAppIds, toAppId, moveFromIdsToRationalised: true);
        this.AlertUI(msg);

        if (reloadGrid) await ReloadMainGridInternalTask(LastGridFilter);
    }

    #endregion

    #region Rationalise group

    public RelayCommand<string> GridCxtRationaliseCommand { get; set; }

    /// <summary>
    /// The action comes from the command parameter; an empty or unknown value falls through with
    /// confirmed still false and only clears the busy flag.
    /// </summary>
    private void GridCxtRationalise(string action)
    {
        if (string.IsNullOrWhiteSpace(action))
        {
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        var ids = GetSelectedIds();
        if (ids.Count == 0)
        {
            RadWindow.Alert("No " + ModuleConfig.ModuleSettings.PluralName + " selected");
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        var confirmed = false;
        switch (action)
        {
            // Accept and reject use a normal confirmation; pending and rationalise use the warning
            // window because they change status without removing supersedence links.
            case "accept": confirmed = ConfirmWindow.ShowConfirm($"Accept {ids.Count} {ModuleConfig.ModuleSettings.PluralName}", $"Move {ids.Count} {ModuleConfig.ModuleSettings.PluralName} into main queue? ", "Accept"); break;
            case "reject": confirmed = ConfirmWindow.ShowConfirm($"Reject {ids.Count} {ModuleConfig.ModuleSettings.PluralName}", $"Reject {ids.Count} {ModuleConfig.ModuleSettings.PluralName}? These {ModuleConfig.ModuleSettings.PluralName} will not be considered in User-App Readiness reports. ", "Reject"); break;
            case "pending": confirmed = ConfirmWindow.ShowWarning("Return " + ModuleConfig.ModuleSettings.PluralName + " to Pending Queue", $"Return {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to the Pending queue? This will change the {ModuleConfig.ModuleSettings.PluralName} status but will not remove any existing supercedence links.", "Return to Pending",""); break;
            case "rationalise": confirmed = ConfirmWindow.ShowWarning("Manually move " + ModuleConfig.ModuleSettings.PluralName + " to Rationalised Queue", $"Manually move {ids.Count} {ModuleConfig.ModuleSettings.PluralName} to the Rationalised queue? This will change the {ModuleConfig.ModuleSettings.PluralName} status but will not remove any existing supercedence links.", "Move to Rationalised"); break;
        }
        if (!confirmed)
        {
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        TaskUtilities.FireAndForgetAsync(RationaliseAppsTask(action,ids), IsBusy["Grid"], "RationaliseApps", true);
    }

    /// <summary>
    /// Maps the same action strings to API calls; only known actions reach here, since unknown ones
    /// are never confirmed.
    /// </summary>
    private async Task RationaliseAppsTask(string action, List<int> appIds)
    {
        MsMessage result = null;
        switch (action)
        {
            case "accept":
                result = await Api.Applications.Crud.AcceptAsync(appIds);
                break;
            case "reject":
                result = await Api.Applications.Crud.RejectAsync(appIds);
                break;
            case "pending":
                result = await Api.Applications.Crud.PendingAsync(appIds);
                break;
            case "rationalise":
                result = await Api.Applications.Crud.RationaliseAsync(appIds);
                break;
        }

        this.AlertUI(result);
        await ReloadMainGridInternalTask(LastGridFilter);
    }

    #endregion

    #region ClearSupersede

    public RelayCommand GridCxtClearSupersedeCommand { get; set; }

    private void GridCxtClearSupersede()
    {
        // The selected rows are captured when the command fires, before the task runs.
        TaskUtilities.FireAndForgetAsync(GridCxtClearSupersedeTask(GetSelectedItems<ApplicationsList>()), IsBusy["Grid"], "Clear " + ModuleConfig.ModuleSettings.SingularName + " Rationalisation");
    }

    private async Task GridCxtClearSupersedeTask(List<ApplicationsList> apps)
    {
        if (apps.Count == 0)
        {
            this.AlertUI("No " + ModuleConfig.ModuleSettings.PluralName + " selected", MsMessageStatus.Warning);
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        // Counts rows with no SupersededBy link; if every row is unlinked there is nothing to
        // clear.
        var alreadyClear = apps.Count(x => x.SupersededBy == null);
        if (alreadyClear == apps.Count)
        {
            this.AlertUI("None of the selected " + ModuleConfig.ModuleSettings.PluralName + " have been rationalised to another " + ModuleConfig.ModuleSettings.SingularName, MsMessageStatus.Warning);
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        var msg = "";
        // A partial selection is allowed with a note. Example: 5 rows, 2 unlinked, gives "Note: 2
        // of the selected ..." and only the 3 linked ids are sent.
        if (alreadyClear > 0)
        {
            msg = $"Note: {alreadyClear} of the selected {ModuleConfig.ModuleSettings.PluralName} have not been rationalised to another {ModuleConfig.ModuleSettings.SingularName} and will be ignored.";
        }

        if (ConfirmWindow.ShowWarning("Clear Rationalised " + ModuleConfig.ModuleSettings.SingularName, "Confirm clear rationalisation by " + ModuleConfig.ModuleSettings.SingularName + "? " + msg, "Clear Rationalisation") != true)
        {
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        var ids = apps.Where(x => x.SupersededBy != null).Select(x => x.AppId).ToList();
        // A null target with moveFromIdsToRationalised false is the call that clears existing
        // links.
        var msg2 = await Api.Applications.Crud.SupersedeAsync(ids,null, moveFromIdsToRationalised: false);
        this.AlertUI(msg2);
        await ReloadMainGridInternalTask(LastGridFilter);
    }

    #endregion

    #region CleanVersionStrings
    public RelayCommand GridCxtCleanVersionStringsCommand { get; set; }

    public void GridCxtCleanVersionStrings()
    {
        // Confirms on the UI thread, then queues the fetch, compare and update as one background
        // task.
        var ids = GetSelectedIds();
        if (ids.Count == 0)
        {
            this.AlertUI("No " + ModuleConfig.ModuleSettings.PluralName + " selected", MsMessageStatus.Warning);
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        if (ConfirmWindow.ShowWarning("Clean " + ModuleConfig.ModuleSettings.SingularName + " Versions", $"Try to clean the version of {ids.Count} {ModuleConfig.ModuleSettings.PluralName}?", "Clean Versions") != true)
        {
            IsBusy["Grid"].IsBusy = false;
            return;
        }

        TaskUtilities.FireAndForgetAsync(GridCxtCleanVersionStringsTask(ids), IsBusy["Grid"],
            "Clean " + ModuleConfig.ModuleSettings.SingularName + " Versions");
    }

    public async Task GridCxtCleanVersionStringsTask(List<int> ids)
    {
        // Records are fetched again by id so the comparison uses current server values, not grid
        // rows.
        var apps = await this.Api.Applications.Filters.ByIdsAsync(ids);
        var toFix = new List<object>();

        // Rows whose version cannot be parsed are skipped without notice.
        foreach (var app in apps)
        {
            // System.Version reports Build and Revision as -1 when they are absent, so "1.2" gives
            // VersionBuild and VersionRevision of -1 in the comparisons below.
            if (!TryParseVersion(app.AppVersion, out var newVersion)) continue;

            if (app.AppVersion != newVersion.ToString())
            {
                // One update object is added per changed field, so a single application can add up
                // to five entries and the reported count counts fields, not applications.
                toFix.Add(new { ApplicationId = app.Id, AppVersion = newVersion.ToString() });
            }
            if (app.VersionMajor != newVersion.Major)
            {
                toFix.Add(new { ApplicationId = app.Id, VersionMajor = newVersion.Major });
            }
            if (app.VersionMinor != newVersion.Minor)
            {
                toFix.Add(new { ApplicationId = app.Id, VersionMinor = newVersion.Minor });
            }
            if (app.VersionBuild != newVersion.Build)
            {
                toFix.Add(new { ApplicationId = app.Id, VersionBuild = newVersion.Build });
            }
            if (app.VersionRevision != newVersion.Revision)
            {
                toFix.Add(new { ApplicationId = app.Id, VersionRevision = newVersion.Revision });
            }
        }

        if (toFix.Count > 0)
        {
            this.AlertUI(toFix.Count + " Version fixes found");
            await this.Api.Applications.Crud.UpdateViaApiObjectsAsync(toFix, false);
            await ReloadMainGridInternalTask(this.LastGridFilter);
        }
        else
        {
            this.AlertUI("No Version fixes found");
        }
    }


    /// <summary>
    /// Tries three passes, each more lenient than the last, and returns on the first string
    /// System.Version accepts; on failure version ends null.
    /// </summary>
    public bool TryParseVersion(string dirtyVersion, out Version version)
    {
        version = null;
        if (string.IsNullOrWhiteSpace(dirtyVersion)) return false;
        if (Version.TryParse(dirtyVersion, out version)) return true;

        // Second pass lowercases, strips spaces and hyphens, and turns commas and underscores into
        // dots. Example: "1,2_3" becomes "1.2.3".
        dirtyVersion = dirtyVersion.ToLower()
            .Replace(" ", "")
            .Replace("-", "")
            .Replace(",", ".")
            .Replace("_", ".");
        if (Version.TryParse(dirtyVersion, out version)) return true;

        // Third pass keeps only digits and dots; a single number gets ".0" because Version needs
        // at least two parts. Example: "v12" becomes "12", then "12.0", parsed as 12.0.
        dirtyVersion = Regex.Replace(dirtyVersion, "[^0-9.]", "");
        if (!dirtyVersion.Contains(".")) dirtyVersion += ".0";
        if (Version.TryParse(dirtyVersion, out version)) return true;

        // Still fails for input with no digits (for example "abc" becomes ".0"), empty parts such
        // as "1..2", or more than four parts.
        return false;
    }



    #endregion
}
