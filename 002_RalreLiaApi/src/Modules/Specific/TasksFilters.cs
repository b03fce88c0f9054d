/*
 * Binds the shared filter client to the Tasks module with TasksList rows and adds no members.
 */
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Tasks;

namespace RalreLia.Api.Modules.Specific
{
    public class TasksFilters : Filters<TasksList>
    {
        public TasksFilters(ApiClient apiClient) : base(ModuleType.Tasks, apiClient)
        {
        }
    }
}
