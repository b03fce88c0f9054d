/*
 * Null-tolerant string helpers for matching, extracting, trimming, changing case, replacing,
 * hashing and splitting text into ints, strings or key-value pairs. Most of these methods treat
 * null or whitespace input as empty and return an empty or default result instead of throwing.
 * Contains, CalculateHash and SplitAndParseToInt instead dereference their input directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RalreLia.Shared.Extensions;

public static class StringExtensionMethods
{
    public static bool Like(this string input, string pattern)
    {
        if (input == null || pattern == null) return false;
        // The pattern is a regular expression, not LIKE wildcards, and a match anywhere in the
        // input counts. Null on either side gives false.
        return Regex.IsMatch(input, pattern);
    }

    public static string GetTextBetweenBrackets(string input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return "";
        }

        // The lazy group stops at the first closing bracket: "[a] x [b]" gives "a, b", and
        // "[a[b]]" gives "a[b".
        var pattern = @"\[(.*?)\]";
        var matches = Regex.Matches(input, pattern);
        var results = new StringBuilder();
        foreach (Match match in matches)
        {
            var groupValue = match.Groups[1].Value;
            if (results.Length > 0)
            {
                results.Append(", ");
            }
            results.Append(groupValue);
        }

        return results.ToString();
    }
    
    public static string GetTextBetweenQuotes(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return string.Empty;
        }
    
        // Only the first quoted span is returned: "x 'ab' 'cd'" gives "ab". A missing closing
        // quote, or an empty pair '', gives an empty string.
        int start = input.IndexOf('\'');
        int end = input.IndexOf('\'', start + 1);

        if (start == -1 || end == -1 || end <= start + 1)
        {
            return string.Empty;
        }

        return input.Substring(start + 1, end - start - 1);
    }
    
    /// <summary>
    /// Trim To a value >= length value
    /// </summary>
    /// <param name="str"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    public static string TrimSafe(this string str, int length)
    {
        if (string.IsNullOrWhiteSpace(str))
            str = "";

        str = str.Trim();

        // The trimmed text is cut to at most length characters; for example, "  abcdef " with
        // length 3 gives "abc". A string of exactly length characters also enters this branch, but
        // Substring(0, length) leaves it whole.
        if (str.Length > length - 1)
        {
            str = str.Substring(0, length);
        }

        return str;
    }

    /// <summary>
    /// Trim a string 
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string TrimSafe(this string str)
    {
        if (string.IsNullOrWhiteSpace(str))
            str = "";

        return str.Trim();
    }

    public static IEnumerable<string> SplitAndTrim(this string value, params char[] separators)
    {
        if (string.IsNullOrWhiteSpace(value))
            return new List<string>();

        // Empty pieces are removed before trimming, so pieces made only of whitespace survive as
        // empty strings. For example, "a, ,b" split on ',' gives "a", "", "b".
        return value.Trim().Split(separators, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim())
                    .ToList();
    }

    public static string ToLowerSafe(this string str)
    {
        if (string.IsNullOrEmpty(str))
            str = "";

        return str.ToLower().Trim();
    }

    public static string ToUpperSafe(this string str)
    {
        if (string.IsNullOrEmpty(str))
            str = "";

        return str.ToUpper().Trim();
    }

    public static bool Contains(this string str, string substr, StringComparison cmp)
    {
        if (substr == null)
            throw new ArgumentNullException("substring", "substring cannot be null.");

        // A null str throws NullReferenceException from IndexOf rather than the
        // ArgumentNullException thrown for substr.
        return str.IndexOf(substr, cmp) >= 0;
    }

    public static string ReplaceString(this string str, string oldValue, string newValue, StringComparison comparison)
    {
        if (string.IsNullOrWhiteSpace(str) || string.IsNullOrEmpty(oldValue)) return str;

        var sb = new StringBuilder();

        var previousIndex = 0;
        // Each search restarts after the replaced match, so newValue is never searched again. For
        // example, replacing "a" with "aa" in "aba" gives "aabaa". Whitespace-only str is returned
        // unchanged.
        var index = str.IndexOf(oldValue, comparison);
        while (index != -1)
        {
            sb.Append(str.Substring(previousIndex, index - previousIndex));
            sb.Append(newValue);
            index += oldValue.Length;

            previousIndex = index;
            index = str.IndexOf(oldValue, index, comparison);
        }

        sb.Append(str.Substring(previousIndex));

        return sb.ToString();
    }

    public static string ReplaceIgnoreCase(this string input, string oldValue, string newValue)
    {
        if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(oldValue))
        {
            return input;
        }

        int index = 0;
        StringComparison comparison = StringComparison.OrdinalIgnoreCase;

        // After each replacement the search resumes past the inserted newValue, so that text is
        // not searched again even when it contains oldValue.
        while ((index = input.IndexOf(oldValue, index, comparison)) != -1)
        {
            input = input.Substring(0, index) + newValue + input.Substring(index + oldValue.Length);
            index += newValue.Length;
        }

        return input;
    }

    public static int ParseInt32(this string str, int defaultValue = 0)
    {
        if (!int.TryParse(str, out var result)) return defaultValue;
        return result;
    }

    public static bool CompareLowerSafe(this string str, string str2)
    {
        if (string.IsNullOrEmpty(str))
            str = "";

        if (string.IsNullOrEmpty(str2))
            str2 = "";

        // The comparison ignores case after trimming, so null, empty and whitespace-only text all
        // compare equal to each other.
        str = str.ToLower().Trim();
        str2 = str2.ToLower().Trim();

        return str.Equals(str2);
    }

    public static ulong CalculateHash(this string read)
    {
        const ulong hashedValue = 3074457345618258791u;

        var hash = hashedValue;
        // Starts from a fixed seed; for each character it adds the UTF-16 code and then multiplies
        // by a fixed constant, so the result depends on both the characters and their order. An
        // empty string returns the seed, and ulong arithmetic wraps in the default unchecked
        // context.
        for (var i = 0; i < read.Length; i++)
        {
            hash += read[i];
            hash *= 3074457345618258799ul;
        }

        return hash;
    }

    public static List<int> SplitAndParseToInt(this string str)
    {
        // Tokens that are not integers are dropped without error, and int.TryParse accepts
        // surrounding spaces. For example, "1, 2,x" gives 1 and 2.
        return str.Split(',')
                  .Select(element => int.TryParse(element, out int number) ? number : (int?)null)
                  .Where(number => number != null)
                  .Select(number => number.Value)
                  .ToList();
    }

    public static List<string> SplitAndParseToString(this string str)
    {
        if (string.IsNullOrWhiteSpace(str))
            return new List<string>();

        return str.Split(',')
                  .Select(s => s.Trim())
                  .Where(s => !string.IsNullOrEmpty(s))
                  .ToList();
    }

    public static Dictionary<string, string> SplitAndParseToDictionary(this string str, char lineSplit, char valueSplit)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();

        if (string.IsNullOrWhiteSpace(str))
            return result;

        var multipleValues = str
                             .Split(lineSplit)
                             .Select(s => s.Trim())
                             .Where(s => !string.IsNullOrEmpty(s))
                             .ToList();

        foreach (var value in multipleValues)
        {
            var kval = value
                       .Split(valueSplit)
                       .Select(s => s.Trim())
                       .Where(s => !string.IsNullOrEmpty(s))
                       .ToList();

            // Only entries that split into exactly two non-empty parts are kept, and the first
            // occurrence of a key wins. For example, "a=1;a=2;b" with ';' and '=' gives {a: 1}.
            if (kval.Count == 2 && !result.ContainsKey(kval[0])) result.Add(kval[0], kval[1]);
        }

        return result;
    }

    /// <summary>
    /// Converts a string type value to Boolean.
    /// eg: true, yes, y, 1 => True
    /// false, no, n, 0 => False
    /// </summary>
    /// <param name="value"></param>
    /// <param name="defaultValue">If the value is not true / false / yes / no the defult value will be returned</param>
    /// <returns></returns>
    public static bool ToBoolean(this string value, bool defaultValue = false)
    {
        // Null or empty gives defaultValue.
        if (string.IsNullOrEmpty(value)) return defaultValue;

        // Matching ignores case and surrounding spaces. Any value outside both lists, such as
        // "maybe", returns defaultValue.
        switch (value.Trim().ToLower())
        {
            case "true":
            case "yes":
            case "on":
            case "enabled":
            case "1":
            case "y":
                return true;

            case "off":
            case "no":
            case "false":
            case "disabled":
            case "0":
            case "n":
                return false;

            default:
                return defaultValue;
        }
    }
}
