using RalreLia.Api.Interfaces;
using RalreLia.Shared.Enum;
using RalreLia.Api.Modules.Shared;
using RalreLia.Api.Modules.Specific;

namespace RalreLia.Api.Modules;

/// <summary>
/// Links to the Bespoke module
/// </summary>
public class Bespoke : ModuleBase, IApiLinks
{
    /// <summary>
    /// Route segment passed to the CRUD helper.
    /// </summary>
    private const string ApiModuleName = "Bespoke";

    /// <summary>
    /// Access to Bespoke Filters
    /// </summary>
    public BespokeFilters Filters { get; set; }

    public BespokeCrud Crud { get; set; }

  

    /// <summary>
    /// Access the Bespoke Links
    /// </summary>
    public Links Links { get; set; }

    /// <summary>
    /// Create a new Bespoke instance for API binding
    /// </summary>
    /// <param name="apiClient">API Authentication parameters</param>
    public Bespoke(ApiClient apiClient) : base(ModuleType.BespokeModule, apiClient)
    {
        // Uses the constructor argument directly; the base class is given the same client.
        Links = new Links(ModuleType, apiClient);
        Filters = new BespokeFilters(apiClient);
        Crud = new BespokeCrud(ApiModuleName, apiClient);
    }
}
