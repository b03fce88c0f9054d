/*
 * Shared constants: date format patterns, Razor view paths, a set of property names, and two SQL
 * queries that read non-internal script registry rows and each script's recent run history.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Enum
{
    public static class StaticStrings
    {
        /// <summary>
        /// Uses dots instead of colons in the time and ends with an underscore, so the timestamp
        /// can prefix a file name; MakeSafeFilename would replace colons with underscores.
        /// </summary>
        public static string AttachmentsDateFormat = "yyyy-MM-dd HH.mm.ss.fff_";
        public static string UniversalDateFormat = "yyyy-MM-dd HH:mm:ss";
        public static string StatusCodePage = "~/Views/StatusCode/Index.cshtml";
        public static string ModelStatePage = "~/Views/StatusCode/ModelState.cshtml";
        public static string ErrorPage = "~/Views/Shared/Error.cshtml";
        /// <summary>
        /// Membership checks are case-sensitive, since the set uses the default string comparer.
        /// </summary>
        public static readonly HashSet<string> MultiProjectOnlyProps = new() { "Process", "SubProcess", "ProcessStatus", "EnteredProcessOn", "AssignedTo", "DelegateTo1", "DelegateTo2", "DeployUnitId", "DeployUnit", "DuShortLocation", "DeployUnitStartDate", "DeployUnitSlotStart", "DeployUnitSlotEnd", "SelfScheduleIsLocked", "AllowExpiredSelfSchedule", "IsSchedulingException", "IsArchived", "IsDeleted", "IsLocked", "PreventNewLinks", "ContactList", "BlueprintList", "DependenciesList", "DefectList", "AttachmentList", "TaskList", "CustomFieldsPanel" };
        /// <summary>
        /// Returns the registry columns, except that RunAsUserId, LastModifiedById and RandomKey
        /// are replaced by constants, and skips rows whose Category starts with 'Internal'.
        /// </summary>
        public static string SqlGetScriptsForCoreLogs = @"
                SELECT [ScriptId], [ProjectId], [ModuleId], [IsEnabled], [Name], [Description], [Category], [ScriptPath], [ScriptText], 
		                [ScriptArgs1], [ScriptArgs2], [ScriptArgs3], [Priority], CAST(0x0 AS UNIQUEIDENTIFIER) [RunAsUserId], 
		                [GrantRoleGroup1Id], [GrantRoleGroup2Id], [GrantRoleGroup3Id], [Schedule1Id], [Schedule2Id], [Schedule3Id], 
		                [LastModifiedDate], CAST(0x0 AS UNIQUEIDENTIFIER) [LastModifiedById], [InternalName], [EventTriggerId], 
		                [SubEventTriggerId], [LogArgs], [PermitGetUrlExec], '' [RandomKey]
                FROM [dbo].[Registry_Script]
                WHERE Category NOT LIKE 'Internal%'";
        /// <summary>
        /// ROW_NUMBER restarts for each ScriptId and counts from the newest StartTime, so the outer
        /// filter keeps at most the ten latest runs per script; the id and user columns are filled
        /// with constants.
        /// </summary>
        public static string SqlGetScriptHistoryForCoreLogs = @"
                WITH RunHistory AS (
                  SELECT
                    s.[ScriptId] ,[ScriptName] ,[StartTime] ,[EndTime] ,[Success] ,[ErrorMessage],
                    ROW_NUMBER() OVER (PARTITION BY h.[ScriptId] ORDER BY [StartTime] DESC) AS RowNum
                  FROM
                    [dbo].[Registry_Script] s  
	                  INNER JOIN [dbo].[History-ScriptsRanView] h on s.ScriptId = h.ScriptId
	                WHERE s.Category NOT LIKE 'Internal%'
                )

                SELECT 0 [ScriptHistoryId],0 [ProjectId], [ScriptId], [ScriptName], [Success], 
		                [StartTime], [EndTime], '' [Source], CAST(0x0 AS UNIQUEIDENTIFIER) [RanByUserId], 
		                '' [RanByUser], CAST(0x0 AS UNIQUEIDENTIFIER) [RanAsUserId], '' [RanAsUser], [ErrorMessage] 
                FROM RunHistory
                WHERE RowNum <= 10;
                ";
    }
}
