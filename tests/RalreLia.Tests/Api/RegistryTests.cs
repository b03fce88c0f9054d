using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.EmailBuilder.EmailElements;
using RalreLia.Shared.Project.Extensions;
using RalreLia.Shared.Project.Portal;
using RalreLia.Shared.Project.Registry;
using Xunit;
using static RalreLia.Tests.Api.ServerFixture;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The administration jobs of the custom-form designer, the registry, the email builder, the
    /// portal and the extensions, called as AdministrationViewModel and its pages call them.
    /// </summary>
    [Collection("Server")]
    public class RegistryTests
    {
        private readonly ServerFixture _server;

        public RegistryTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task CustomFormDesigner_SavesTabsWithTheirFields_AndMovesAField()
        {
            var forms = (await _server.LoginAsync()).Project.CustomForms;
            var cf = CustomFormTypes.DeviceMigrationCustomTab1.Id;
            var (tab, other) = (new CustomClientSection(Unique("Tab"), cf, 0), new CustomClientSection(Unique("Other"), cf, 1));
            // A new section already holds one field of its own (the custom-settings test names it
            // before any save), so Owner is added after it.
            tab.CustomFormFields.Add(new CustomFieldClientConfig { FieldName = "Owner" });

            // CustomFormAdmin.SaveChanges, then LoadCustomForm.
            Assert.True(await forms.UpdateCustomFormAsync(new List<CustomClientSection> { tab, other }));
            var form = await forms.GetCustomFormByIdAsync(cf);
            var saved = form.Single(x => x.SectionName == tab.SectionName);
            var owner = saved.CustomFormFields.Single(x => x.FieldName == "Owner");
            // The ids come from the form read back after the save: the move takes field ids and
            // the target section's id.
            var moved = await forms.MoveCustomFormFieldsToAsync(new List<int> { owner.FieldId }, form.Single(x => x.SectionName == other.SectionName).SectionId);

            Assert.Equal(MsMessageStatus.Success, moved.Status);
            // saved is the read taken before the move, so it still lists Owner, after the
            // section's first field "Text".
            Assert.Equal(new[] { "Text", "Owner" }, saved.CustomFormFields.Select(x => x.FieldName));
            // Every saved field has a real id and points back to its own section.
            Assert.All(saved.CustomFormFields, x => Assert.True(x.FieldId > 0 && x.SectionId == saved.SectionId));
            form = await forms.GetCustomFormByIdAsync(cf);
            // Re-read after the move: Tab keeps only Text, and Owner sits in Other under the same
            // FieldId.
            Assert.Equal("Text", Assert.Single(form.Single(x => x.SectionName == tab.SectionName).CustomFormFields).FieldName);
            Assert.Contains(form.Single(x => x.SectionName == other.SectionName).CustomFormFields, x => x.FieldId == owner.FieldId);
        }

        [Fact]
        public async Task CustomFormDesigner_FlaggedFieldsAndTabsGoWithTheSave_CopiesGetNewIds()
        {
            var forms = (await _server.LoginAsync()).Project.CustomForms;
            var cf = CustomFormTypes.DeviceMigrationCustomTab2.Id;
            var names = (Unique("Tab"), Unique("Gone"));
            await forms.UpdateCustomFormAsync(new List<CustomClientSection> { new(names.Item1, cf, 0), new(names.Item2, cf, 1) });
            var form = await forms.GetCustomFormByIdAsync(cf);
            var (tab, gone) = (form.Single(x => x.SectionName == names.Item1), form.Single(x => x.SectionName == names.Item2));
            // The copy lands in Gone, the section about to be deleted, before either deletion is
            // sent.
            var copied = await forms.CopyCustomFormFieldsToAsync(new List<int> { tab.CustomFormFields[0].FieldId }, gone.SectionId);

            // DeleteThis flags travel with an ordinary update: the flagged field leaves its
            // section, and the flagged section goes whole, copied field included.
            tab.CustomFormFields[0].DeleteThis = true;
            gone.DeleteThis = true;
            await forms.UpdateCustomFormAsync(new List<CustomClientSection> { tab, gone });
            form = await forms.GetCustomFormByIdAsync(cf);

            Assert.Equal(MsMessageStatus.Success, copied.Status);
            Assert.Empty(form.Single(x => x.SectionId == tab.SectionId).CustomFormFields);
            Assert.DoesNotContain(form, x => x.SectionId == gone.SectionId);
        }

        [Fact]
        public async Task Registry_SavesScriptsSchedulesTemplatesAndButtons_AndRunsASchedule()
        {
            var api = await _server.LoginAsync();
            var registry = api.Project.Registry;
            var name = Unique("Nightly");

            // SaveChangesTask: the registry tree's scripts, templates and buttons, then the scheduled tasks.
            Assert.True(await registry.UpdateRegistryScriptsAsync(new List<MsScript> { new() { Name = name, ModuleId = 1, Category = "Ops", ScriptText = "Get-Date" } }));
            // One message comes back per template sent; its status is checked below.
            var messages = await registry.UpdateEmailTemplatesAsync(new List<MsEmailTemplate> { new() { Name = name, ModuleId = 1, Subject = "Hello" } });
            var button = new MsButton { ButtonLabel = name, ModuleId = 1 };
            button.Items.Add(new MsButton { ButtonLabel = name + " sub", ModuleId = 1 });
            Assert.True(await registry.UpdateUIButtonsAsync(new List<MsButton> { button }));
            Assert.True(await registry.UpdateRegistrySchedulesAsync(new List<MsSchedule> { new() { Name = name, Interval = ScheduleInterval.EveryHour, IsEnabled = true } }));

            // GetRegistryTreeAsync and GetSchedulesAsync read them back; RunScheduledTaskTask.
            var schedule = (await registry.GetRegistrySchedulesAsync()).Single(x => x.Name == name);
            // Running the schedule answers with a Warning status, not Success, as the last assert
            // expects.
            var run = await registry.RunScheduledTaskAsync(schedule.ScheduleId);
            // RunScriptTask, then GetScriptRunHistoryTask.
            var script = (await registry.GetRegistryScriptsAsync()).Single(x => x.Name == name);
            // With wait: true the run is over when the call returns, so the history read below
            // holds exactly that one run.
            await api.ServiceLocator.Base(script.ModuleId).Actions.ExecuteScriptAsync(script.ScriptId, userInput: "", callerInput: "", wait: true, ids: new List<int>());

            Assert.Equal("Get-Date", script.ScriptText);
            // The `is var` pattern always matches, so the ternary never yields default; the run is
            // recorded under the login's user, alice, with Success false.
            Assert.Equal(("alice", false), Assert.Single(await registry.GetScriptRunHistoryAsync(script.ScriptId)) is var ran ? (ran.RanByUser, ran.Success) : default);
            Assert.Equal(MsMessageStatus.Success, Assert.Single(messages).Status);
            Assert.Equal("Hello", (await registry.GetEmailTemplatesAsync(1)).Single(x => x.Name == name).Subject);
            // -1 lists the module-1 button with its child nested under it; module 2's list leaves
            // it out.
            Assert.Equal(name + " sub", Assert.Single((await registry.GetUIButtonsAsync(-1)).Single(x => x.ButtonLabel == name).Items).ButtonLabel);
            Assert.Empty((await registry.GetUIButtonsAsync(2)).Where(x => x.ButtonLabel == name));
            // The grid's context menu builds its button tree from the project settings.
            Assert.Equal(name + " sub", Assert.Single((await api.Project.GetProjectConfigAsync()).Core[1].RawUIButtonsList.Single(x => x.ButtonLabel.StartsWith(name)).Items).ButtonLabel);
            Assert.Equal(ScheduleInterval.EveryHour, schedule.Interval);
            Assert.Equal(MsMessageStatus.Warning, run.Status);
        }

        [Fact]
        public async Task EmailTemplates_ANewChildSentInItsParentAndOnItsOwn_IsStoredOnce_AndGoesWithItsParent()
        {
            var registry = (await _server.LoginAsync()).Project.Registry;
            var parent = new MsEmailTemplate { Name = Unique("Parent"), ModuleId = 2 };
            parent.Items.Add(new MsEmailTemplate { Name = Unique("Child"), ModuleId = 2 });

            // UpdateRegistryEmailTemplatesAsync sends the changed templates, then their changed children.
            await registry.UpdateEmailTemplatesAsync(new List<MsEmailTemplate> { parent, parent.Items[0] });
            var templates = await registry.GetEmailTemplatesAsync(2);
            var saved = templates.Single(x => x.Name == parent.Name);
            // The child was sent twice, inside Items and on its own, yet it is stored once.
            var child = Assert.Single(saved.Items);
            saved.DeleteThis = true;
            await registry.UpdateEmailTemplatesAsync(new List<MsEmailTemplate> { saved });

            // templates was read before the delete: the child shows only under its parent, not at
            // the top level.
            Assert.DoesNotContain(templates, x => x.Name == child.Name);
            // Deleting the parent takes the child with it.
            Assert.Null(await registry.GetEmailTemplateAsync(child.EmailId));
        }

        [Fact]
        public async Task EmailBuilder_LoadsATemplateWithItsKeywords_AndSavesTheDesign()
        {
            var api = await _server.LoginAsync();
            var registry = api.Project.Registry;
            var section = new CustomClientSection(Unique("Contract"), CustomFormTypes.MailboxDiscovery.Id, 0);
            await api.Project.CustomForms.UpdateCustomFormAsync(new List<CustomClientSection> { section });
            // The section's first field, created with it, is the one whose keyword the template
            // offers.
            var fieldId = (await api.Project.CustomForms.GetCustomFormByIdAsync(CustomFormTypes.MailboxDiscovery.Id)).Single(x => x.SectionName == section.SectionName).CustomFormFields[0].FieldId;
            // The first message's InstanceId is the new template's id.
            var id = (await registry.UpdateEmailTemplatesAsync(new List<MsEmailTemplate> { new() { Name = Unique("Welcome"), ModuleId = 4, IsBuilderEmail = true } }))[0].InstanceId;

            // EmailBuilderViewModel.LoadEmailTask, then SaveEmailTask.
            var template = await registry.GetEmailTemplateAsync(id);
            var keywords = await registry.GetEmailTemplateKeywordsAsync(id);
            // An empty Page serialized as JSON; the save must give it back unchanged.
            template.TemplateBodyText = JsonSerializer.Serialize(new Page());
            var response = await registry.UpdateEmailTemplateAsync(template);

            // Custom-field keywords read "[Mailboxes-CF-", the field id, then "]": field 42 gives
            // [Mailboxes-CF-42].
            Assert.Contains(keywords.SelectMany(x => x.Keywords), x => x.Keyword == $"[Mailboxes-CF-{fieldId}]");
            // The registry's email preview: the template's link keyword becomes its web link for a mailbox.
            var mailbox = (await api.Mailboxes.Crud.CreateAsync(new NewMailbox(Unique("Sales")))).MailId;
            var link = await api.ServiceLocator.Base(ModuleType.Mailboxes).Misc.ParseTextBlockAsync(mailbox, keywords.Single(x => x.DisplayName == "This email's link").Keyword, false);
            // The link is the project's PublicUrl, then /1/p/email/, the template id and the
            // mailbox id: template 12 and mailbox 5 give {PublicUrl}/1/p/email/12/5.
            Assert.Equal($"{(await api.Project.GetProjectConfigAsync()).Project.PublicUrl}/1/p/email/{id}/{mailbox}", link);
            Assert.Equal(MsMessageStatus.Success, response.Status);
            Assert.Equal(template.TemplateBodyText, (await registry.GetEmailTemplateAsync(id)).TemplateBodyText);
        }

        [Fact]
        public async Task Portal_SavesSettingsBlocksWrappersPagesAndSurveys()
        {
            var api = await _server.LoginAsync();
            var portal = api.Project.Portal;

            // SavePortalConfigTask, then GetPortalConfigTask.
            var config = await portal.GetPortalConfigAsync(3);
            config.GridViewHeader = "Devices";
            await portal.UpdatePortalConfigAsync(config);

            // PortalBlockEditor.Save, the page designer's save, PortalConfigModel.ReloadAllTask.
            var block = await portal.SavePortalBlockAsync(new PortalBlock(PortalBlockTypes.Banner) { Label = Unique("Banner") });
            // Each save returns the new id: the wrapper points at the block, the page at the
            // wrapper.
            var wrapper = await portal.SavePortalWrapperAsync(new PortalWrapper { Label = Unique("Wrapper"), BannerBlockId = block.InstanceId });
            var page = await portal.SavePortalPageAsync(new PortalPage { Label = Unique("Page"), PortalWrapperId = wrapper.InstanceId });

            // The survey page: new survey, save, list.
            var survey = await api.Project.Surveys.CreateNewSurveyAsync(Unique("Feedback"), 3);
            survey.CustomCss = "body { }";
            await api.Project.Surveys.UpdateSurveyConfigAsync(survey);

            Assert.Equal("Devices", (await portal.GetPortalConfigAsync(3)).GridViewHeader);
            Assert.Contains((await portal.GetPortalBlocksListAsync()).BannerBlocks, x => x.BlockId == block.InstanceId);
            Assert.Contains(await portal.GetPortalWrapperListAsync(), x => x.WrapperId == wrapper.InstanceId);
            Assert.Equal(wrapper.InstanceId, (await portal.GetPortalPageAsync(page.InstanceId)).PortalWrapperId);
            Assert.Equal("body { }", (await api.Project.Surveys.GetListSurveyConfigAsync(3)).Single(x => x.SurveyId == survey.SurveyId).CustomCss);

            // PortalBlockEditor.Delete: "this will remove the Block from all Wrappers that use it".
            await portal.DeletePortalBlockAsync(block.InstanceId);
            // Deleting a block leaves the wrapper in place with its BannerBlockId cleared to null.
            Assert.Null((await portal.GetPortalWrapperAsync(wrapper.InstanceId)).BannerBlockId);
        }

        [Fact]
        public async Task TestType_IsMadeWithItsSignOffForm_WhichItsPackCarriesIntoTheImportedCopy()
        {
            var api = await _server.LoginAsync();
            var surveys = api.Project.Surveys;
            // The finally block removes this temp file whatever the asserts do.
            var file = Path.Combine(Path.GetTempPath(), Unique("UAT") + ".zip");
            try
            {
                // NewTestTypeConfigTask, GetTestTypeConfigTask and SaveTestTypeConfigTask.
                var created = await surveys.CreateNewTestTypeAsync(Unique("UAT"), 1);
                // The new test type comes with its own custom-form section, reached through its
                // config's CustomFormSectionId and placed on the TestSignOffTab form.
                var section = await api.Project.CustomForms.GetSectionByIdAsync((await surveys.GetTestTypeConfigAsync(1, created.SurveyId)).CustomFormSectionId);
                section.CustomFormFields.Add(new CustomFieldClientConfig { FieldName = "Passed" });
                await api.Project.CustomForms.UpdateSectionAsync(section);

                // ExportTestType and ImportTestType.
                await File.WriteAllBytesAsync(file, await surveys.ExportTestTypeConfigAsync(created.SurveyId));
                var imported = await surveys.ImportTestTypeConfigAsync(file);
                var copy = await surveys.GetTestTypeConfigAsync(1, imported.InstanceId);
                var copied = await api.Project.CustomForms.GetSectionByIdAsync(copy.CustomFormSectionId);

                Assert.Equal(CustomFormTypes.TestSignOffTab.Id, section.CustomFormId);
                Assert.Equal(created.SurveyName, copy.SurveyName);
                // The imported copy keeps the name and the Passed field but gets its own section
                // and field ids.
                Assert.NotEqual(section.SectionId, copied.SectionId);
                Assert.Equal("Passed", Assert.Single(copied.CustomFormFields).FieldName);
                Assert.NotEqual(section.CustomFormFields[0].FieldId, copied.CustomFormFields[0].FieldId);
            }
            finally
            {
                // File.Delete does not throw when the file was never written.
                File.Delete(file);
            }
        }

        [Fact]
        public async Task ServicePlans_AreMadeOfTheServicingForm_AndKeepTheirValuesAndDataSources()
        {
            var api = await _server.LoginAsync();
            var extensions = api.Extensions;
            var form = CustomFormTypes.ExtensionServicingSettings.Name;
            var design = new CustomClientSection(Unique("Plan"), CustomFormTypes.ExtensionServicingSettings.Id, 0);
            await api.Project.CustomForms.UpdateCustomFormAsync(new List<CustomClientSection> { design });

            // NewServicePlan, LoadServicePlanGroupTask and SaveServicePlanGroupTask.
            var sectionId = (await extensions.GetExtensionNamesAsync(form)).Single(x => x.Value == design.SectionName).Key;
            // The 3 passed here comes back as the plan's ModuleId in the registry's plan list.
            var created = await extensions.NewExtensionAsync(sectionId, Unique("Windows 11"), 3);
            var field = (await extensions.GetExtensionAsync(form, 3)).Sections.Single(x => x.InstanceId == created.InstanceId).CustomFormFields[0];
            // CustomFieldUpdater takes the plan's instance id, the field id and the value; the
            // escaped string is Ops\Daily.
            var updates = new ExtensionServicePlansUpdates { CustomFieldUpdates = { new CustomFieldUpdater(field.InstanceId, field.FieldId, "Ops\\Daily") } };
            // Data sources are keyed by the plan's instance id; the read back finds them under
            // PKeyProxy.
            updates.JsonDataSources.Add(new KeyValuePair<int, string>(created.InstanceId, "{}"));
            var saved = await extensions.UpdateExtensionServicePlanAsync(updates);
            var group = await extensions.GetExtensionAsync(form, 3);
            var plan = group.Sections.Single(x => x.InstanceId == created.InstanceId);

            Assert.Equal(MsMessageStatus.Success, saved.Status);
            Assert.Equal("Ops\\Daily", plan.CustomFormFields[0].FieldValue);
            Assert.Equal("{}", group.PlanDataSources[plan.PKeyProxy]);
            // The plan pickers (AssetIdPicker, the registry's ESM plans).
            Assert.Contains((await extensions.GetServicePlansListAsync())[3], x => x.Key == created.InstanceId);
            Assert.Contains(await api.Project.Registry.GetRegistryEsmPlansAsync(), x => x.PlanId == created.InstanceId && x.ModuleId == 3);
        }

        [Fact]
        public async Task CustomSettings_AreTheProjectsValuesOfEachSection_AsTheSettingsPageSavesThem()
        {
            var api = await _server.LoginAsync();
            var form = CustomFormTypes.ExtensionCustomSettings;
            // Single below expects exactly one setting under this section's internal name.
            var design = new CustomClientSection(Unique("Mail"), form.Id, 0) { InternalName = Unique("mail") };
            // The section's own first field is named Host before the save; it is the field valued
            // below.
            design.CustomFormFields[0].InternalName = "Host";
            await api.Project.CustomForms.UpdateCustomFormAsync(new List<CustomClientSection> { design });

            // ReloadBasicExtensionFormTask and SaveBasicExtensionFormTask.
            var field = (await api.Extensions.BasicExtensionForms.GetAsync(api.ProjectId, form.Name)).Sections.Single(x => x.SectionName == design.SectionName).CustomFormFields[0];
            // Values are written by the field's instance id and field id, not by name.
            var saved = await api.Extensions.BasicExtensionForms.UpdateManyAsync(new List<CustomFieldUpdater> { new(field.InstanceId, field.FieldId, "smtp.example.test") });
            var reloaded = (await api.Extensions.BasicExtensionForms.GetAsync(api.ProjectId, form.Name)).Sections.Single(x => x.SectionName == design.SectionName);

            Assert.Equal(MsMessageStatus.Success, saved.Status);
            Assert.Equal("smtp.example.test", reloaded.CustomFormFields[0].FieldValue);
            Assert.Equal("smtp.example.test", Assert.Single(await api.Extensions.GetCustomSettingsByInternalNameAsync(design.InternalName)).Value);
        }
    }
}
