/*
 * Reflection helpers: one reads a value's DescriptionAttribute, and the other copies matching
 * properties from one object to another.
 */
using System.ComponentModel;
using System.Linq;

namespace RalreLia.Shared.Extensions;

public static class ObjectExtensions
{
    public static string DescriptionAttr<T>(this T source)
    {
        var fi = source.GetType().GetField(source.ToString());

        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

        if (attributes.Length > 0)
            return attributes[0].Description;

        return source.ToString();
    }

    public static T CopyTo<T>(this object from, T to)
    {
        var frompropertyInfo = from.GetType().GetProperties();
        var tosetpropertyInfo = to.GetType().GetProperties();
        // A property is copied only when the target has a writable property with the same name and
        // exactly the same type. The first match is set, and the inner search then stops.
        foreach (var propertyInfo in frompropertyInfo)
        {
            foreach (var destPi in tosetpropertyInfo)
                if (destPi.CanWrite && propertyInfo.Name == destPi.Name && propertyInfo.PropertyType == destPi.PropertyType)
                {
                    destPi.SetValue(to, propertyInfo.GetValue(from));
                    break;
                }
        }

        // Returns the same target instance, so calls can be chained.
        return to;
    }
}
