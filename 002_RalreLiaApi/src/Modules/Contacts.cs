using RalreLia.Shared.Modules.Contacts;
using RalreLia.Api.Modules.Shared;
using RalreLia.Api.Modules.Specific;
using RalreLia.Shared.Enum;

namespace RalreLia.Api.Modules;

/// <summary>
/// Contacts module
/// </summary>
public class Contacts : ModuleBase
{
    private const string ApiModuleName = "Contacts";

    /// <summary>
    /// Access the Contacts Filters
    /// </summary>
    public Filters<ContactsList> Filters { get; set; }

    /// <summary>
    /// Access Contact/Stakeholder CRUD
    /// </summary>
    public ContactCrud Crud { get; set; }

    /// <summary>
    /// Create a new Contacts instance for API binding
    /// </summary>
    /// <param name="apiClient">API Authentication parameters</param>
    public Contacts(ApiClient apiClient) : base(ModuleType.Contacts, apiClient)
    {
        // Contacts uses the generic filter helper keyed by module type rather than a
        // module-specific filter class.
        Filters = new Filters<ContactsList>(ModuleType, ApiClient);
        Crud = new ContactCrud(ApiModuleName, ApiClient);
    }
}
