/*
 * Gives the UserMigrations module its filter, CRUD and link helpers on top of the shared
 * ModuleBase helpers. All of them are built from the ApiClient and module type that the base
 * constructor set.
 */
using RalreLia.Api.Interfaces;
using RalreLia.Api.Modules.Shared;
using RalreLia.Api.Modules.Specific;
using RalreLia.Shared.Enum;

namespace RalreLia.Api.Modules;

public class UserMigrations : ModuleBase, IApiLinks
{
    private const string ApiModuleName = "UserMigrations";

    public UserMigrations(ApiClient apiClient)
        : base(ModuleType.UserMigrations, apiClient)
    {
        // Links takes the inherited ModuleType, which holds UserMigrations once the base
        // constructor has run.
        Links = new Links(ModuleType, ApiClient);
        Filters = new UserMigrationFilters(ApiClient);
        Crud = new UserMigrationCrud(ApiModuleName, ApiClient);
    }

    #region public properties

    public UserMigrationFilters Filters { get; set; }

    public UserMigrationCrud Crud { get; set; }

    public Links Links { get; set; }

    #endregion

}
