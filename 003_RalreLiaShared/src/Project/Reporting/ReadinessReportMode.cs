/*
 * Lists readiness report modes, with Links as the default value 0.
 */
namespace RalreLia.Shared.Project.Reporting
{
    public enum ReadinessReportMode
    {
        Links = 0,
        IsReady = 1,
        ReadyCount = 2,

    }
}
