namespace RalreLia.Wpf.Assets.Enum;

/// <summary>
/// Keys of the busy flags that every module screen holds, one for each part of the screen that
/// loads on its own.
/// </summary>
public static class IsBusyTypes
{
    public static readonly List<string> IsBusyList =
    [
        "Grid", "Details", "Notes", "Attachments", "Contacts", "Defects", "Tasks", "Links", "History",
        "Surveys", "TestSignOff", "Datamining", "Dependencies", "RelatedItems", "Schedule", "ScheduleConfig"
    ];
}
