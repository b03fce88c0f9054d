using System;
using System.Collections.ObjectModel;
using System.Linq;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Reporting.Support;

namespace RalreLia.Wpf.ViewModel.Reporting.Support;

/// <summary>
/// Editable copy of a report's blueprint column: the blueprints and folders it lists, picked in
/// the blueprint columns panel. Id tells the columns of one report apart.
/// </summary>
public class BlueprintColumnUI
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public ModuleType ModuleType { get; set; }
    public string ColumnName { get; set; }
    public bool AllOnOneLine { get; set; }
    public bool TrimToFolderBlueprint { get; set; }
    public int TrimToFolderDepth { get; set; }
    public ObservableCollection<BlueprintSimpleItem> BlueprintColumnItemList { get; set; } = new();

    /// <summary>
    /// ModuleType as the int key of DataMiningUIConfig.BlueprintColumnModuleTypes, which the
    /// panel's module picker sets (a binding does not turn an int into the enum).
    /// </summary>
    public int ModuleId
    {
        get => (int)ModuleType;
        set => ModuleType = (ModuleType)value;
    }

    public BlueprintColumnUI(ModuleType moduleType)
    {
        ModuleType = moduleType;
    }

    public BlueprintColumnUI(int moduleId) : this((ModuleType)moduleId)
    {
    }

    /// <summary>
    /// The stored column: blueprints and folders go to their own id lists.
    /// </summary>
    public BlueprintColumn GetBlueprintColumn()
    {
        return new BlueprintColumn
        {
            ModuleType = ModuleType,
            ColumnName = ColumnName,
            AllOnOneLine = AllOnOneLine,
            TrimToFolderBlueprint = TrimToFolderBlueprint,
            TrimToFolderDepth = TrimToFolderDepth,
            BlueprintIds = BlueprintColumnItemList.Where(x => x.IsBlueprint).Select(x => x.ItemId).ToList(),
            BlueprintFolderIds = BlueprintColumnItemList.Where(x => !x.IsBlueprint).Select(x => x.ItemId).ToList()
        };
    }
}
