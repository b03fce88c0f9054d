/*
 * Gives the Tasks module its filter and CRUD helpers on top of the shared ModuleBase helpers.
 * Unlike some other modules, it exposes no Links helper.
 */
using RalreLia.Api.Modules.Specific;
using RalreLia.Shared.Enum;

namespace RalreLia.Api.Modules;

public class Tasks : ModuleBase
{
    private const string ApiModuleName = "Tasks";
    public Tasks(ApiClient apiClient)
        : base(ModuleType.Tasks, apiClient)
    {
        Filters = new TasksFilters(ApiClient);
        Crud = new TasksCrud(ApiModuleName, ApiClient);
    }

    #region public properties

    public TasksFilters Filters { get; set; }

    public TasksCrud Crud { get; set; }

    #endregion

}
