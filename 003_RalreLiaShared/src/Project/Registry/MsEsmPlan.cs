namespace RalreLia.Shared.Project.Registry
{
    /// <summary>
    /// A service plan of a module that a button can run.
    /// </summary>
    public class MsEsmPlan
    {
        public int PlanId { get; set; }
        public int ModuleId { get; set; }
        public string PlanName { get; set; }
    }
}
