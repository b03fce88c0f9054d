/*
 * Gives the Devices module its filter, CRUD and link helpers on top of the shared helpers from
 * ModuleBase. All of them use the same ApiClient and the Devices module type.
 */
using RalreLia.Api.Interfaces;
using RalreLia.Api.Modules.Shared;
using RalreLia.Api.Modules.Specific;
using RalreLia.Shared.Enum;

namespace RalreLia.Api.Modules;

public class Devices : ModuleBase, IApiLinks
{
    private const string ApiModuleName = "Devices";

    public Devices(ApiClient apiClient)
        : base(ModuleType.Devices, apiClient)
    {
        // Links uses the ModuleType that the base constructor has already set, so it must be built
        // after base construction, which the constructor order guarantees.
        Links = new Links(ModuleType, ApiClient);
        Filters = new DeviceFilters(ApiClient);
        Crud = new DeviceCrud(ApiModuleName, ApiClient);

    }

    #region public properties

    public DeviceFilters Filters { get; set; }

    public DeviceCrud Crud { get; set; }

    public Links Links { get; set; }

    #endregion


}
