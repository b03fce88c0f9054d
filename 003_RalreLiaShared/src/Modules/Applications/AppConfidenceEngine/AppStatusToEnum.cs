namespace RalreLia.Shared.Modules.Applications.AppConfidenceEngine
{
    /// <summary>
    /// The status the confidence engine recommends an application move to.
    /// </summary>
    public enum AppStatusToEnum
    {
        NotSet = 0,
        Accepted = 1,
        Rejected = 2,
        Superseded = 3
    }
}
