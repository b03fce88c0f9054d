/*
 * Folder kinds take implicit values 0 to 17 in declared order, so inserting a member renumbers
 * every later one.
 */
namespace RalreLia.Shared.Enum
{
	public enum FolderType
	{
		Automation,
		PsModule,
		Logs,
		Attachments,
		EmailAttachments,
		Imports,
		Backups,
		Reports,
		ProjectScripts,
		AutomationScripts,
		HostProject,
		EmailTemplates,
		ExtensionTemplates,
		DashboardTemplates,
		GlobalDataminingReports,
		ProjectDataminingReports,
		Updates,
		Base
	}
}
