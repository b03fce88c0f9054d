/*
 * Adds deploy-unit filters to the generic filter client for bespoke migrations. Each one calls the
 * shared FilterAsync with the fixed field key "deployunitname" or "deployunitid" and passes the
 * search term, take and skip through unchanged. The synchronous forms block on FilterAsync and
 * default the grid extensions to null, while the async forms require them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Bespoke;

namespace RalreLia.Api.Modules.Specific
{
    public class BespokeFilters : Filters<BespokeMigrationsList>
    {
        public List<BespokeMigrationsList> ByDeployUnitName(string deployUnitName, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("deployunitname", deployUnitName, gridViewExtensions, searchterm, take, skip).Result;
        }
        public async Task<List<BespokeMigrationsList>> ByDeployUnitNameAsync(string deployUnitName, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("deployunitname", deployUnitName, gridViewExtensions, searchterm, take, skip);
        }

        public List<BespokeMigrationsList> ByDeployUnitId(int deployUnitId, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("deployunitid", deployUnitId, gridViewExtensions, searchterm, take, skip).Result;
        }
        public async Task<List<BespokeMigrationsList>> ByDeployUnitIdAsync(int deployUnitId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("deployunitid", deployUnitId, gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// Binds every filter call to the bespoke module type, so callers supply only the
        /// ApiClient.
        /// </summary>
        public BespokeFilters(ApiClient apiClient) : base(ModuleType.BespokeModule, apiClient)
        {

        }

    }
}
