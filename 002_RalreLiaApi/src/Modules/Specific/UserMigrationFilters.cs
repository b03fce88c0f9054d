/*
 * Binds the shared filter client to the UserMigrations module and adds lookups by deploy unit,
 * either by name or by id. Each lookup passes a fixed lowercase filter key, plus the search and
 * paging arguments, straight to the inherited FilterAsync.
 */
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.UserMigrations;
using RalreLia.Shared.Project;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalreLia.Shared.Modules.Tasks;

namespace RalreLia.Api.Modules.Specific
{
    public class UserMigrationFilters : Filters<UserMigrationsList>
    {
        /// <summary>
        /// The blocking form defaults gridViewExtensions to null, while the async form requires the
        /// caller to pass it.
        /// </summary>
        public List<UserMigrationsList> ByDeployUnitName(string deployUnitName, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("deployunitname", deployUnitName, gridViewExtensions, searchterm, take, skip).Result;
        }
        public async Task<List<UserMigrationsList>> ByDeployUnitNameAsync(string deployUnitName, GridViewExtensions gridViewExtensions, string searchterm = "",
            int take = 0, int skip = 0)
        {
            return await FilterAsync("deployunitname", deployUnitName, gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// Follows the same path as the lookup by name, but uses the key "deployunitid" and an
        /// integer value.
        /// </summary>
        public List<UserMigrationsList> ByDeployUnitId(int deployUnitId, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("deployunitid", deployUnitId, gridViewExtensions, searchterm, take, skip).Result;
        }
        public async Task<List<UserMigrationsList>> ByDeployUnitIdAsync(int deployUnitId, GridViewExtensions gridViewExtensions, string searchterm = "",
            int take = 0, int skip = 0)
        {
            return await FilterAsync("deployunitid", deployUnitId, gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// The module type is fixed to UserMigrations, so only the client is supplied.
        /// </summary>
        public UserMigrationFilters(ApiClient apiClient) : base(ModuleType.UserMigrations, apiClient) { }
    }
}
