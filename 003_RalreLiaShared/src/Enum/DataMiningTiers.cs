/*
 * Data-mining tiers whose numbers match ModuleType for the same names. Emails shares 57 with
 * ModuleType.EmailReport, and Invalid is -1.
 */
namespace RalreLia.Shared.Enum
{
	public enum DataMiningTiers
	{
		Invalid = -1,
		RalreLia = 0,
		Applications = 1,
		UserMigrations = 2,
		Devices = 3,
		Mailboxes = 4,
		BespokeModule = 5,
		DeploymentUnits = 6,
		Defects = 8,
		Contacts = 12,
		TestSignOffs = 13,
		Tasks = 14,
		Surveys = 15,
		Emails = 57,
		Dependencies = 52,
		Attachments = 54,
		SelfSchedule = 55,
	}
}
