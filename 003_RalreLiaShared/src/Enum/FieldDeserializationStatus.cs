/*
 * Tells apart a field missing from input, explicitly set to null, or given a value. The default is
 * WasNotPresent.
 */
namespace RalreLia.Shared.Enum;

public enum FieldDeserializationStatus
{
    WasNotPresent,
    WasSetToNull,
    HasValue
}
