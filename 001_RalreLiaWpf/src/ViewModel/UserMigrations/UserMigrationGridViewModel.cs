/*
 * Grid view model for the user-migrations module, with UserMigrationsList rows and
 * UserMigrationDetailsViewModel as its details type. The locator registers it as a singleton, so
 * the container builds it only once.
 */
#region

using RalreLia.Shared.Constants;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Messenger;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.BaseViewModel;

#endregion

namespace RalreLia.Wpf.ViewModel.UserMigrations;

public class UserMigrationGridViewModel : GridObservableObject<UserMigrationsList, UserMigrationDetailsViewModel>
{
    #region Constructor

    public UserMigrationGridViewModel() : base(ModuleType.UserMigrations)
    {
        //DesignMode check avoid issues with the ViewModelLocator and DesignData.
        if (DesignMode.IsInDesignMode) return;
        WireCommands();

        // Design mode skips this line, so the designer never gets a details view model from this
        // constructor.
        DetailsViewModel = new UserMigrationDetailsViewModel();
    }

    #endregion

    private void WireCommands()
    {
    }
}
