namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// One project the signed-in user belongs to.
    /// </summary>
    public class ProjectMembership
    {
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
    }
}
