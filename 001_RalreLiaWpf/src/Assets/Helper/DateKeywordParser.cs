/*
 * Replaces bracketed date keywords in a text with formatted dates. Each "[...]" token containing
 * "today" becomes the current date at midnight plus an optional day offset. A token containing
 * "timestamp" becomes the current date and time plus that offset.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;

namespace RalreLia.Wpf.Assets.Helper;

internal class DateKeywordParser
{
    internal static string DateTimeParser(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return "";
        // Non-greedy, so "[today][timestamp]" gives two tokens; Groups[0] keeps the brackets, so
        // Replace removes the whole token.
        var extractBrackets = new Regex("\\[(.*?)\\]");
        var matches = extractBrackets.Matches(text);

        var keyWordStrList = new List<string>();

        foreach (Match match in matches) keyWordStrList.Add(match.Groups[0].Value);

        foreach (var eachKeywords in keyWordStrList)
        {
            var extractedKeyword = DateTime.Now;

            if (eachKeywords.Replace(" ", "").ToLowerSafe().Contains("today"))
            {
                // Strips brackets, spaces and the keyword, then parses what is left: "[today -2]"
                // leaves "-2", which is two days back, while "[today]" leaves "" and keeps today.
                if (double.TryParse(
                        eachKeywords.ToLowerSafe().Replace("[", "").Replace("]", "").Replace(" ", "").Replace("today", ""),
                        out var days))
                    extractedKeyword = extractedKeyword.AddDays(days).Date;

                extractedKeyword = extractedKeyword.Date;

                text = text.Replace(eachKeywords, extractedKeyword.ToString(StaticStrings.UniversalDateFormat));
            }

            if (eachKeywords.Replace(" ", "").ToLowerSafe().Contains("timestamp"))
            {
                // Fractional offsets keep their hours, so "[timestamp 0.5]" is twelve hours from
                // now.
                if (double.TryParse(
                        eachKeywords.ToLowerSafe().Replace("[", "").Replace("]", "").Replace(" ", "")
                            .Replace("timestamp", ""), out var days))
                    extractedKeyword = extractedKeyword.AddDays(days);

                text = text.Replace(eachKeywords, extractedKeyword.ToString(StaticStrings.UniversalDateFormat));
            }
        }

        return text;
    }
}
