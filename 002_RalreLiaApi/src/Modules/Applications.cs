using RalreLia.Api.Interfaces;
using RalreLia.Shared.Enum;
using RalreLia.Api.Modules.Shared;
using RalreLia.Api.Modules.Specific;

namespace RalreLia.Api.Modules;

/// <summary>
/// Links to the Applications module
/// </summary>
public class Applications : ModuleBase, IApiLinks
{
    /// <summary>
    /// Route segment passed to the CRUD and rationalisation helpers.
    /// </summary>
    private const string ApiModuleName = "Applications";

    public ApplicationFilters Filters { get; set; }

 

    public ApplicationCrud Crud { get; set; }

  

    public ApplicationRationalisation Rationalisation { get; set; }

    /// <summary>
    /// Access the Applications Links
    /// </summary>
    public Links Links { get; set; }

    /// <summary>
    /// Create a new Applications instance for API binding
    /// </summary>
    /// <param name="apiClient">API Authentication parameters</param>
    public Applications(ApiClient apiClient) : base(ModuleType.Applications, apiClient)
    {
        // Links and Filters are built from the module type, the other helpers from the route name.
        Links = new Links(ModuleType, ApiClient);
        Filters = new ApplicationFilters(ApiClient);
        Crud = new ApplicationCrud(ApiModuleName, ApiClient);
        Rationalisation = new ApplicationRationalisation(ApiModuleName, ApiClient);
    }
}
