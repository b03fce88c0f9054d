using System;

namespace RalreLia.Shared.Enum
{
	/// <summary>
	/// For RalreLia through Blueprints the bit is 1 &lt;&lt; ModuleType value. From Contacts (12
	/// there, 2048 here) that pattern no longer holds.
	/// </summary>
	[Flags]
	public enum ModuleTypeFlags
	{
		None = 0,
		RalreLia = 1,
		Applications = 2,
		UserMigrations = 4,
		Devices = 8,
		Mailboxes = 16,
		BespokeModule = 32,
		DeploymentUnits = 64,
		Dashboard = 128,
		Defects = 256,
		CustomForms = 512,
		Blueprints = 1024,
		Contacts = 2048,
		Testing = 4096,
		Tasks = 8192,
		Surveys = 16384
	}
}
