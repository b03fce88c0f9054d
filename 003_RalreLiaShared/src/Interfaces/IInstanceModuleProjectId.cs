/*
 * Groups an item's own Id with its instance, module and project ids and a Title, all settable.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface IInstanceModuleProjectId
    {
        public int Id { get; set; }
        public int InstanceId { get; set; }
        public int ModuleId { get; set; }
        public int ProjectId { get; set; }
        public string Title { get; set; }
    }
}
