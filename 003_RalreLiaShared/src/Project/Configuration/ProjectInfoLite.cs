/*
 * Pairs a project's id and name with a Success flag and Message.
 */
namespace RalreLia.Shared.Project.Configuration;

public class ProjectInfoLite
{
    public int ProjectId { get; set; }
    public string ProjectName { get; set; }
    public bool Success { get; set; }
    public string Message { get; set; }
}
