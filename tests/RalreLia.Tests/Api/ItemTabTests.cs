using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Contacts;
using RalreLia.Shared.Modules.Defects;
using RalreLia.Shared.Modules.Tasks;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Project.Surveys;
using Xunit;
using static RalreLia.Tests.Api.ServerFixture;
using Session = RalreLia.Api.Api;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The details tabs of an item (job 13), called as DetailsViewModelBase and its windows call
    /// them: attachments, contacts, tasks and defects, custom forms, surveys, history and
    /// dependencies.
    /// </summary>
    [Collection("Server")]
    public class ItemTabTests
    {
        private readonly ServerFixture _server;

        public ItemTabTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Each name is made unique so lists and searches do not pick up rows from other tests on
        /// the shared server.
        /// </summary>
        private static async Task<int> NewApplicationAsync(Session api, string name) => (await api.Applications.Crud.CreateAsync(new NewApplication(Unique(name)))).AppId;

        [Fact]
        public async Task Attachments_UploadedToAnItem_AreListedDownloadedAndRemoved()
        {
            var api = await _server.LoginAsync();
            var id = await NewApplicationAsync(api, "Attached");
            var attachments = api.ServiceLocator.Base(ModuleType.Applications).Attachments;
            // The temp file gets a unique name and is deleted in finally, even when an assert
            // fails.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            try
            {
                File.WriteAllText(file, "install notes");
                Assert.True(await attachments.AddAsync(new List<string> { file }, id, 0));

                var attachment = Assert.Single(await attachments.GetAttachmentsAsync(id));
                // Worked: "install notes" is 13 bytes and is listed as 1 KB, so a part of a
                // kilobyte counts as a whole one. LastModifiedBy is the logged-in account.
                Assert.Equal((Path.GetFileName(file), 1L, "alice"), (attachment.FileNameOrig, attachment.FileSizeKb, attachment.LastModifiedBy));
                // The download returns the bytes as uploaded, read here as UTF-8.
                Assert.Equal("install notes", System.Text.Encoding.UTF8.GetString(await attachments.DownloadAttachmentAsync(attachment.AttachmentId)));
                Assert.True(await attachments.RemoveAsync(id, attachment.AttachmentId));
                Assert.Empty(await attachments.GetAttachmentsAsync(id));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task Contacts_AddedByIdOrFromAUserMigration_AreListedWithTheirNames()
        {
            var api = await _server.LoginAsync();
            var id = await NewApplicationAsync(api, "Owned");
            var contact = await api.Contacts.Crud.CreateAsync("Carol", "Jones", "carol@example.test", "555");
            var user = (await api.UserMigrations.Crud.CreateAsync(new NewUserMigration { FirstName = "Dan", LastName = "Smith", Email = "dan@example.test" })).MigrationId;
            var contacts = api.ServiceLocator.Base(ModuleType.Applications).Contacts;

            Assert.True(await contacts.AddAsync(id, contact.ContactId, 3));
            // The user migration's name and email become a contact of the item. The contact id is
            // returned and used for the removal below.
            var fromUser = await contacts.AddFromUserMigrationAsync(id, user, 3);
            // The same user migration gives the same contact again.
            Assert.Equal(fromUser, await contacts.AddFromUserMigrationAsync(id, user, 4));

            var listed = await contacts.GetContactsAsync(id);
            // Contacts are listed in the order added, one row per contact and type, so the contact
            // made from the user migration shows twice.
            Assert.Equal(new[] { ("Carol", 3), ("Dan", 3), ("Dan", 4) }, listed.Select(x => (x.FirstName, x.ContactTypeId)));
            Assert.Equal("dan@example.test", listed[1].Email);
            // Removing by contact id takes out both rows of that contact (types 3 and 4), leaving
            // only the first contact.
            Assert.True(await contacts.RemoveAsync(id, fromUser));
            Assert.Equal(contact.ContactId, Assert.Single(await contacts.GetContactsAsync(id)).ContactId);
        }

        [Fact]
        public async Task TasksAndDefects_LinkedToAnItem_ListAsTheirGridRows()
        {
            var api = await _server.LoginAsync();
            var id = await NewApplicationAsync(api, "Tracked");
            var task = (await api.Tasks.Crud.CreateAsync(new NewTask { Subject = "Package it" })).TaskId;
            var item = api.ServiceLocator.Base(ModuleType.Applications);

            // Task ids and item ids are both lists, so each task is linked to each item.
            Assert.True(await item.Tasks.AddExistingTaskAsync(new AddExistingTasks(new List<int> { task }, new List<int> { id })));
            // The defect is created already linked to the item through InstanceIds.
            var defect = await item.Defects.AddAsync(new NewDefect { ShortDescription = "Crashes on start", InstanceIds = new List<int> { id } });
            // The Tasks tab's new task (NewTaskTask): made for the item.
            var madeFor = (await api.Tasks.Crud.CreateAsync(new NewTask { Subject = "Test it", LinkedModuleId = (int)ModuleType.Applications, LinkedInstanceIds = { id } })).TaskId;

            Assert.Equal(new[] { "Package it", "Test it" }, (await item.Tasks.GetTasksAsync(id)).Select(x => x.Subject));
            Assert.Equal(("Crashes on start", defect.DefectId), Assert.Single(await item.Defects.GetDefectsAsync(id)) is var d ? (d.ShortDescription, d.DefectId) : default);
            await item.Defects.RemoveAsync(id, defect.DefectId);
            Assert.Empty(await item.Defects.GetDefectsAsync(id));

            // The defects grid takes a defect off its parent items of another module.
            await item.Defects.AddExistingDefectAsync(new DefectsToInstancesDto((int)ModuleType.Applications, new List<int> { defect.DefectId }, new List<int> { id }));
            // Removal names the module, the defect ids and the item ids, and it unlinks the defect
            // from the item.
            Assert.True(await api.Defects.Crud.RemoveMultipleDefectsAsync(new DefectsToInstancesDto((int)ModuleType.Applications, new List<int> { defect.DefectId }, new List<int> { id })));
            Assert.Empty(await item.Defects.GetDefectsAsync(id));

            // With the first task, and the one made for another item, in a Ready process, the grid's
            // task filter finds both items by that process, and a clone takes only the open tasks
            // ("Tasks - Only Open"), the one made for the item too.
            var open = (await api.Tasks.Crud.CreateAsync(new NewTask { Subject = "Sign it off" })).TaskId;
            await item.Tasks.AddExistingTaskAsync(new AddExistingTasks(new List<int> { open }, new List<int> { id }));
            var planned = await NewApplicationAsync(api, "Planned");
            var plan = (await api.Tasks.Crud.CreateAsync(new NewTask { Subject = "Plan it", LinkedModuleId = (int)ModuleType.Applications, LinkedInstanceIds = { planned } })).TaskId;
            // A Tasks process set to Ready; moving tasks into it is what the filter and the clone
            // below act on.
            var done = await api.Project.Processes.CreateAsync("Tasks", Unique("Done"), 1);
            done.StatusId = (int)ProcessStatus.Ready;
            await api.Project.Processes.UpdateAsync((int)ModuleType.Tasks, new List<ProcessItem> { done });
            await api.ServiceLocator.Base(ModuleType.Tasks).Update.MoveToProcessAsync(new MoveToProcess(new List<int> { task, plan }, done.ProcessId));
            // The task filter by process finds each application whose linked task is in that
            // process: the item and the planned one, in id order.
            Assert.Equal(new[] { id, planned }, (await api.Applications.Filters.FilterAsync("task", done.ProcessId, "process", null)).Select(x => x.AppId));
            // The "none" filter leaves out both items, because each has a task.
            Assert.Empty((await api.Applications.Filters.FilterAsync("task", 0, "none", null)).Select(x => x.AppId).Intersect(new[] { id, planned }));
            // The clone's id comes back in the message's Tag, hence Convert.ToInt32. The first
            // task sits in a Ready process and is not copied by "Tasks - Only Open", so only the
            // task made for the item and the open one follow the clone.
            var clone = Convert.ToInt32((await item.Update.CloneAsync(new CloneNewItem { InstanceId = id, Options = { new CloneItemOption("Tasks - Only Open", "Tasks", true) } })).Tag);
            Assert.Equal(new[] { madeFor, open }, (await item.Tasks.GetTasksAsync(clone)).Select(x => x.TaskId));
        }

        [Fact]
        public async Task History_ListsEachChangedFieldOfTheItemsUpdates()
        {
            var api = await _server.LoginAsync();
            var id = await NewApplicationAsync(api, "Changed");
            var details = await api.Applications.Crud.GetByIdAsync(id);
            details.AppVersion = "3.0";
            await api.Applications.Crud.UpdateAsync(details);
            await api.ServiceLocator.Base(ModuleType.Applications).Update.LockAsync(new List<int> { id }, true);

            var history = await api.ServiceLocator.Base(ModuleType.Applications).History.GetDetailsHistoryAsync(id, DateTime.Now.AddHours(-1), null, false);

            // One row for each changed field: the version change, whose old value is null, and the
            // lock.
            Assert.Equal(new[] { ("AppVersion", null, "3.0"), ("IsLocked", "false", "true") }, history.Select(x => (x.PropertyLabel, x.OldValue, x.NewValue)));
            Assert.All(history, x => Assert.Equal(("alice", id), (x.ModifiedBy, x.InstanceId)));
        }

        [Fact]
        public async Task Dependencies_ListWhatAnItemDependsOnAndWhatDependsOnIt()
        {
            var api = await _server.LoginAsync();
            var (app, runtime, addIn) = (await NewApplicationAsync(api, "App"), await NewApplicationAsync(api, "Runtime"), await NewApplicationAsync(api, "AddIn"));
            var dependencies = api.ServiceLocator.Base(ModuleType.Applications).Dependencies;

            // The app depends on the runtime, and the add-in depends on the app. The depth is
            // given as 5 levels.
            await dependencies.AddAsync(app, (int)ModuleType.Applications, null, new List<int> { runtime });
            await dependencies.AddAsync(addIn, (int)ModuleType.Applications, null, new List<int> { app });
            var report = await dependencies.GetDependenciesAsync(app, true, false, true, 5);

            // Worked, from the app: the runtime as a dependency at depth 1 and the add-in as a
            // dependent at depth 1. From the add-in, with the third flag false, only dependencies
            // are listed: the app at 1 and the runtime at 2.
            Assert.Equal(new[] { (runtime, true, 1), (addIn, false, 1) }, report.Items.Select(x => (x.InstanceId, x.IsDependency, x.Depth)));
            // From the add-in, the runtime is a dependency one level further down.
            Assert.Equal(new[] { (app, 1), (runtime, 2) }, (await dependencies.GetDependenciesAsync(addIn, true, false, false, 5)).Items.Select(x => (x.InstanceId, x.Depth)));
        }

        [Fact]
        public async Task CustomForm_SavedOnTheTabOrProjectWide_ComesBackWithItsValues_AndInItsHistoryUntilDeleted()
        {
            var api = await _server.LoginAsync();
            var id = await NewApplicationAsync(api, "Formed");
            var fieldId = await CustomFormFieldAsync(api, CustomFormTypes.ApplicationCustomTab1.Id, "Owner", false);
            var forms = api.ServiceLocator.Base(ModuleType.Applications).CustomForms;
            var history = api.ServiceLocator.Base(ModuleType.Applications).History;

            var saved = await forms.UpdateManyAsync(new List<CustomFieldUpdater> { new(id, fieldId, "Team A") });
            // The project-wide update (Projects/CustomForms.cs) appends to the same value.
            Assert.True(await api.Project.CustomForms.UpdateValuesViaApiJsonAsync(JsonSerializer.Serialize(new[] { new CustomFormApiValueUpdates(fieldId, id, "Team B") }), false, false, false, true));
            var form = await forms.GetAsync(id, CustomFormTypes.ApplicationCustomTab1.Name);

            Assert.Equal(MsMessageStatus.Success, saved.Status);
            // The project-wide update appends on a new line, so the value is "Team A\nTeam B".
            // History keeps one row per save, with the old and the new value.
            Assert.Equal("Team A\nTeam B", form.Sections.SelectMany(x => x.CustomFormFields).Single(x => x.FieldId == fieldId).FieldValue);
            Assert.Equal(new[] { ("Owner", null, "Team A"), ("Owner", "Team A", "Team A\nTeam B") }, (await history.GetCustomFormHistoryAsync(id, null, null)).Select(x => (x.FieldName, x.OldValue, x.NewValue)));
            // CustomFormAdmin's delete of the field's history.
            await api.Project.CustomForms.DeleteCustomFormFieldsHistoryAsync(new List<int> { fieldId });
            Assert.Empty(await history.GetCustomFormHistoryAsync(id, null, null));
        }

        [Fact]
        public async Task Surveys_AnsweredForAnItem_ShowOnItsTab_AndLockedOnesKeepTheirAnswers()
        {
            var api = await _server.LoginAsync();
            var id = await NewApplicationAsync(api, "Surveyed");
            var survey = await api.Project.Surveys.CreateNewSurveyAsync("Readiness " + id, (int)ModuleType.Applications);
            var surveys = api.ServiceLocator.Base(ModuleType.Applications).Surveys;
            // CompleteResult "Pass" is what puts the item under the survey's pass filter.
            var answer = new SurveyResult { InstanceId = id, SurveyId = survey.SurveyId, DataValues = { ["Ready"] = "Yes", ["CompleteResult"] = "Pass" } };

            await surveys.UpdateSurveyResultsAsync(new List<SurveyResult> { answer }, false);
            // The answer object is changed after the lock and sent again. The stored "Yes" shows
            // that a locked survey ignores the new answer.
            await surveys.LockSurveyInstancesAsync(survey.SurveyId, new List<int> { id });
            answer.DataValues["Ready"] = "No";
            await surveys.UpdateSurveyResultsAsync(new List<SurveyResult> { answer }, false);

            var result = Assert.Single(await surveys.GetSurveyResultsByInstanceAsync(id), x => x.SurveyId == survey.SurveyId);
            Assert.Equal(("Yes", true), (result.DataValues["Ready"], result.IsLocked));
            // The grid's survey filter: the item under the survey's Pass, not its Fail.
            Assert.Equal(id, Assert.Single(await api.Applications.Filters.FilterAsync("surveyid", survey.SurveyId, "pass", null)).AppId);
            Assert.Empty(await api.Applications.Filters.FilterAsync("surveyid", survey.SurveyId, "fail", null));
            // The grid's side panel lists the survey; its Pass row runs that filter.
            var listed = Assert.Single((await api.Project.GetProjectConfigAsync()).Core[(int)ModuleType.Applications].SurveysSidePanelList, x => (x.Id, x.StatusLabel) == (survey.SurveyId, "Readiness " + id));
            var pass = listed.SecondLevel.Single(x => x.FilterString == "pass");
            // The side panel's filter type is lower-cased to match the filter keys used above.
            Assert.Equal(id, Assert.Single(await api.Applications.Filters.FilterAsync(pass.FilterType.ToLower(), pass.FilterInt, pass.FilterString, null)).AppId);
        }

        /// <summary>
        /// A form laid out in the custom-form designer with one text field; the answer is the
        /// field's id as the designer gives it back.
        /// </summary>
        public static async Task<int> CustomFormFieldAsync(Session api, int formId, string fieldName, bool readOnly)
        {
            // The section name carries 8 hex digits of a new Guid, so the read-back finds this
            // call's section among those added to the same form by earlier calls.
            var section = new CustomClientSection("General " + Guid.NewGuid().ToString("N")[..8], formId, 1);
            // The new section comes with its first field already in place. Only that one is set,
            // and the read-back expects exactly one field in the section.
            section.CustomFormFields[0].FieldName = fieldName;
            section.CustomFormFields[0].ControlType = "TEXTBOX";
            section.CustomFormFields[0].IsVisible = true;
            section.CustomFormFields[0].IsReadOnly = readOnly;
            Assert.True(await api.Project.CustomForms.UpdateCustomFormAsync(new List<CustomClientSection> { section }));
            return (await api.Project.CustomForms.GetCustomFormByIdAsync(formId)).Single(x => x.SectionName == section.SectionName).CustomFormFields.Single().FieldId;
        }
    }
}
