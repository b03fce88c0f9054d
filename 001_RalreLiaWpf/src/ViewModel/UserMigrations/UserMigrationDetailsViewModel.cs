/*
 * View model for the details of one user migration. Both constructors pass
 * ModuleType.UserMigrations to the base and wire commands. Only the instance-id constructor then
 * loads a record, through GetInstance.
 */
#region

using RalreLia.Shared;
using RalreLia.Shared.Constants;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.ViewModel.BaseViewModel;

#endregion

namespace RalreLia.Wpf.ViewModel.UserMigrations;

public class UserMigrationDetailsViewModel : DetailsViewModelBase<UserMigrationDetails>, IInFocusTabChanged
{
    public UserMigrationDetailsViewModel(int instanceId) : base(ModuleType.UserMigrations)
    {
        WireCommands();
        GetInstance(instanceId);
    }
    
    /// <summary>
    /// The grid view model uses this constructor to build its details pane with no record loaded.
    /// </summary>
    public UserMigrationDetailsViewModel() : base(ModuleType.UserMigrations)
    {
        WireCommands();
    }
    
    public void InFocusTabChanged()
    {
    }

    private void WireCommands()
    {
    }
}
