using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Import;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Testing;
using Xunit;
using static RalreLia.Tests.Api.ServerFixture;
using Session = RalreLia.Api.Api;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The bulk actions on grid rows (job 11: blueprints, cross-project sharing, move to process,
    /// UI and email buttons), the bulk custom-form update (14), the test sign-off wizard (15) and
    /// the survey import (23), called as GridObservableObject, CustomFormFilterOrUpdateWindow,
    /// NewTestWizardWindow and ImportSurveysViewModel call them.
    /// </summary>
    [Collection("Server")]
    public class ItemActionTests
    {
        private readonly ServerFixture _server;

        public ItemActionTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task Blueprints_ItemsAddedFromTheGrid_FilterByTheBlueprint_AndCanBeTakenOut()
        {
            var api = await _server.LoginAsync();
            var ids = await NewApplicationsAsync(api, Unique("Word"), Unique("Excel"));
            var blueprints = api.ServiceLocator.Base(ModuleType.Applications).Blueprints;
            var path = Unique("Desktop") + "\\Office";
            // This call creates the blueprint from its path. Its id is found afterwards among the
            // item's paths by that path.
            await blueprints.AddToBlueprintPathAsync(new[] { ids[0] }, path, null, true);
            var blueprintId = Assert.Single(await blueprints.GetBlueprintPathsAsync(ids[0]), x => x.Value == path).Key;

            var added = await blueprints.AddToBlueprintIdAsync(new[] { ids[1] }, blueprintId);
            var inBlueprint = await api.Applications.Filters.ByBlueprintIdAsync(blueprintId, null);
            // The removal comes before the asserts: inBlueprint keeps the earlier read with both
            // items, and the last assert reads again after the removal.
            await blueprints.RemoveFromBlueprintIdAsync(new[] { ids[0] }, blueprintId);

            Assert.Equal(MsMessageStatus.Success, added.Status);
            Assert.Equal(ids, inBlueprint.Select(x => x.AppId));
            Assert.Equal(ids[1], Assert.Single(await api.Applications.Filters.ByBlueprintIdAsync(blueprintId, null)).AppId);
        }

        [Fact]
        public async Task CrossProject_SharedItemsShowInTheOtherProject_UntilRemoved()
        {
            var api = await _server.LoginAsync();
            var name = Unique("Shared");
            var ids = await NewApplicationsAsync(api, name);
            var update = api.ServiceLocator.Base(ModuleType.Applications).Update;
            // A second session on project 2 sees what is shared into it. Project 3 is not among
            // the caller's projects, so sharing there gives an Error status rather than an
            // exception.
            var other = await _server.LoginAsync(projectId: 2);

            Assert.Equal(MsMessageStatus.Success, (await update.CrossProjectAddAsync(2, ids)).Status);
            Assert.Equal(name, Assert.Single(await other.Applications.Filters.AllAsync(null, name)).AppName);
            await update.CrossProjectRemoveAsync(2, ids);
            Assert.Empty(await other.Applications.Filters.AllAsync(null, name));
            // Only the caller's own projects take shared items.
            Assert.Equal(MsMessageStatus.Error, (await update.CrossProjectAddAsync(3, ids)).Status);
        }

        [Fact]
        public async Task SearchByIds_JoinsTheIdsWithTheGridsRowsByMode()
        {
            var api = await _server.LoginAsync();
            var ids = await NewApplicationsAsync(api, Unique("A"), Unique("B"), Unique("C"));
            await api.ServiceLocator.Base(ModuleType.Applications).Update.ArchiveAsync(new List<int> { ids[0] }, true);
            // The archived item shows only in SearchGridByWindow's other modes, which ask for archived and deleted rows.
            async Task<IEnumerable<int>> Search(SearchByMode mode) => (await api.Applications.Filters.FilterByObjectAsync(new PrimaryGridFilter(ModuleType.Applications, "searchdbbyid", 0)
            {
                FilterIds = new List<int> { ids[0], ids[1] }, SubFilterIds = new List<int> { ids[1], ids[2] }, SubFilterMode = mode,
            }, mode == SearchByMode.Basic ? null : new GridViewExtensions { IncludeArchived = true, IncludeDeleted = true })).Select(x => x.AppId);

            // Worked, with FilterIds {A, B}, SubFilterIds {B, C} and A archived: Basic and Common
            // give B, Exclude gives C, and AddTo gives A, B and C. AddTo holds A only because
            // archived rows are asked for.
            Assert.Equal(new[] { ids[1] }, await Search(SearchByMode.Basic));
            Assert.Equal(new[] { ids[1] }, await Search(SearchByMode.Common));
            Assert.Equal(new[] { ids[2] }, await Search(SearchByMode.Exclude));
            Assert.Equal(ids, await Search(SearchByMode.AddTo));
            // The applications' name search is "By Custom Id": an application named as the id is not found.
            var customId = Unique("Sys_");
            // The custom id goes on item D. A second application is then named exactly as that id,
            // so a search by name would find two rows; Single proves only the custom id matched.
            var custom = (await api.Applications.Crud.CreateAsync(new NewApplication(Unique("D")) { CustomerId = customId })).AppId;
            await NewApplicationsAsync(api, customId);
            var byName = new PrimaryGridFilter(ModuleType.Applications, "searchdbbyname", 0) { FilterNames = { customId } };
            Assert.Equal(custom, Assert.Single(await api.Applications.Filters.FilterByObjectAsync(byName, null)).AppId);
        }

        [Fact]
        public async Task MoveToProcess_FromTheGridMenu_SetsTheItemsProcess()
        {
            var api = await _server.LoginAsync();
            var ids = await NewApplicationsAsync(api, Unique("Moved"));
            // The process is created with a single sub-process, "Testing", which
            // SubProcesses.Single() relies on.
            var process = await api.Project.Processes.CreateAsync("Applications", Unique("Packaging"), 1, "Testing", 1);
            var sub = process.SubProcesses.Single();

            var moved = await api.ServiceLocator.Base(ModuleType.Applications).Update.MoveToProcessAsync(new MoveToProcess(ids, process.ProcessId, sub.SubProcessId));
            var item = await api.Applications.Crud.GetByIdAsync(ids[0]);

            Assert.Equal(MsMessageStatus.Success, moved.Status);
            // The item reports its process and sub-process by their names.
            Assert.Equal((process.ProcessName, "Testing"), (item.Process, item.SubProcess));
            Assert.Equal(ids[0], Assert.Single(await api.Applications.Filters.ByProcessIdAsync(process.ProcessId, null)).AppId);
        }

        [Fact]
        public async Task UiAndEmailButtons_AreNotRunWithoutAScriptHost_ButQueueTheButtonsEmail()
        {
            var api = await _server.LoginAsync();
            var name = Unique("Buttoned");
            var ids = await NewApplicationsAsync(api, name);
            var template = Unique("Repackage");
            await api.Project.Registry.UpdateEmailTemplateAsync(new MsEmailTemplate { ModuleId = 1, Name = template, Subject = "Repackage [AppName]", TemplateBodyText = "Please", IsEnabled = true });
            var emailId = (await api.Project.Registry.GetEmailTemplatesAsync(1)).Single(x => x.Name == template).EmailId;
            await api.Project.Registry.UpdateRegistryScriptsAsync(new List<MsScript> { new() { Name = template, ModuleId = 1 } });
            var scriptId = (await api.Project.Registry.GetRegistryScriptsAsync()).Single(x => x.Name == template).ScriptId;
            await api.Project.Registry.UpdateUIButtonsAsync(new List<MsButton> { new() { ModuleId = 1, ButtonLabel = template, IsEnabled = true, RunScriptId = scriptId, SendEmailId = emailId } });
            var buttonId = (await api.Project.Registry.GetUIButtonsAsync(1)).Single(x => x.ButtonLabel == template).ButtonId;

            // The button runs its script and its email. With no script host the run comes back as
            // one Warning and not as an exception.
            var ran = await api.ServiceLocator.Base(ModuleType.Applications).Actions.ExecuteButtonAsync(buttonId, "", false, ids);
            var sent = await api.Emails.SendByButtonIdAsync(ModuleType.Applications, ids, buttonId, new EmailOptions(null, 0, false, 0));

            // As a schedule's run: the script's run is recorded, failed, and the answer says so.
            Assert.Equal(MsMessageStatus.Warning, Assert.Single(ran).Status);
            Assert.Contains(await api.Project.Registry.GetScriptRunHistoryAsync(scriptId), x => x.Source.Contains(template) && !x.Success);
            Assert.Equal(MsMessageStatus.Success, sent.Status);
            // The window of one hour on either side of now covers the email just queued. Filtering
            // by item id skips emails from other tests.
            var email = Assert.Single(await api.Common.GetEmailQueueAsync(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)), x => x.InstanceId == ids[0]);
            // The template's [AppName] is filled with the item's name, and the email goes to the
            // logged-in user's address.
            Assert.Equal(("Repackage " + name, "alice@example.test"), (email.Subject, email.EmailTo));
        }

        [Fact]
        public async Task BulkCustomFormUpdate_SetsTheFieldOnEveryItem_ButNotAReadOnlyOne()
        {
            var api = await _server.LoginAsync();
            var ids = await NewApplicationsAsync(api, Unique("One"), Unique("Two"));
            var formId = CustomFormTypes.ApplicationCustomTab2.Id;
            var owner = await ItemTabTests.CustomFormFieldAsync(api, formId, "Owner", false);
            var audit = await ItemTabTests.CustomFormFieldAsync(api, formId, "Audit", true);
            var forms = api.ServiceLocator.Base(ModuleType.Applications).CustomForms;

            // Each item gets an update for both fields. The read-only field's value is dropped
            // while the call still reports Success, so the values hold one row per item: two rows
            // for two items.
            var msg = await forms.UpdateManyAsync(ids.SelectMany(id => new[] { new CustomFieldUpdater(id, owner, "Team B"), new CustomFieldUpdater(id, audit, "x") }).ToList());
            var values = await forms.GetValuesLiteAsync(0, "", ids, new List<int> { formId }, null, false, false);

            Assert.Equal(MsMessageStatus.Success, msg.Status);
            // The values come back in the order of the ids.
            Assert.Equal(ids.Select(id => (id, owner, "Team B")), values.Select(x => (x.InstanceId, x.FieldId, x.FieldValue)));
        }

        [Fact]
        public async Task TestSignOffWizard_CreatesASignOffPerTester_WhichCanBeReopenedAndUpdated()
        {
            var api = await _server.LoginAsync();
            var id = (await NewApplicationsAsync(api, Unique("Tested")))[0];
            var testType = await api.Project.Surveys.CreateNewTestTypeAsync(Unique("UAT"), 1);
            testType.IsEnabled = true;
            // The new test type is enabled before the wizard reads its list of types.
            await api.Project.Surveys.UpdateTestTypeConfigAsync(testType);
            var contact = await api.Contacts.Crud.CreateAsync("Erin", "Lee", "erin@example.test", "");
            var signOffs = api.ServiceLocator.Base(ModuleType.Applications).TestSignOffs;
            var config = await api.Project.GetProjectConfigAsync();
            // Spaces in the unique text are swapped for hyphens so the host name holds none. The
            // sign-off link is expected to start with this address.
            config.Project.PublicUrl = "https://" + Unique("tests").Replace(' ', '-') + ".test";
            await api.Project.Admin.UpdateCoreAsync(config.Project);

            var types = await signOffs.GetListOfTestTypesAsync(true);
            var scaffold = await signOffs.GetNewTestScaffoldAsync(testType.SurveyId, id);
            // The tester is first made a contact of the item and then named on the sign-off.
            await api.ServiceLocator.Base(ModuleType.Applications).Contacts.AddAsync(id, contact.ContactId, 1);
            scaffold.TestSignOffObj.ContactIds.Add(contact.ContactId);
            scaffold.TestSignOffObj.InstanceId = id;
            await signOffs.CreateTestSignOffAsync(scaffold.TestSignOffObj, true);
            var created = Assert.Single(await signOffs.GetResultsForInstanceAsync(id, false));
            // The sign-off is reopened by its result id and saved again. The list stays single, so
            // the update does not add a second sign-off.
            var existing = await signOffs.GetExistingTestScaffoldAsync(created.TestResultId, true);
            existing.TestSignOffObj.ManualDeviceName = "PC-42";
            await signOffs.UpdateTestSignOffAsync(existing.TestSignOffObj);

            Assert.Equal(testType.SurveyName, types[testType.SurveyId]);
            Assert.Equal((testType.SurveyName, "Erin", contact.ContactId), (created.TestType, created.FirstName, existing.TestSignOffObj.ContactId));
            // The link the Test Sign-Offs tab copies: on the project's public site, by the sign-off's key.
            Assert.StartsWith(config.Project.PublicUrl + "/", created.TestSignOffUrl);
            Assert.EndsWith("/" + created.RandomKey, created.TestSignOffUrl);
            Assert.Equal("PC-42", Assert.Single(await signOffs.GetResultsForInstanceAsync(id, false)).ManualDeviceName);
            Assert.Contains(await api.Common.GetEmailQueueAsync(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)), x => x.EmailTo == "erin@example.test");
        }

        [Fact]
        public async Task ImportSurveysFromExcel_AnswersEachRowsItem_AndPreviewStoresNothing()
        {
            var api = await _server.LoginAsync();
            var ids = await NewApplicationsAsync(api, Unique("Imported"));
            var survey = await api.Project.Surveys.CreateNewSurveyAsync(Unique("Readiness"), 1);
            // The workbook goes to a uniquely named temp file that is deleted in finally, even
            // when an assert fails.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            // StartDataRowIndex 1 skips the header, which sits in the sheet's first row. Column 0
            // is read as the item id and column 1 as the Comments answer.
            var contract = new ImportSurveysContract
            {
                WorkSheetName = "Answers", StartDataRowIndex = 1, SurveyId = survey.SurveyId, FileType = ImportSurveysContract.FileTypes.Excel,
                SurveyFields = new List<ImportContractField> { new(0, "InstanceId"), new(1, "Comments") },
            };
            var update = api.ServiceLocator.Base(ModuleType.Applications).Update;
            try
            {
                using (var workbook = new XLWorkbook())
                {
                    var sheet = workbook.AddWorksheet("Answers");
                    sheet.Cell(1, 1).Value = "Id";
                    sheet.Cell(1, 2).Value = "Comments";
                    sheet.Cell(2, 1).Value = ids[0];
                    sheet.Cell(2, 2).Value = "Ready to go";
                    // Id 0 matches no item, so this row is counted as not found.
                    sheet.Cell(3, 1).Value = 0;
                    workbook.SaveAs(file);
                }
                // The preview (true) counts 2 data rows: one matched item, for which one new
                // sign-off would be made, and one row with id 0 that is not found. The next read
                // shows it stored no answers.
                var preview = await update.ImportSurveysFromFileAsync(file, contract, true);
                var before = await api.ServiceLocator.Base(ModuleType.Applications).Surveys.GetSurveyResultsByInstanceAsync(ids[0]);
                var report = await update.ImportSurveysFromFileAsync(file, contract, false);

                Assert.Equal((2, 1, 1), (preview.RowsCount, preview.NewTestSignOffCreatedCount, preview.NotFoundCount));
                // The item already lists an entry for the survey before the import, only with no
                // values.
                Assert.Empty(Assert.Single(before, x => x.SurveyId == survey.SurveyId).DataValues);
                Assert.True(report.IsSuccess, report.ErrorMessage);
                Assert.Contains("Rows imported: 1", report.GetReport(true));
                var result = Assert.Single(await api.ServiceLocator.Base(ModuleType.Applications).Surveys.GetSurveyResultsByInstanceAsync(ids[0]), x => x.SurveyId == survey.SurveyId);
                Assert.Equal("Ready to go", result.DataValues["Comments"]);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
