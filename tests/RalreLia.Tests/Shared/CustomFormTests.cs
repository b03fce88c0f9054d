using System;
using System.Collections.Generic;
using RalreLia.Shared.Project.CustomForms;
using Xunit;

namespace RalreLia.Tests.Shared
{
    /// <summary>
    /// Custom-field option strings ("Name:value;Flag;List:a|b") as custom forms, input windows and
    /// PowerShell buttons read them, and setting-table rows as the setting-table control saves them.
    /// </summary>
    public class CustomFormTests
    {
        [Fact]
        public void ParseOptions_PutsDefaultFirst_AndReadsFlagsValuesAndListsByTrimmedCaseFreeName()
        {
            // Names are trimmed, line breaks included, and looked up without regard to case. The
            // default value "7" becomes a "Default" entry placed first.
            var options = CustomFormTools.ParseOptions("Required;\r\n Max : 10 ;Url:http://x/y;Items:a| b ||c", "7");

            Assert.Equal("Default", options[0].PropertyName);
            Assert.Equal(7, CustomFormTools.GetIntOption("default", options));
            Assert.Empty(options[0].Items);
            Assert.True(CustomFormTools.GetBoolOption("REQUIRED", options));
            // A name that carries a value doesn't count as a flag.
            Assert.False(CustomFormTools.GetBoolOption("Max", options));
            Assert.Equal(10, CustomFormTools.GetIntOption(" max ", options));
            // Only the first colon splits name from value.
            Assert.Equal("http://x/y", CustomFormTools.GetStringOption("Url", options));
            // List items are trimmed, and the blank one between the two pipes is dropped.
            Assert.Equal(new List<string> { "a", "b", "c" }, CustomFormTools.GetListOptions("items", options));
            // A piped list fills only Items; a found name with no string value gives null, not the default.
            Assert.Null(CustomFormTools.GetStringOption("Items", options, "fallback"));
            // Names come back in parse order, with Default first.
            Assert.Equal(new List<string> { "Default", "Required", "Max", "Url", "Items" }, CustomFormTools.GetAvailableOptions(options));
        }

        [Fact]
        public void ParseOptions_PipedDefault_FillsDefaultItems()
        {
            // Null options still give a Default entry, and a piped default fills its Items.
            var options = CustomFormTools.ParseOptions(null, "x | y|");

            // The trailing empty item is dropped and the others are trimmed.
            Assert.Equal(new List<string> { "x", "y" }, CustomFormTools.GetListOptions("Default", options));
            // The string value keeps the raw default text.
            Assert.Equal("x | y|", CustomFormTools.GetStringOption("Default", options));
        }

        [Fact]
        public void ParseOptions_EscapedSeparators_StayInsideTheValue()
        {
            // A backslash keeps ; : , and | inside the value.
            var options = CustomFormTools.ParseOptions(@"Label:a\;b\:c\,d;Items:x\|y|z");

            Assert.Equal("a;b:c,d", CustomFormTools.GetStringOption("Label", options));
            Assert.Equal(new List<string> { "x|y", "z" }, CustomFormTools.GetListOptions("Items", options));
        }

        [Fact]
        public void ParseOptions_StyleEntries_ComeAfterOptions_SoTheOptionWins()
        {
            // Style entries are added after the options, and a lookup takes the first match: Width
            // comes from the option and Color from the style.
            var options = CustomFormTools.ParseOptions("Width:10", null, "Width:20;Color:red");

            Assert.Equal(10, CustomFormTools.GetIntOption("Width", options));
            Assert.Equal("red", CustomFormTools.GetStringOption("Color", options));
        }

        [Fact]
        public void ParseOptions_FillsGuidAndDateValues_IncludingExpandedDateTokens()
        {
            var id = Guid.NewGuid();
            // [today-1] is expanded before the date value is read.
            var options = CustomFormTools.ParseOptions($"Report:{id};MinDate:[today-1]");

            Assert.Equal(id, CustomFormTools.GetGuidOption("Report", options));
            Assert.Equal(DateTime.Today.AddDays(-1), CustomFormTools.GetDateTimeOption("MinDate", options));
        }

        [Fact]
        public void Getters_MissingNameGivesTheDefault_FoundNameWithoutThatTypeGivesNull()
        {
            var options = CustomFormTools.ParseOptions("Label:abc;Flag");
            var fallback = new List<string> { "d" };

            Assert.Equal(5, CustomFormTools.GetIntOption("Nope", options, 5));
            // A found name whose value is not of that type gives null, not the default passed in.
            Assert.Null(CustomFormTools.GetIntOption("Label", options, 5));
            Assert.Null(CustomFormTools.GetDateTimeOption("Label", options, DateTime.Today));
            Assert.Equal("dflt", CustomFormTools.GetStringOption("Nope", options, "dflt"));
            // The fallback list comes back as the same instance, not a copy.
            Assert.Same(fallback, CustomFormTools.GetListOptions("Flag", options, fallback));
            Assert.Empty(CustomFormTools.GetListOptions("Nope", options));
        }

        [Theory]
        [InlineData("[today]", 0)]
        [InlineData("[ TODAY - 2 ]", -2)]
        [InlineData("[today+1]", 1)]
        public void DateTimeParser_TodayTokens_BecomeMidnightOfTheOffsetDay(string token, int days)
        {
            // A token becomes midnight of the offset day; spaces and case inside the brackets
            // don't matter. Every occurrence is replaced.
            var expected = DateTime.Today.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss");

            Assert.Equal($"From {expected} to {expected}", CustomFormTools.DateTimeParser($"From {token} to {token}"));
        }

        [Fact]
        public void DateTimeParser_TimestampToken_KeepsTheTimeAndAddsFractionalDays()
        {
            // A timestamp token keeps the current time, and 0.5 days adds 12 hours.
            var result = DateTime.Parse(CustomFormTools.DateTimeParser("[timestamp+0.5]"));

            // One minute either side allows for the time the call takes.
            Assert.InRange(result, DateTime.Now.AddHours(12).AddMinutes(-1), DateTime.Now.AddHours(12).AddMinutes(1));
        }

        [Theory]
        [InlineData(null, "")]
        [InlineData("  ", "")]
        [InlineData("Keep [other] text", "Keep [other] text")]
        public void DateTimeParser_BlankGivesEmpty_UnknownTokensStay(string text, string expected)
        {
            Assert.Equal(expected, CustomFormTools.DateTimeParser(text));
        }

        [Fact]
        public void SplitValueToList_TrimsDropsBlanksAndDuplicates_NullThrows()
        {
            // " a | b |a|| " gives a, b: items are trimmed, and blanks and repeats are dropped,
            // keeping first-seen order.
            Assert.Equal(new List<string> { "a", "b" }, CustomFormTools.SplitValueToList(" a | b |a|| "));
            Assert.Throws<NullReferenceException>(() => CustomFormTools.SplitValueToList(null));
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(-1, "")]
        [InlineData(1, "a")]
        [InlineData(2, "a|")]
        [InlineData(3, "a||c")]
        [InlineData(10, "a||c|||||||j")]
        [InlineData(15, "a||c|||||||j")]
        public void SettingTableRow_GetDelimitedData_JoinsTheFirstColumnsWithPipes(int count, string expected)
        {
            var row = new SettingTableRow(1) { Col1 = "a", Col3 = "c", Col10 = "j" };

            // The first count columns are joined with empty ones kept, e.g. 3 gives "a||c". A
            // count above 10 stops at Col10, and 0 or less gives "".
            Assert.Equal(expected, row.GetDelimitedData(count));
        }

        [Theory]
        [InlineData(null, "x", "|x|")]
        [InlineData(" ", "", "")]
        [InlineData(null, null, "")]
        public void SettingTableRow_GetDelimitedData_KeepsEmptySegments_ButBlankRowsGiveEmpty(string col1, string col2, string expected)
        {
            var row = new SettingTableRow(1) { Col1 = col1, Col2 = col2 };

            // A null first column still leaves its segment, so 3 columns give "|x|". When every
            // column is null or blank the row gives "".
            Assert.Equal(expected, row.GetDelimitedData(3));
        }
    }
}
