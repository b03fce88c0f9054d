/*
 * Lists enum values, pairs each value with display text taken from its DescriptionAttribute, and
 * parses comma-separated text into AppStatusFlags or ProcessStatusFlags.
 * ToKeyValueDescriptionCollection gets its text from the private GetDescription extension, and the
 * UserInputTypes properties are thin wrappers over the generic helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RalreLia.Shared.Enum;

public static class EnumUtil
{
    public static IEnumerable<TEnum> GetValues<TEnum>()
        where TEnum : struct, IConvertible, IComparable, IFormattable
    {
        // Enum.GetValues orders values by unsigned magnitude, not by declaration order.
        return System.Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
    }

    public static IEnumerable<KeyValuePair<TEnum, string>> ToKeyValueDescriptionCollection<TEnum>()
        where TEnum : System.Enum
    {
        return System.Enum.GetValues(typeof(TEnum))
                   .Cast<TEnum>()
                   .Select(value => new KeyValuePair<TEnum, string>(value, value.GetDescription()));
    }

    public static IEnumerable<UserInputTypes> GetUserInputTypesValues => GetValues<UserInputTypes>();

    /// <summary>
    /// The list is rebuilt on every read. Each key is the enum value cast to int.
    /// </summary>
    public static IEnumerable<KeyValuePair<int, string>> UserInputTypesAsKeyDescriptionPair =>
        ToKeyValueDescriptionCollection<UserInputTypes>().Select(pair => new KeyValuePair<int, string>((int)pair.Key, pair.Value)).ToList();

    public static AppStatusFlags ParseAppStatusFlags(string input)
    {
        AppStatusFlags final = AppStatusFlags.NotSet;

        // Each trimmed token is parsed on its own, and a token that matches no member is skipped
        // rather than failing the parse. An empty string gives NotSet, and a null input throws
        // from Split.
        var values = input.Split(',');
        foreach (var value in values)
        {
            if (System.Enum.TryParse(value.Trim(), out AppStatusFlags parsed))
                final |= parsed;
        }

        return final;
    }

    public static ProcessStatusFlags ParseProcessStatusFlags(string input)
    {
        ProcessStatusFlags final = ProcessStatusFlags.NotSet;

        var values = input.Split(',');
        foreach (var value in values)
        {
            if (System.Enum.TryParse(value.Trim(), out ProcessStatusFlags parsed))
                final |= parsed;
        }

        return final;
    }

    private static string GetDescription<TEnum>(this TEnum value)
        where TEnum : System.Enum
    {
        // When the member's field has no DescriptionAttribute, the member name is returned
        // instead.
        return value.GetType().GetField(value.ToString())
                    .GetCustomAttributes(typeof(DescriptionAttribute), false)
                    .OfType<DescriptionAttribute>()
                    .FirstOrDefault()?.Description ?? value.ToString();
    }
}
