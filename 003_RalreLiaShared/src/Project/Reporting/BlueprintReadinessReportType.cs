/*
 * Lists readiness report scopes, numbered from 1, so 0 matches no member.
 */
namespace RalreLia.Shared.Project.Reporting
{
    public enum BlueprintReadinessReportType
    {
        Exact =1,
        Sub1Level = 2,
        SubAllLevels = 3

    }
}
