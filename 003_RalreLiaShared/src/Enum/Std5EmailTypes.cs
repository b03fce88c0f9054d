/*
 * Email kinds numbered 1 to 6, with no member at 0.
 */
namespace RalreLia.Shared.Enum;

public enum Std5EmailTypes
{
    Request = 1,
    Reminder = 2,
    Complete = 3,
    Update = 4,
    Cancel = 5,
    Other = 6
}
