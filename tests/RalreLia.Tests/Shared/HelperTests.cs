/*
 * Covers the shared helpers with small table-driven cases: field-status tracking on JSON-read
 * details records, inclusive date ranges, and camel-case display. It also covers hash signatures,
 * username and email validation, the black-list rule, and the string extension methods for
 * extracting, trimming, splitting, replacing, parsing and comparing. Each case pins down an edge:
 * null, blank, duplicate or unparseable input, and exact output casing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalreLia.Shared.Assets;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Modules.Applications;
using Xunit;

namespace RalreLia.Tests.Shared
{
    /// <summary>
    /// Shared string, validation and date helpers, and the field-status tracking of details records.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void DetailsRecord_ReadFromJson_TellsOmittedFieldsFromClearedOnes()
        {
            // The key "appname" is lower-case yet still fills AppName, so JSON keys are matched
            // ignoring case.
            var app = JsonConvert.DeserializeObject<ApplicationDetails>("{\"AppId\":5,\"appname\":null,\"AppVendor\":\"Acme\"}");

            Assert.Equal(5, app.AppId);
            Assert.Equal("Acme", app.AppVendor);
            Assert.Equal(FieldDeserializationStatus.HasValue, app.FieldStatus["AppId"]);
            // An explicit JSON null is recorded as WasSetToNull, apart from a key that is missing
            // altogether.
            Assert.Equal(FieldDeserializationStatus.WasSetToNull, app.FieldStatus["AppName"]);
            Assert.Equal(FieldDeserializationStatus.WasNotPresent, app.FieldStatus["AppVersion"]);
            // A JSON null for the whole record yields a null object, not an empty record.
            Assert.Null(JsonConvert.DeserializeObject<ApplicationDetails>("null"));
        }

        [Theory]
        [InlineData("2024-01-01", true)]
        [InlineData("2024-01-31", true)]
        [InlineData("2023-12-31", false)]
        [InlineData("2024-02-01", false)]
        public void DateRange_IncludesBothEnds(string day, bool expected)
        {
            // Both ends of 1 Jan to 31 Jan 2024 count as inside.
            var range = new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));

            Assert.Equal(expected, range.Includes(DateTime.Parse(day)));
        }

        [Theory]
        [InlineData("2024-01-01", "2024-01-31", true)]
        [InlineData("2023-12-31", "2024-01-20", false)]
        [InlineData("2024-01-10", "2024-02-01", false)]
        public void DateRange_IncludesARangeOnlyWhenItLiesWithin(string start, string end, bool expected)
        {
            var range = new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));

            // A range is included only when both its ends fall inside. For example, 31 Dec to 20
            // Jan fails on its start, even though most of it overlaps.
            Assert.Equal(expected, range.Includes(new DateRange(DateTime.Parse(start), DateTime.Parse(end))));
        }

        [Theory]
        [InlineData("AppStatus", true, "App status")]
        [InlineData("AppStatus", false, "App Status")]
        public void DisplayCamelCaseString_SpacesBeforeCapitals(string text, bool toLower, string expected)
        {
            // A space goes before each capital after the first. With toLower set, every word after
            // the first is lower-cased, so "AppStatus" gives "App status".
            Assert.Equal(expected, StringHelper.DisplayCamelCaseString(text, toLower));
        }

        [Fact]
        public void Signatures_AreUpperMd5AndLowerSha256Hex()
        {
            // The two signatures differ in casing: MD5 is upper-case hex and SHA-256 is
            // lower-case, so comparisons must use the matching case.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", "abc".GetMd5Signature());
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", "abc".GetSha256Signature());
        }

        [Theory]
        [InlineData("jsmith", true)]
        [InlineData(" ", false)]
        [InlineData(".jsmith", false)]
        [InlineData("jsmith ", false)]
        [InlineData("dom\\jsmith", false)]
        public void IsValidUsername_RejectsEdgeDotsOrSpacesAndListedCharacters(string name, bool expected)
        {
            // A blank name fails, as does a dot or a space at either end. A backslash is one of
            // the disallowed characters.
            Assert.Equal(expected, RegexUtilities.IsValidUsername(name));
        }

        [Fact]
        public void IsValidUsername_AllowsAtMost63Characters()
        {
            Assert.True(RegexUtilities.IsValidUsername(new string('a', 63)));
            // 64 characters is one past the limit.
            Assert.False(RegexUtilities.IsValidUsername(new string('a', 64)));
        }

        [Theory]
        [InlineData("jo.smith@example.com", true)]
        [InlineData("jo@bücher.de", true)]
        [InlineData("jo@example", false)]
        [InlineData("jo@example..com", false)]
        [InlineData("", false)]
        public void IsValidEmail_NeedsOneAtAndADottedDomain(string email, bool expected)
        {
            // A non-ASCII domain passes, while a domain with no dot or with two dots in a row
            // fails, and an empty string is false.
            Assert.Equal(expected, RegexUtilities.IsValidEmail(email));
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("sysadmin1", false)]
        [InlineData("Root", true)]
        public void BlackListValidation_FailsValuesContainingAnEntry(string value, bool expected)
        {
            // The entries are matched as substrings of the value.
            var rule = new BlackListValidation("admin", "root");

            // Null passes. "sysadmin1" fails because it contains "admin". "Root" passes because
            // the match is case-sensitive.
            Assert.Equal(expected, rule.IsValid(value));
            // The entries are joined with a comma and no space in the message.
            Assert.Equal("Name must not have one of these values: admin,root", rule.FormatErrorMessage("Name"));
        }

        [Theory]
        [InlineData("a [x] b [y]", "x, y")]
        [InlineData("none", "")]
        [InlineData(null, "")]
        public void GetTextBetweenBrackets_JoinsEverySection(string input, string expected)
        {
            // Every bracketed section is collected and joined with ", ". Text with no brackets, or
            // null, gives "".
            Assert.Equal(expected, StringExtensionMethods.GetTextBetweenBrackets(input));
        }

        [Theory]
        [InlineData("say 'hi' and 'bye'", "hi")]
        [InlineData("empty '' here", "")]
        [InlineData("'open", "")]
        [InlineData(null, "")]
        public void GetTextBetweenQuotes_GivesTheFirstQuotedSection(string input, string expected)
        {
            // Only the first quoted section is returned. Empty quotes, an unclosed quote and null
            // all give "".
            Assert.Equal(expected, StringExtensionMethods.GetTextBetweenQuotes(input));
        }

        [Theory]
        [InlineData("  abcdef ", 3, "abc")]
        [InlineData("abc", 3, "abc")]
        [InlineData("ab", 3, "ab")]
        [InlineData(null, 3, "")]
        public void TrimSafe_TrimsAndCapsTheLength(string input, int length, string expected)
        {
            // Trimming comes before the length cap: "  abcdef " becomes "abcdef" and then "abc".
            // Null gives "".
            Assert.Equal(expected, input.TrimSafe(length));
        }

        [Fact]
        public void SplitHelpers_TrimAndDropEmptyOrInvalidPieces()
        {
            // The empty piece between the two commas is dropped, and the rest are trimmed.
            Assert.Equal(new[] { "a", "b" }, " a ,, b ".SplitAndTrim(','));
            Assert.Empty(((string)null).SplitAndTrim(','));
            // "x" does not parse and the trailing piece is empty, so both are skipped.
            Assert.Equal(new List<int> { 1, 3 }, "1, x, 3,".SplitAndParseToInt());
            Assert.Equal(new List<string> { "a", "b" }, " a , ,b".SplitAndParseToString());
            // " b = 2" is trimmed on both sides of '='. The duplicate "a=3" is ignored, so the
            // first value wins. "c" has no '=' and "d=1=2" has two, and both are dropped.
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }, "a=1; b = 2;a=3;c;d=1=2".SplitAndParseToDictionary(';', '='));
        }

        [Theory]
        [InlineData("One two ONE", "one", "1", "1 two 1")]
        [InlineData("aXa", "a", "aa", "aaXaa")]
        [InlineData("abc", "", "z", "abc")]
        public void ReplaceIgnoreCase_ReplacesEveryMatchOnce(string input, string oldValue, string newValue, string expected)
        {
            // Replaced text is not searched again, so "a" to "aa" on "aXa" gives "aaXaa". An empty
            // oldValue leaves the input unchanged.
            Assert.Equal(expected, input.ReplaceIgnoreCase(oldValue, newValue));
            // ReplaceString with OrdinalIgnoreCase must agree with ReplaceIgnoreCase on every
            // case.
            Assert.Equal(expected, input.ReplaceString(oldValue, newValue, StringComparison.OrdinalIgnoreCase));
        }

        [Theory]
        [InlineData(" Yes ", false, true)]
        [InlineData("OFF", true, false)]
        [InlineData("maybe", true, true)]
        [InlineData("", true, true)]
        public void ToBoolean_ReadsYesNoWords_UnknownGivesTheDefault(string value, bool defaultValue, bool expected)
        {
            // The words are trimmed and read ignoring case. An unknown word or an empty string
            // gives the default.
            Assert.Equal(expected, value.ToBoolean(defaultValue));
        }

        [Fact]
        public void SmallStringRules_CompareParseMatchAndHash()
        {
            // Both sides are trimmed and lower-cased before comparing, and null counts as an empty
            // string.
            Assert.True(" ABC".CompareLowerSafe("abc "));
            Assert.True(((string)null).CompareLowerSafe(""));
            Assert.Equal(12, "12".ParseInt32());
            // When the text does not parse, the given fallback 7 comes back instead of an
            // exception.
            Assert.Equal(7, "x".ParseInt32(7));
            // Like is a case-sensitive regex match anywhere in the string, and null never matches.
            Assert.True("abc123".Like(@"\d+"));
            Assert.False("ABC".Like("abc"));
            Assert.False(((string)null).Like("x"));
            Assert.True("Hello".Contains("LL", StringComparison.OrdinalIgnoreCase));
            // A null search string throws rather than returning false.
            Assert.Throws<ArgumentNullException>(() => "Hello".Contains(null, StringComparison.Ordinal));
            // Worked out by hand from the documented multiply-and-add over 2^64.
            Assert.Equal(5237964368772089671UL, "abc".CalculateHash());
        }
    }
}
