namespace RalreLia.Wpf.Extensions;

/// <summary>
/// Reads and writes a public property by its name, for rows whose columns are chosen at run time.
/// </summary>
public static class ObjectExtensions
{
    /// <summary>
    /// Null when the object has no such property.
    /// </summary>
    public static object GetPropValue(this object obj, string propertyName)
    {
        return obj?.GetType().GetProperty(propertyName)?.GetValue(obj);
    }

    /// <summary>
    /// Does nothing when the object has no such writable property.
    /// </summary>
    public static void SetPropValue(this object obj, string propertyName, object value)
    {
        var property = obj?.GetType().GetProperty(propertyName);
        if (property is { CanWrite: true })
        {
            property.SetValue(obj, value);
        }
    }
}
