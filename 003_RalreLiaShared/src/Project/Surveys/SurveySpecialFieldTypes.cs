/*
 * Defines the string identifiers for survey controls that are not ordinary data fields, and builds
 * lists of those controls and of their configurable settings. The constants serve as internal
 * names. Both GetSpecialFields overloads pass them as the first argument to Field.NewSpecialField,
 * and GetSpecialFieldControlArgs matches Field.InternalName against the same constants to pick a
 * settings set. The parameterless overload returns the whole catalogue. The module-aware overload
 * filters it by ModuleType and labels the link controls with singular names read from
 * ProjectSettings. GetCustomFieldControlArgs does the matching settings lookup for ordinary
 * controls, keyed by their lowercased control type, and no method keeps state between calls.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalreLia.Shared.Project.Surveys
{
	/// <summary>
	/// Holds only constants and static builders, so it is never instantiated. In this class, adding
	/// a special control means adding a constant, an entry in one or both GetSpecialFields
	/// overloads and, if it has settings, a case in GetSpecialFieldControlArgs.
	/// </summary>
	public static class SurveySpecialFieldTypes
	{
		#region Special Internal Fields

		//list fields
		public const string Header = "HEADER";
		/// <summary>
		/// Info is listed with the display name "Text" and passes the same third argument, "Text",
		/// as Header, so the two entries differ only in their internal name.
		/// </summary>
		public const string Info = "INFO";
		/// <summary>
		/// Spacer is the only entry in either list whose third argument is "none".
		/// </summary>
		public const string Spacer = "SPACER";
		public const string Line = "LINE";

		/// <summary>
		/// These values are compared by exact, case-sensitive string match in
		/// GetSpecialFieldControlArgs, so an InternalName that differs only in letter case matches
		/// no case there. Attachment itself has no case, so it yields no settings.
		/// </summary>
		public const string Attachment = "ATTACHMENT";
		/// <summary>
		/// ShowHide and CascadingDropdown appear only in the parameterless GetSpecialFields list.
		/// The module-aware overload never adds them, although both still have settings cases
		/// further down.
		/// </summary>
		public const string ShowHide = "SHOWHIDECHECKBOX";

		//Special Controls
		public const string CascadingDropdown = "CASCADINGDROPDOWN";
		/// <summary>
		/// Blueprints is the picking control with an OnChange setting of Move or Add. BlueprintList
		/// below only lists, and the two carry different ShowAs defaults.
		/// </summary>
		public const string Blueprints = "BLUEPRINTS";
		/// <summary>
		/// The SessionToken settings of ScriptButton, DataminingReport and every add-link searcher
		/// refer to this control by FieldId or InternalName, as their help text states.
		/// </summary>
		public const string SessionTokens = "SESSION-TOKENS";

		/// <summary>
		/// The first five view constants build with "LinkTable" and share one settings block.
		/// LinkDefects and LinkTasks build with "AssociationTable" and get a separate block.
		/// </summary>
		public const string LinkApplications = "LINK-APPLICATIONS";
		public const string LinkUserMigrations = "LINK-USERMIGRATIONS";
		public const string LinkDevices = "LINK-DEVICES";
		public const string LinkMailboxes = "LINK-MAILBOXES";
		public const string LinkBespoke = "LINK-BESPOKE";
		public const string LinkDefects = "LINK-DEFECTS";
		public const string LinkTasks = "LINK-TASKS";

		/// <summary>
		/// Each add constant pairs with a view constant above. The last two are singular
		/// (AddLinkDefect, AddLinkTask) while their view counterparts are plural, so find them by
		/// constant name rather than by a naming pattern.
		/// </summary>
		public const string AddLinkApplications = "ADD-LINK-APPLICATIONS";
		public const string AddLinkUserMigrations = "ADD-LINK-USERMIGRATIONS";
		public const string AddLinkDevices = "ADD-LINK-DEVICES";
		public const string AddLinkMailboxes = "ADD-LINK-MAILBOXES";
		public const string AddLinkBespoke = "ADD-LINK-BESPOKE";
		public const string AddLinkDefect = "ADD-LINK-DEFECT";
		public const string AddLinkTask = "ADD-LINK-TASK";

		/// <summary>
		/// DataminingReport and PdfViewer sit in the module-aware base list, and ScriptButton is
		/// appended at its end. These three are the configurable controls that overload offers for
		/// every module.
		/// </summary>
		public const string DataminingReport = "DATAMINING-REPORT";
		/// <summary>
		/// The module-aware overload offers DeployUnitPicker only when IsCoreFiveModule holds,
		/// which is the same test that gates the defect and task association controls.
		/// </summary>
		public const string DeployUnitPicker = "DEPLOYUNIT-PICKER";

		public const string BlueprintList = "BLUEPRINT-LIST";
		public const string NoteList = "NOTE-LIST";
		public const string ScriptButton = "SCRIPT-BUTTON";
		public const string PdfViewer = "PDF-VIEWER";

		#endregion Special Internal Fields

		/// <summary>
		/// Returns the whole catalogue with no module filtering: one entry for each of the 29
		/// constants, with fixed English display names. The list is built fresh on each call, so
		/// changing the returned list does not affect later calls.
		/// </summary>
		public static List<Field> GetSpecialFields()
		{
			// Entries keep the order written here: layout items first, then the single-purpose
			// controls, then the five LinkTable views with the two AssociationTable views, then
			// the add-link and add-association searchers. Link labels here are fixed text, while
			// the module-aware overload takes them from project settings.
			return new List<Field>
			{
				Field.NewSpecialField(Header, "Header", "Text"),
				Field.NewSpecialField(Info, "Text", "Text"),
				Field.NewSpecialField(Line, "Line", "Line"),
				Field.NewSpecialField(Spacer, "Spacer", "none"),

				Field.NewSpecialField(ShowHide, "Show / Hide", "ShowHideCheckbox"),
				Field.NewSpecialField(SessionTokens, "Session Tokens", "SessionTokens"),

				Field.NewSpecialField(DataminingReport, "Datamining Report", "DataminingTable"),
				Field.NewSpecialField(CascadingDropdown, "Cascading Dropdown", "CascadingDropdown"),

				Field.NewSpecialField(DeployUnitPicker, "Pick DeployUnit", "PickDeployUnit"),
				Field.NewSpecialField(Blueprints, "Pick/Move Blueprint", "Blueprints"),
				Field.NewSpecialField(BlueprintList, "View Blueprints List", "BlueprintList"),
				Field.NewSpecialField(NoteList, "View Notes List", "NoteList"),
				Field.NewSpecialField(Attachment, "Add Attachment", "Uploader"),
				Field.NewSpecialField(ScriptButton, "Script Button", "ScriptButton"),
				Field.NewSpecialField(PdfViewer, "View PDF", "ViewPdf"),

				Field.NewSpecialField(LinkApplications, "View Application Links", "LinkTable"),
				Field.NewSpecialField(LinkUserMigrations, "View User Migration Links", "LinkTable"),
				Field.NewSpecialField(LinkDevices, "View Device Links", "LinkTable"),
				Field.NewSpecialField(LinkMailboxes, "View Mailbox Links", "LinkTable"),
				Field.NewSpecialField(LinkBespoke, "View Bespoke Links", "LinkTable"),
				Field.NewSpecialField(LinkDefects, "View Defect Links", "AssociationTable"),
				Field.NewSpecialField(LinkTasks, "View Task Links", "AssociationTable"),

				Field.NewSpecialField(AddLinkApplications, "Add Application Links", "AddLinksSearcher"),
				Field.NewSpecialField(AddLinkUserMigrations, "Add User Migration Links", "AddLinksSearcher"),
				Field.NewSpecialField(AddLinkDevices, "Add Device Links", "AddLinksSearcher"),
				Field.NewSpecialField(AddLinkMailboxes, "Add Mailbox Links", "AddLinksSearcher"),
				Field.NewSpecialField(AddLinkBespoke, "Add Bespoke Links", "AddLinksSearcher"),

				Field.NewSpecialField(AddLinkDefect, "Add Defect Links", "AddAssociationSearcher"),
				Field.NewSpecialField(AddLinkTask, "Add Task Links", "AddAssociationSearcher"),

			};
		}

		/// <summary>
		/// Builds the subset offered for one module. It starts from a fixed base of six entries,
		/// appends a group for each test the module passes, and ends with ScriptButton. The tests
		/// are independent ifs rather than else-ifs, so a module matching several collects every
		/// matching group in the order the tests appear, and nothing filters repeated internal
		/// names. projectSettings is read only inside the IsCoreFiveModule association block and
		/// the per-module link blocks, so a null value throws only when one of those blocks runs.
		/// </summary>
		public static List<Field> GetSpecialFields(ModuleType module, ProjectSettings projectSettings)
		{
			// Every module gets the four layout entries plus DataminingReport and PdfViewer. No
			// path in this overload adds ShowHide or CascadingDropdown.
			var fields = new List<Field>()
			{
				Field.NewSpecialField(SurveySpecialFieldTypes.Header, "Header", "Text"),
				Field.NewSpecialField(SurveySpecialFieldTypes.Info, "Text", "Text"),
				Field.NewSpecialField(SurveySpecialFieldTypes.Line, "Line", "Line"),
				Field.NewSpecialField(SurveySpecialFieldTypes.Spacer, "Spacer", "none"),
				Field.NewSpecialField(SurveySpecialFieldTypes.DataminingReport, "Datamining Report", "DataminingTable"),
				Field.NewSpecialField(SurveySpecialFieldTypes.PdfViewer, "View PDF", "ViewPdf"),
			};


			// DeployUnitPicker is placed straight after the base. The defect and task controls
			// gated by the same IsCoreFiveModule test come later, after the cross-module link
			// blocks, so they sit near the end just before ScriptButton.
			if (module.IsCoreFiveModule())
			{
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.DeployUnitPicker, "Pick DeployUnit", "PickDeployUnit"));
			}

			//Large Core Module
			if (module.IsCoreEightModule()){}

			//Medium Core Module
			if (module.IsCoreSixModule())
			{
				// Modules passing IsCoreSixModule get blueprint viewing and picking as a pair.
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.BlueprintList, "View Blueprints List", "BlueprintList"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.Blueprints, "Pick/Move Blueprint", "Blueprints"));
			}

			//small core module
			if (module.IsCoreSevenModule())
			{
				// Modules passing IsCoreSevenModule get notes, attachments and the SessionTokens
				// holder that other controls' SessionToken settings point at.
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.NoteList, "View Notes List", "NoteList"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.Attachment, "Add Attachment", "Uploader"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.SessionTokens, "Session Tokens", "SessionTokens"));
			}


			// Each of the following module blocks adds a view table and its add-link searcher for
			// every other link-table module, never for the module itself. Applications, for
			// example, gets user migrations, devices, mailboxes and bespoke, but no application
			// links.
			if (module == ModuleType.Applications)
			{
				// The label interpolates the other module's configured singular name, with the
				// underlying type in brackets. With a UserMigration SingularName of "User", this
				// reads "View User Links (User Migration)" and the add entry reads "Add User Links
				// (User Migration)".
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkUserMigrations, $"View {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkUserMigrations, $"Add {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkDevices, $"View {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkDevices, $"Add {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkMailboxes, $"View {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkMailboxes, $"Add {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkBespoke, $"View {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkBespoke, $"Add {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "AddLinksSearcher"));
			}

			// User migrations follow the same pattern, with application links in place of the
			// user-migration pair. Each pair is view first, then add.
			if (module == ModuleType.UserMigrations)
			{
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkApplications, $"View {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkApplications, $"Add {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkDevices, $"View {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkDevices, $"Add {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkMailboxes, $"View {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkMailboxes, $"Add {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkBespoke, $"View {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkBespoke, $"Add {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "AddLinksSearcher"));
			}

			// Devices get application, user-migration, mailbox and bespoke pairs, with no device
			// pair.
			if (module == ModuleType.Devices)
			{
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkApplications, $"View {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkApplications, $"Add {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkUserMigrations, $"View {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkUserMigrations, $"Add {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkMailboxes, $"View {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkMailboxes, $"Add {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkBespoke, $"View {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkBespoke, $"Add {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "AddLinksSearcher"));
			}

			// The bespoke block omits bespoke links, and unlike the other blocks it ends with the
			// mailbox pair.
			if (module == ModuleType.BespokeModule)
			{
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkApplications, $"View {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkApplications, $"Add {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkUserMigrations, $"View {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkUserMigrations, $"Add {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkDevices, $"View {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkDevices, $"Add {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkMailboxes, $"View {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkMailboxes, $"Add {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "AddLinksSearcher"));
			}

			// Mailboxes get application, user-migration, device and bespoke pairs, with no mailbox
			// pair.
			if (module == ModuleType.Mailboxes)
			{
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkApplications, $"View {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkApplications, $"Add {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkUserMigrations, $"View {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkUserMigrations, $"Add {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkDevices, $"View {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkDevices, $"Add {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkBespoke, $"View {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkBespoke, $"Add {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "AddLinksSearcher"));
			}



			// Defect and task associations use "AssociationTable" and "AddAssociationSearcher"
			// instead of the link-table pair, and take their labels from the Defect and Tasks
			// module settings, e.g. a Tasks SingularName of "Job" gives "View Job Links (Tasks)".
			if (module.IsCoreFiveModule())
			{
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkDefects, $"View {projectSettings.Defect.Settings.ModuleSettings.SingularName} Links (Defects)", "AssociationTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkDefect, $"Add {projectSettings.Defect.Settings.ModuleSettings.SingularName} Links (Defects)", "AddAssociationSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkTasks, $"View {projectSettings.Tasks.Settings.ModuleSettings.SingularName} Links (Tasks)", "AssociationTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkTask, $"Add {projectSettings.Tasks.Settings.ModuleSettings.SingularName} Links (Tasks)", "AddAssociationSearcher"));
			}

			// Defects get all five link-table pairs from this block, then the task association
			// pair. The defect association pair reaches a module only through the IsCoreFiveModule
			// block above.
			if (module == ModuleType.Defects)
			{
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkApplications, $"View {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkApplications, $"Add {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkUserMigrations, $"View {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkUserMigrations, $"Add {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkDevices, $"View {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkDevices, $"Add {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkMailboxes, $"View {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkMailboxes, $"Add {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkBespoke, $"View {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkBespoke, $"Add {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "AddLinksSearcher"));

				// This block adds only the task pair, using the same constants and labels as the
				// IsCoreFiveModule block.
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkTasks, $"View {projectSettings.Tasks.Settings.ModuleSettings.SingularName} Links (Tasks)", "AssociationTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkTask, $"Add {projectSettings.Tasks.Settings.ModuleSettings.SingularName} Links (Tasks)", "AddAssociationSearcher"));
			}

			// Tasks get the same five link-table pairs as Defects, but this block adds no
			// association pair.
			if (module == ModuleType.Tasks)
			{
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkApplications, $"View {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkApplications, $"Add {projectSettings.Application.Settings.ModuleSettings.SingularName} Links (Applications)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkUserMigrations, $"View {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkUserMigrations, $"Add {projectSettings.UserMigration.Settings.ModuleSettings.SingularName} Links (User Migration)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkDevices, $"View {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkDevices, $"Add {projectSettings.Device.Settings.ModuleSettings.SingularName} Links (Device)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkMailboxes, $"View {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkMailboxes, $"Add {projectSettings.Mailbox.Settings.ModuleSettings.SingularName} Links (Mailbox)", "AddLinksSearcher"));

				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.LinkBespoke, $"View {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "LinkTable"));
				fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.AddLinkBespoke, $"Add {projectSettings.Bespoke.Settings.ModuleSettings.SingularName} Links (Bespoke)", "AddLinksSearcher"));
			}

			// ScriptButton is appended unconditionally after every module-specific group, so for
			// any module it is the last entry in the returned list.
			fields.Add(Field.NewSpecialField(SurveySpecialFieldTypes.ScriptButton, $"Script Button", "ScriptButton"));

			return fields;
		}

		/// <summary>
		/// Looks up the settings for an ordinary control by its control type text rather than by
		/// internal name. The type goes through TrimSafe and ToLower before matching, so "Text
		/// Line" and "TEXT LINE" both reach the "text line" case. A type with no case, or any
		/// "(api)" type, yields an empty list rather than null.
		/// </summary>
		public static List<SurveyFieldControlArgs> GetCustomFieldControlArgs(Field field)
		{
			// Settings are returned in the order they are added here.
			var g = new List<SurveyFieldControlArgs>();

			// Case labels are all lowercase because the switch value is lowercased. A new case
			// must be written in lowercase or it can never match.
			switch (field.ControlType.TrimSafe().ToLower())
			{
				// The arguments run as key, label, ShowAsTypes editor kind, default as text, and
				// help text. List settings add their allowed choices as a final argument.
				case "text line":
					g.Add(new SurveyFieldControlArgs("MonoSpaced", "Mono Spaced", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "TODO"));
					g.Add(new SurveyFieldControlArgs("Bold", "Bold", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "TODO"));
					break;
				// Text blocks repeat both text-line settings and add TextWrappingOff and a
				// MaxLines number whose default is "-1".
				case "text block":
					g.Add(new SurveyFieldControlArgs("MonoSpaced", "Mono Spaced", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "TODO"));
					g.Add(new SurveyFieldControlArgs("Bold", "Bold", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "TODO"));
					g.Add(new SurveyFieldControlArgs("TextWrappingOff", "Text Wrapping Off", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "TODO"));
					g.Add(new SurveyFieldControlArgs("MaxLines", "MaxLines", SurveyFieldControlArgs.ShowAsTypes.Number, "-1", "TODO"));
					break;
				// Both date limits default to empty text and use the Text editor, not a
				// date-specific one.
				case "date picker":
					g.Add(new SurveyFieldControlArgs("MinDate", "Min Date", SurveyFieldControlArgs.ShowAsTypes.Text, "", "TODO"));
					g.Add(new SurveyFieldControlArgs("MaxDate", "Max Date", SurveyFieldControlArgs.ShowAsTypes.Text, "", "TODO"));
					break;
				// Hour limits default to "0" and "23". The interval setting's key is "HalfHour"
				// whichever value is chosen, so a consumer reads the key "HalfHour" to get Hour,
				// HalfHour or QuarterHour, with HalfHour as the default.
				case "time picker":
					g.Add(new SurveyFieldControlArgs("MinHour", "Min Hour", SurveyFieldControlArgs.ShowAsTypes.Number, "0", "TODO"));
					g.Add(new SurveyFieldControlArgs("MaxHour", "Max Hour", SurveyFieldControlArgs.ShowAsTypes.Number, "23", "TODO"));
					g.Add(new SurveyFieldControlArgs("HalfHour", "Interval", SurveyFieldControlArgs.ShowAsTypes.List, "HalfHour", "TODO", new List<string>() { "Hour", "HalfHour", "QuarterHour" }));
					break;
				// Date/time pickers take exactly the time picker's three settings, and none of the
				// date picker's MinDate or MaxDate.
				case "date/time picker":
					g.Add(new SurveyFieldControlArgs("MinHour", "Min Hour", SurveyFieldControlArgs.ShowAsTypes.Number, "0", "TODO"));
					g.Add(new SurveyFieldControlArgs("MaxHour", "Max Hour", SurveyFieldControlArgs.ShowAsTypes.Number, "23", "TODO"));
					g.Add(new SurveyFieldControlArgs("HalfHour", "Interval", SurveyFieldControlArgs.ShowAsTypes.List, "HalfHour", "TODO", new List<string>() { "Hour", "HalfHour", "QuarterHour" }));
					break;
				// Integer and decimal numbers get the same MinValue and MaxValue settings, both
				// with empty defaults.
				case "number integer":
					g.Add(new SurveyFieldControlArgs("MinValue", "Min Value", SurveyFieldControlArgs.ShowAsTypes.Number, "", "TODO"));
					g.Add(new SurveyFieldControlArgs("MaxValue", "Max Value", SurveyFieldControlArgs.ShowAsTypes.Number, "", "TODO"));

					break;
				// This case is identical to the integer case; the two labels are not combined, so
				// each can be changed on its own.
				case "number decimal":
					g.Add(new SurveyFieldControlArgs("MinValue", "Min Value", SurveyFieldControlArgs.ShowAsTypes.Number, "", "TODO"));
					g.Add(new SurveyFieldControlArgs("MaxValue", "Max Value", SurveyFieldControlArgs.ShowAsTypes.Number, "", "TODO"));
					break;
				// A star rating has a single setting, its maximum, which defaults to "5".
				case "star rating":
					g.Add(new SurveyFieldControlArgs("MaxValue", "Max Value", SurveyFieldControlArgs.ShowAsTypes.Number, "5", "TODO"));
					break;

				// The "(api)" types are matched but add nothing, so each returns the same empty
				// list as an unrecognised type.
				case "(api) password":
					break;
				case "(api) button":
					break;
				case "(api) fast text list":
					break;
				case "(api) settings table":
					break;
				case "(api) progress bar":
					break;
				case "(api) schedule a task":
					break;

			}

			return g;
		}

		/// <summary>
		/// Looks up the settings for a special control by exact, case-sensitive match of
		/// Field.InternalName against the constants above. Case labels must be constants, which is
		/// why those values are declared const. Header, Info, Line, Spacer, Attachment and
		/// SessionTokens have no case, so they, any unknown name and a null InternalName all give
		/// an empty list. Several cases share one block so one settings set serves a whole family
		/// of controls.
		/// </summary>
		public static List<SurveyFieldControlArgs> GetSpecialFieldControlArgs(Field field)
		{
			var g = new List<SurveyFieldControlArgs>();

			switch (field.InternalName)
			{
				case SurveySpecialFieldTypes.DeployUnitPicker:
					// Per the help text, a DeployUnit shows when its date falls between today plus
					// ShowFromTodayPlus days and today plus ShowToTodayPlus days. With the
					// defaults 0 and 60, one dated ten days ahead shows and one ninety days ahead
					// does not, while a negative first value reaches into the past.
					g.Add(new SurveyFieldControlArgs("ShowFromTodayPlus", "Show DUs starting from today plus X days", SurveyFieldControlArgs.ShowAsTypes.Number, "0", "The DeployUnit Start (or End) Date must be greater than or equal to, today + X Days. Negative numbers are supported to support DU's with a start date in the past."));
					g.Add(new SurveyFieldControlArgs("ShowToTodayPlus", "Show DUs ending before today plus X days", SurveyFieldControlArgs.ShowAsTypes.Number, "60", "The DeployUnit Start (or End) Date must be less than or equal to, today + X Days"));
					// Per its help, FilterOnEndDate switches the compared date from the
					// DeployUnit's StartDate, the default, to its EndDate.
					g.Add(new SurveyFieldControlArgs("FilterOnEndDate", "Use the End Date for 'today plus' ", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "When using the ShowFromTodayPlus filter above the default is to use the DU's StartDate. Use this option to use the DU's EndDate"));
					// MinFreeSlots defaults to "1", so per the help a DeployUnit needs at least
					// one free slot left to appear.
					g.Add(new SurveyFieldControlArgs("MinFreeSlots", "Min. free slots in DU", SurveyFieldControlArgs.ShowAsTypes.Number, "1", "The number of free slots that must be left in the DU for it to show in the dropdown"));
					// The default "dd MMM yyyy" is a .NET custom date format pattern giving a
					// two-digit day, an abbreviated month name and a four-digit year.
					g.Add(new SurveyFieldControlArgs("DateFormat", "Date display format", SurveyFieldControlArgs.ShowAsTypes.Text, "dd MMM yyyy", "Format how the Start/End dates are displayed in the dropdown"));
					g.Add(new SurveyFieldControlArgs("AllowMoveDU", "Allowed to leave current DU for another", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "If the User is already in the DeployUnit, allow them to change their DU to a new DU"));
					// SortBy's default "DeployUnit" is also the first of its three choices. The
					// help text spells out StartDateUp as ascending and StartDateDown as
					// descending.
					g.Add(new SurveyFieldControlArgs("SortBy", "Sort results by", SurveyFieldControlArgs.ShowAsTypes.List, "DeployUnit", "Sort the DU's displayed in the dropdown one of three ways. DeployUnit - Sort by the DeployUnit Name (default). StartDateUp - Sort by the StartDate ascending. StartDateDown - Sort by the StartDate descending.", new List<string>() { "DeployUnit", "StartDateUp", "StartDateDown" }));
					// The help example is written with escaped quotes and doubled backslashes in
					// source, so it reads with single backslashes in the path.
					g.Add(new SurveyFieldControlArgs("FilterByBlueprint", "Filter by Blueprint", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Filter the DeployUnits shown to only those in this Blueprint Path. e.g.  \"FilterByBlueprint: Migrations \\Department\\IT\\Jan-Feb Migrations\""));
					break;
				case SurveySpecialFieldTypes.Blueprints:
					// FolderId defaults to "0" and FolderPath to empty. Per the help, leaving the
					// folder unset shows the whole Blueprint tree.
					g.Add(new SurveyFieldControlArgs("FolderId", "Blueprint Folder Id", SurveyFieldControlArgs.ShowAsTypes.Number, "0", "The FolderId in Blueprint tree to start displaying from. If no Folder Id is provided then the whole Blueprint tree will be shown in the dropdown."));
					g.Add(new SurveyFieldControlArgs("FolderPath", "Blueprint Folder Path", SurveyFieldControlArgs.ShowAsTypes.Text, "", "The Folder Path in Blueprint tree to start displaying from. If no Folder Id is provided then the whole Blueprint tree will be shown in the dropdown."));
					// Per its help text, CanSelectNone cannot be combined with the field's
					// Required option.
					g.Add(new SurveyFieldControlArgs("CanSelectNone", "Add 'Select None' Option", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "Add 'Select None' option to the Blueprint list, allowing a User to change their current Blueprint to None. Note this can not be used with the 'Required' option."));
					// ShowAs defaults to "Path" here but to "Name" for BlueprintList, and in both
					// the default is listed first among the choices.
					g.Add(new SurveyFieldControlArgs("ShowAs", "Show Blueprints As", SurveyFieldControlArgs.ShowAsTypes.List, "Path", "Show the Blueprints in the dropdown as just their Name or their Name and Path", new List<string>() { "Path", "Name" }));
					// OnChange defaults to "Move", which per the help removes the user from the
					// previous Blueprint, while "Add" leaves it.
					g.Add(new SurveyFieldControlArgs("OnChange", "When Blueprint is Changed", SurveyFieldControlArgs.ShowAsTypes.List, "Move", "When the User selects a Blueprint they can be either Added or Moved to the new Blueprint. Moved removed them from their Previous Blueprint, Added makes no changes", new List<string>() { "Move", "Add" }));
					break;
				case SurveySpecialFieldTypes.BlueprintList:
					g.Add(new SurveyFieldControlArgs("FolderId", "Start Blueprints at Folder Id", SurveyFieldControlArgs.ShowAsTypes.Number, "0", "The FolderId in Blueprint tree to start displaying from. If no Folder Id is provided then the whole Blueprint tree will be shown in the dropdown."));
					// This control's ShowAs choices list Name first, matching its "Name" default.
					g.Add(new SurveyFieldControlArgs("ShowAs", "Show Blueprints As", SurveyFieldControlArgs.ShowAsTypes.List, "Name", "Toggles between the full Blueprint Path / Blueprint Name", new List<string>() { "Name", "Path" }));
					break;

				case SurveySpecialFieldTypes.NoteList:
					// ShowPrivateNotes defaults to "false", so per the help only public notes show
					// unless it is set.
					g.Add(new SurveyFieldControlArgs("ShowPrivateNotes", "Show Private Notes", SurveyFieldControlArgs.ShowAsTypes.Bool, "false", "Setting to true will force Public and Private notes to show on the Survey"));
					// MaxHeight defaults to "300" pixels, and the help text gives -1 as the value
					// that removes the scroll bar.
					g.Add(new SurveyFieldControlArgs("MaxHeight", "Max Height before scroll bar", SurveyFieldControlArgs.ShowAsTypes.Number, "300", "The number of pixels in height before a scroll bar is shown. Default is 300 which shows approximately two notes. Setting the value to -1 will remove the scroll bar altogether."));
					break;
				case SurveySpecialFieldTypes.ScriptButton:
					// ScriptId uses the ScriptButtonPicker editor rather than a plain number, with
					// "0" as its default.
					g.Add(new SurveyFieldControlArgs("ScriptId", "Script Id to Run", SurveyFieldControlArgs.ShowAsTypes.ScriptButtonPicker, "0", "Script Id to execute. The script will be passed the Instance Id of the active page."));
					g.Add(new SurveyFieldControlArgs("Style", "Button Style", SurveyFieldControlArgs.ShowAsTypes.Text, "btn btn-primary", "Sets the button style, default is \"btn btn-primary\""));
					// SessionToken names a SessionTokens control on the same page whose Ids are
					// passed to the script alongside Args1 to Args3.
					g.Add(new SurveyFieldControlArgs("SessionToken", "Session Token", SurveyFieldControlArgs.ShowAsTypes.Text, "", "A list of Ids from a Session Token held on this page will be passed into the Script. Use the FieldId or InternalName of the Session Token control."));
					g.Add(new SurveyFieldControlArgs("Args1", "Args1", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args1"));
					g.Add(new SurveyFieldControlArgs("Args2", "Args2", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args2"));
					g.Add(new SurveyFieldControlArgs("Args3", "Args3", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args3"));
					break;

				case SurveySpecialFieldTypes.DataminingReport:
					// ReportId uses the DmrPicker editor and ReportInternalName plain text. Both
					// identify the report to run.
					g.Add(new SurveyFieldControlArgs("ReportId", "Report Id of Report to run", SurveyFieldControlArgs.ShowAsTypes.DmrPicker, "0", "The Id of the Datamining Report to run."));
					g.Add(new SurveyFieldControlArgs("ReportInternalName", "Internal name of Report to run", SurveyFieldControlArgs.ShowAsTypes.Text, "", "he internal name of the Datamining Report to run"));
					// Per the help, a custom Filter is combined with AND with any filter the
					// report already applies, and its keywords are processed before the report
					// runs.
					g.Add(new SurveyFieldControlArgs("Filter", "Custom filter", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Allows a custom filter to be passed to the DMR. This is the same type of filter as you would set in the Filter Expressions area of the DMR builder. Filters can contain keywords that are processed before running the DMR. Note, by default a custom filter is AND'ed with any existing filter a DMR might have applied."));
					// Scope offers Self, DMR and All with an empty default. The Bool settings
					// AsJsTable and AsJsFilterRow also default to empty text, and the filter row's
					// help says it requires the search, sort and page option.
					g.Add(new SurveyFieldControlArgs("Scope", "DMR Scope", SurveyFieldControlArgs.ShowAsTypes.List, "", "Scopes determine what items are in scope to show on the report.", new List<string>() { "Self", "DMR", "All" }));
					g.Add(new SurveyFieldControlArgs("SessionToken", "Session Tokens", SurveyFieldControlArgs.ShowAsTypes.Text, "", "A list of Ids from a Session Token held on this page will be passed into the DMR. Use the FieldId or InternalName of the Session Token control"));
					// Per its help, Columns can only narrow the report's existing columns and
					// cannot add new ones.
					g.Add(new SurveyFieldControlArgs("Columns", "Report Columns (optional)", SurveyFieldControlArgs.ShowAsTypes.Text, "", "A list of Columns from the Datamining Report to display. This can not add columns are not already a part of the DMR."));
					g.Add(new SurveyFieldControlArgs("AsJsTable", "Add Search, Sort and Page", SurveyFieldControlArgs.ShowAsTypes.Bool, "", "Converts raw html to JavaScript table with search and sort."));
					g.Add(new SurveyFieldControlArgs("AsJsFilterRow", "Add Filter Row", SurveyFieldControlArgs.ShowAsTypes.Bool, "", "Adds a filter row that allows you to search a column, required 'Add Search, Sort and Page' to be enabled."));
					g.Add(new SurveyFieldControlArgs("TableStyle", "Table Style (optional)", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Bootstrap html style to inject into the style tag of html table"));
					break;
				case SurveySpecialFieldTypes.PdfViewer:
					g.Add(new SurveyFieldControlArgs("PdfResourceId", "Resource Id of PDF to load", SurveyFieldControlArgs.ShowAsTypes.Number, "0", "Resource Id of PDF to load"));
					g.Add(new SurveyFieldControlArgs("Height", "Window height of the PDF Viewer", SurveyFieldControlArgs.ShowAsTypes.Number, "1200", "Window height of the PDF Viewer"));
					break;

				// The five link-table view controls share this one block, so a change here affects
				// every LinkTable control.
				case SurveySpecialFieldTypes.LinkApplications:
				case SurveySpecialFieldTypes.LinkMailboxes:
				case SurveySpecialFieldTypes.LinkBespoke:
				case SurveySpecialFieldTypes.LinkDevices:
				case SurveySpecialFieldTypes.LinkUserMigrations:
					// AllowRemove and CascadeRemove default to "True" with a capital letter, while
					// CustomButtonSpinner defaults to lowercase "true". Defaults are kept as text
					// exactly as written.
					g.Add(new SurveyFieldControlArgs("AllowRemove", "Show 'Keep' Checkbox", SurveyFieldControlArgs.ShowAsTypes.Bool, "True", "When displaying the list of e.g. Apps for a User or Devices for a User a checkbox titled 'Keep' is displayed next to the listed item. This allows users to untick that item and have it removed from their profile."));
					g.Add(new SurveyFieldControlArgs("KeepLabel", "Rename 'Keep' Checkbox", SurveyFieldControlArgs.ShowAsTypes.Text, "Keep", "The name of the column holding the checkbox to 'Keep' items."));
					// Per the help, CascadeRemove rejects every link of an item: rejecting one app
					// rejects it on each device it is linked to, and rejecting a device rejects
					// the apps linked to it.
					g.Add(new SurveyFieldControlArgs("CascadeRemove", "Cascade Remove", SurveyFieldControlArgs.ShowAsTypes.Bool, "True", "Rejects all links for this item. e.g. If rejecting 'Adobe Reader 7', it will reject all links 'Adobe Reader 7' if present on more than one device. However, if a user rejects a device it would reject all apps linked to that device."));
					g.Add(new SurveyFieldControlArgs("Columns", "Columns", SurveyFieldControlArgs.ShowAsTypes.Text, "", "List of columns to show in the links table. Uses internal default if none specified."));
					// Per the help, a sort column must appear in either Columns or Filter.
					g.Add(new SurveyFieldControlArgs("SortBy", "Sort By", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Sorts the list by a column, e.g. \r\n\"SortBy: AppVendor, AppName, AppVersion;\"\r\nNote: The columns that are being used in the Sort must be in either the selected Columns list or the Filter list."));
					g.Add(new SurveyFieldControlArgs("Style", "Style", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Override the default bootstrap style applied to the table."));
					// These help strings use literal "\r\n" line breaks, whereas the ShowHide and
					// CascadingDropdown help texts are built with Environment.NewLine.
					g.Add(new SurveyFieldControlArgs("Filter", "Filter", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Filters the table of items shown on the survey.\r\nAll the field names found on the 'Grid Config' page of the item's admin tab can be used\r\nUse the 'Internal Name' value \r\ne.g. AppVendor,  ProcessStatus\r\nSupports \r\nAnd \r\nOr \r\n=\r\n<>\r\n'Like' with '%' as wildcards\r\n'IN (1, 2, 3)'  e.g. ProcessId IN (7, 3, 6)\r\nGrouping by brackets"));
					// DetailFormId uses the SurveyPicker editor and CustomButtonScriptId the
					// ScriptButtonPicker. Both default to empty rather than "0".
					g.Add(new SurveyFieldControlArgs("DetailFormId", "Info Form Id", SurveyFieldControlArgs.ShowAsTypes.SurveyPicker, "", "Adds a linkable link to the Id column that opens a new tab with the item Details. Enter the Portal Form (Survey) Id to use to display these details."));
					g.Add(new SurveyFieldControlArgs("CustomButtonScriptId", "Custom Button Script Id", SurveyFieldControlArgs.ShowAsTypes.ScriptButtonPicker, "", "A Custom button is available to hook into and will be displayed next to the listed items. This allows custom functionality such as allowing a user to select a specific device and have that flagged as their main device for migration. Specify the Id of the PowerShell Script to call."));
					g.Add(new SurveyFieldControlArgs("CustomButtonStyle", "Button Style", SurveyFieldControlArgs.ShowAsTypes.Text, "btn btn-primary btn-xs", "Bootstrap html style to inject into the style tag of the button"));
					g.Add(new SurveyFieldControlArgs("CustomButtonSpinner", "Show Button Spinner", SurveyFieldControlArgs.ShowAsTypes.Bool, "true", "This Button spinner icon when clicked while page is reloading"));
					g.Add(new SurveyFieldControlArgs("CustomButtonArgs1", "Args1", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args1"));
					g.Add(new SurveyFieldControlArgs("CustomButtonArgs2", "Args2", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args2"));
					g.Add(new SurveyFieldControlArgs("CustomButtonArgs3", "Args3", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args3"));
					break;
				// Defect and task association tables reuse most link-table settings, but drop
				// KeepLabel, CascadeRemove and DetailFormId.
				case SurveySpecialFieldTypes.LinkTasks:
				case SurveySpecialFieldTypes.LinkDefects:
					g.Add(new SurveyFieldControlArgs("AllowRemove", "Show 'Keep' Checkbox", SurveyFieldControlArgs.ShowAsTypes.Bool, "True", "When displaying the list of e.g. Apps for a User or Devices for a User a checkbox titled 'Keep' is displayed next to the listed item. This allows users to untick that item and have it removed from their profile."));
					g.Add(new SurveyFieldControlArgs("Columns", "Columns", SurveyFieldControlArgs.ShowAsTypes.Text, "", "List of columns to show in the links table. Uses internal default if none specified."));
					g.Add(new SurveyFieldControlArgs("SortBy", "Sort By", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Sorts the list by a column, e.g. \r\n\"SortBy: AppVendor, AppName, AppVersion;\"\r\nNote: The columns that are being used in the Sort must be in either the selected Columns list or the Filter list."));
					g.Add(new SurveyFieldControlArgs("Style", "Style", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Override the default bootstrap style applied to the table."));
					g.Add(new SurveyFieldControlArgs("Filter", "Filter", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Filters the table of items shown on the survey.\r\nAll the field names found on the 'Grid Config' page of the item's admin tab can be used\r\nUse the 'Internal Name' value \r\ne.g. AppVendor,  ProcessStatus\r\nSupports \r\nAnd \r\nOr \r\n=\r\n<>\r\n'Like' with '%' as wildcards\r\n'IN (1, 2, 3)'  e.g. ProcessId IN (7, 3, 6)\r\nGrouping by brackets"));
					g.Add(new SurveyFieldControlArgs("CustomButtonScriptId", "Custom Button Script Id", SurveyFieldControlArgs.ShowAsTypes.ScriptButtonPicker, "", "A Custom button is available to hook into and will be displayed next to the listed items. This allows custom functionality such as allowing a user to select a specific device and have that flagged as their main device for migration. Specify the Id of the PowerShell Script to call."));
					// CustomButtonLabel exists only in this block and defaults to "My Button".
					g.Add(new SurveyFieldControlArgs("CustomButtonLabel", "Button Label", SurveyFieldControlArgs.ShowAsTypes.Text, "My Button", "Label to display on the button"));
					// The association button style defaults to "btn btn-primary btn-sm", where the
					// link-table block above uses "btn btn-primary btn-xs".
					g.Add(new SurveyFieldControlArgs("CustomButtonStyle", "Button Style", SurveyFieldControlArgs.ShowAsTypes.Text, "btn btn-primary btn-sm", "Bootstrap html style to inject into the style tag of the button"));
					g.Add(new SurveyFieldControlArgs("CustomButtonSpinner", "Show Button Spinner", SurveyFieldControlArgs.ShowAsTypes.Bool, "true", "This Button spinner icon when clicked while page is reloading"));
					g.Add(new SurveyFieldControlArgs("CustomButtonArgs1", "Args1", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args1"));
					g.Add(new SurveyFieldControlArgs("CustomButtonArgs2", "Args2", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args2"));
					g.Add(new SurveyFieldControlArgs("CustomButtonArgs3", "Args3", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Value to pass to the script as Args3"));
					break;

				// All seven add searchers, both the add-link and the add-association kinds, share
				// these four button and session-token settings.
				case SurveySpecialFieldTypes.AddLinkTask:
				case SurveySpecialFieldTypes.AddLinkApplications:
				case SurveySpecialFieldTypes.AddLinkBespoke:
				case SurveySpecialFieldTypes.AddLinkDevices:
				case SurveySpecialFieldTypes.AddLinkMailboxes:
				case SurveySpecialFieldTypes.AddLinkUserMigrations:
				case SurveySpecialFieldTypes.AddLinkDefect:
					// The three button defaults equal the values quoted in their help text, so the
					// two must be changed together to stay in step.
					g.Add(new SurveyFieldControlArgs("ButtonLabel", "Button Label", SurveyFieldControlArgs.ShowAsTypes.Text, "Add", "Sets the button label, default is \"Add\""));
					g.Add(new SurveyFieldControlArgs("ButtonStyle", "Button Style", SurveyFieldControlArgs.ShowAsTypes.Text, "btn btn-primary", "Sets the button style, default is \"btn btn-primary\""));
					g.Add(new SurveyFieldControlArgs("ButtonColumn", "Button Column", SurveyFieldControlArgs.ShowAsTypes.Text, "col-md-auto", "Sets the button column position, default is \"col-md-auto\""));
					// Per the help, SessionToken names the SessionTokens control, by FieldId or
					// InternalName, that receives the items the user picks.
					g.Add(new SurveyFieldControlArgs("SessionToken", "Session Tokens", SurveyFieldControlArgs.ShowAsTypes.Text, "", "Add the items selected by the user in this picker to a session token on the page. The session token can then be passed to Scripts or DMRs. Specify the FieldId or InternalName of the Session Token control."));
					break;

				case SurveySpecialFieldTypes.ShowHide:
					// Per the help, FieldIds lists the fields shown while the box is ticked and
					// hidden while it is not.
					g.Add(new SurveyFieldControlArgs("FieldIds", "Field Ids", SurveyFieldControlArgs.ShowAsTypes.Text, "", "List the field ids to show if this check box is ticked. If it is not ticked then these field Ids will be hidden."));
					// MultiIds uses the multi-line TextBlock editor. Per its help, each line reads
					// "OptionText = id, id" with no trailing semicolon, so "Yes = 1001, 1002" ties
					// the Yes option to fields 1001 and 1002.
					g.Add(new SurveyFieldControlArgs("MultiIds", "Multi Ids", SurveyFieldControlArgs.ShowAsTypes.TextBlock, "", $"For dropdowns or radio buttons, enter each option on a new line in the format 'OptionText = FieldID1, FieldID2' (comma-separated). Note: Do not add a ';' at the end of each line.{Environment.NewLine}Example: {Environment.NewLine}Yes = 1001, 1002{Environment.NewLine}No = 1003, 1004{Environment.NewLine}Maybe = 1005, 1006"));
					break;
				case SurveySpecialFieldTypes.CascadingDropdown:
					// Per the help, the parent dropdown fills ParentValues with a comma-delimited
					// list and leaves CascadeFrom blank, while a child leaves ParentValues blank.
					g.Add(new SurveyFieldControlArgs("ParentValues", "Parent Values", SurveyFieldControlArgs.ShowAsTypes.Text, "", $"A comma delimited list of values to display in the Parent Dropdown (i.e. 1st Dropdown).{Environment.NewLine}Leave blank if this is not the parent.{Environment.NewLine}e.g. Dell, HP, Acer"));
					// A child sets CascadeFrom to the parent's field Id or name, which links the
					// dropdowns into a chain.
					g.Add(new SurveyFieldControlArgs("CascadeFrom", "Cascade From", SurveyFieldControlArgs.ShowAsTypes.Text, "", "The Portal Field Id/Name of parent Cascading Dropdown. Leave blank if this is the parent."));
					// Per the help, ChildValues maps each parent value to its options one line at
					// a time, so a line "A = x, y" offers x and y when A is chosen in the parent.
					g.Add(new SurveyFieldControlArgs("ChildValues", "Cascade Values", SurveyFieldControlArgs.ShowAsTypes.TextBlock, "", $"For child dropdowns, enter each parent option on a new line in the format 'ParentValue = ChildOpt1, ChildOpt2' (comma-separated). Note: Do not add a ';' at the end of each line.{Environment.NewLine}Example: {Environment.NewLine}Dell = Inspiron 15 Laptop,XPS 14 Laptop{Environment.NewLine}Acer = Chromebook 315, Chromebook 317{Environment.NewLine}HP = Envy 16, Pavilion SE 14 , Dragonfly Pro Chromebook"));
					break;
			}

			return g;
		}

	}
}
