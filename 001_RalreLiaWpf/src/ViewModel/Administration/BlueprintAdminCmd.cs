using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Blueprints;

namespace RalreLia.Wpf.ViewModel.Administration;

/// <summary>
/// Parameter of SetBlueprintFlagCommand: the blueprint row and the flag to set, clear or toggle.
/// </summary>
public class BlueprintAdminCmd
{
    public BlueprintAdminCmd(BlueprintTreeItem blueprint, BlueprintFlags flag)
    {
        Blueprint = blueprint;
        Flag = flag;
    }

    public BlueprintTreeItem Blueprint { get; }
    public BlueprintFlags Flag { get; }
}

/// <summary>
/// Parameter of SetBlueprintFolderFlagCommand: the folder row and the folder flag to apply.
/// </summary>
public class BlueprintFolderAdminCmd
{
    public BlueprintFolderAdminCmd(BlueprintTreeItem blueprint, BlueprintFolderFlags flag)
    {
        Blueprint = blueprint;
        Flag = flag;
    }

    public BlueprintTreeItem Blueprint { get; }
    public BlueprintFolderFlags Flag { get; }
}
