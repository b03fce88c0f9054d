/*
 * Details view model for one defect, built on the Defects module base. It can load an instance by
 * id at construction, and it starts a background load of defects when the focused tab changes to
 * the defects tab.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Api;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Dictionary;
using RalreLia.Shared.FieldDefinitions;
using RalreLia.Shared.FieldDefinitions.Support;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Support;
using RalreLia.Wpf.View.Support.SplashAndMessages;
using RalreLia.Wpf.ViewModel.BaseViewModel;
using RalreLia.Wpf.ViewModel.DeploymentUnits;
using RalreLia.Wpf.ViewModel.Reporting.Support;
using Telerik.Windows.Controls.Input;
using RalreLia.Api.Auth;
using RalreLia.Wpf.View.Performance;
using RalreLia.Shared.Microsoft.Exceptions;

namespace RalreLia.Wpf.ViewModel.Defects;

public class DefectDetailsViewModel : DetailsViewModelBase<DefectDetails>, IInFocusTabChanged
{
    #region Constructors And Private Methods

    /// <summary>
    /// Commands are wired before GetInstance loads the record for instanceId.
    /// </summary>
    public DefectDetailsViewModel(int instanceId) : base(ModuleType.Defects)
    {
        WireCommands();
        GetInstance(instanceId);
    }

    public DefectDetailsViewModel() : base(ModuleType.Defects)
    {
        WireCommands();
    }

    public void InFocusTabChanged()
    {
        // A null or empty tab name does nothing. The name is lowercased, so "TabDefects" matches
        // "tabdefects".
        if (string.IsNullOrEmpty(InFocusTab)) return;
        switch (InFocusTab.ToLower())
        {
            case "appuat":
                break;
            case "tabdefects":
                // The load is not awaited. The "Defects" busy entry and the message are passed
                // along with it. Any other tab name, "appuat" included, does nothing.
                TaskUtilities.FireAndForgetAsync(GetDefectsTask(), IsBusy["Defects"], "Loading Defects");
                break;
        }
    }

    private void WireCommands() {}
    #endregion
}
