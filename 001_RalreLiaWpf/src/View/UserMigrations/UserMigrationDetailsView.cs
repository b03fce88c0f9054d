using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.View.UserMigrations;

/// <summary>
/// Details of one user migration item, in a grid page tab or a window of its own.
/// </summary>
public class UserMigrationDetailsView : ModuleDetailsView
{
    public UserMigrationDetailsView() : this(true)
    {
    }

    /// <param name="showTitleBox">False in a grid page tab, whose header already names the item.</param>
    public UserMigrationDetailsView(bool showTitleBox) : base(ModuleType.UserMigrations, showTitleBox)
    {
    }
}
