/*
 * Module identifiers with fixed numbers that skip 11, 16 to 49 and 53. They are not declared in
 * numeric order, e.g. Surveys 15 precedes TestSignOffs 13.
 */
namespace RalreLia.Shared.Enum
{
	public enum ModuleType
	{
		Invalid = -1,
		RalreLia = 0,
		Applications = 1,
		UserMigrations = 2,
		Devices = 3,
		Mailboxes = 4,
		BespokeModule = 5,
		DeploymentUnits = 6,
		Dashboard = 7,
		Defects = 8,
		CustomForms = 9,
		Blueprints = 10,
		Contacts = 12,
		Surveys = 15,
		TestSignOffs = 13,
		Tasks = 14,
		ImportData = 50,
		EmailQueue = 51,
		Dependencies = 52,
		Attachments = 54,
		SelfSchedule = 55,
		SlotSchedule = 56,
		EmailReport = 57,
	}
}
