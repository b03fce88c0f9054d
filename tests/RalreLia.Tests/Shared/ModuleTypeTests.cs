using System.Linq;
using RalreLia.Shared.Enum;
using Xunit;

namespace RalreLia.Tests.Shared
{
    /// <summary>
    /// Module kinds read from text (command-line files, settings, grids) and the names the Api
    /// builds routes and SQL identifiers from.
    /// </summary>
    public class ModuleTypeTests
    {
        /// <summary>
        /// Input is trimmed and read as a name, a spaced display name, a short code or a number;
        /// "0" gives RalreLia and anything unrecognised gives Invalid rather than throwing.
        /// </summary>
        [Theory]
        [InlineData(" AP ", ModuleType.Applications)]
        [InlineData("1", ModuleType.Applications)]
        [InlineData("User Migrations", ModuleType.UserMigrations)]
        [InlineData("14", ModuleType.Tasks)]
        [InlineData("0", ModuleType.RalreLia)]
        [InlineData("ms", ModuleType.Invalid)]
        public void GetModuleType_ReadsNamesShortCodesAndNumbers(string text, ModuleType expected)
        {
            Assert.Equal(expected, ModuleTypeHelper.GetModuleType(text));
        }

        /// <summary>
        /// Unlike GetModuleType, "1" gives -1 here, so short codes and core numbers are refused,
        /// while other numbers such as 55 pass through.
        /// </summary>
        [Theory]
        [InlineData(" Devices ", 3)]
        [InlineData("BespokeModule", 5)]
        [InlineData("55", 55)]
        [InlineData("1", -1)]
        public void GetModuleId_ReadsNamesButNotShortCodesOrCoreNumbers(string text, int expected)
        {
            Assert.Equal(expected, ModuleTypeHelper.GetModuleId(text));
        }

        [Fact]
        public void ShortNames_ReadBackToTheSameModule_ExceptTestSignOffsAndRalreLia()
        {
            // Every core-nine module must survive a short-name round trip.
            foreach (var module in ModuleTypeHelper.CoreNineModuleIds.Select(id => (ModuleType)id))
            {
                Assert.Equal(module, ModuleTypeHelper.GetModuleType(ModuleTypeHelper.GetModuleShortName(module)));
            }
            // TestSignOffs is the exception: "TST" reads back as Invalid.
            Assert.Equal("TST", ModuleTypeHelper.GetModuleShortName(ModuleType.TestSignOffs));
            Assert.Equal(ModuleType.Invalid, ModuleTypeHelper.GetModuleType("TST"));
            // Unknown ids get "??".
            Assert.Equal("??", ModuleTypeHelper.GetModuleShortName(99));
        }

        [Theory]
        [InlineData(ModuleType.Applications, "Applications")]
        [InlineData(ModuleType.BespokeModule, "Bespoke")]
        [InlineData(ModuleType.RalreLia, "Config")]
        [InlineData(ModuleType.Surveys, "")]
        public void GetModuleRouteName_GivesTheWebRoute_OrEmptyWhenThereIsNone(ModuleType module, string expected)
        {
            Assert.Equal(expected, module.GetModuleRouteName());
        }

        [Theory]
        [InlineData(ModuleType.Mailboxes, true, "[MailId]")]
        [InlineData(ModuleType.Mailboxes, false, "MailId")]
        [InlineData(ModuleType.Dashboard, true, "Not Found")]
        public void GetModuleIdFieldName_BracketsOnlyWhenAsked(ModuleType module, bool brackets, string expected)
        {
            Assert.Equal(expected, ModuleTypeHelper.GetModuleIdFieldName(module, brackets));
            Assert.Equal(expected, ModuleTypeHelper.GetModuleIdFieldName((int)module, brackets));
        }

        [Theory]
        [InlineData(ModuleType.TestSignOffs, ModuleTypeFlags.Testing)]
        [InlineData(ModuleType.Contacts, ModuleTypeFlags.Contacts)]
        [InlineData(ModuleType.ImportData, ModuleTypeFlags.None)]
        [InlineData((ModuleType)99, ModuleTypeFlags.None)]
        public void ModuleTypeFlagConverter_MapsToPermissionFlags(ModuleType module, ModuleTypeFlags expected)
        {
            Assert.Equal(expected, ModuleTypeHelper.ModuleTypeFlagConverter((int)module));
        }

        [Fact]
        public void CoreChecks_AgreeWithTheCoreIdLists()
        {
            // The range runs from -2 to 60 so negatives, zero and ids past the known modules are
            // also checked.
            for (var id = -2; id <= 60; id++)
            {
                Assert.Equal(ModuleTypeHelper.CoreFiveModuleIds.Contains(id), id.IsCoreFiveModule());
                Assert.Equal(ModuleTypeHelper.CoreSixModuleIds.Contains(id), id.IsCoreSixModule());
                Assert.Equal(ModuleTypeHelper.CoreSevenModuleIds.Contains(id), id.IsCoreSevenModule());
                Assert.Equal(ModuleTypeHelper.CoreEightModuleIds.Contains(id), ((ModuleType)id).IsCoreEightModule());
                Assert.Equal(ModuleTypeHelper.CoreNineModuleIds.Contains(id), ModuleTypeHelper.IsCoreNineModule(id));
            }
            // Both collections must hold the same ids in any order.
            Assert.Equal(ModuleTypeHelper.CoreEightModuleIds.OrderBy(x => x), ModuleTypeHelper.CoreEightModuleTypes.Select(x => (int)x).OrderBy(x => x));
        }
    }
}
