using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.UserMigrations;

namespace RalreLia.Wpf.View.UserMigrations;

/// <summary>
/// The user migrations grid page that the main menu opens.
/// </summary>
public class UserMigrationGridView : ModuleGridView
{
    public UserMigrationGridView() : base(ModuleType.UserMigrations, Ioc.Default.GetService<UserMigrationGridViewModel>(), new UserMigrationDetailsView(false))
    {
    }
}
