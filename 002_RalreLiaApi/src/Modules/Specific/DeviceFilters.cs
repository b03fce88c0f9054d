/*
 * Filters device lists by deployment unit name or id through the shared Filters base, which is
 * fixed to ModuleType.Devices. Each method passes a lowercase filter key with the value, search
 * term and paging values to FilterAsync.
 */
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.Devices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalreLia.Api.Modules.Specific
{
    public class DeviceFilters : Filters<DeviceMigrationsList>
    {
        /// <summary>
        /// Calls FilterAsync directly and blocks with .Result rather than going through
        /// ByDeployUnitNameAsync. Unlike the async version, it lets gridViewExtensions default to
        /// null.
        /// </summary>
        public List<DeviceMigrationsList> ByDeployUnitName(string deployUnitName, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("deployunitname", deployUnitName, gridViewExtensions, searchterm, take, skip).Result;
        }

        /// <summary>
        /// gridViewExtensions has no default here and must be passed, even if it is null.
        /// </summary>
        public async Task<List<DeviceMigrationsList>> ByDeployUnitNameAsync(string deployUnitName, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("deployunitname", deployUnitName, gridViewExtensions, searchterm, take, skip);
        }

        /// <summary>
        /// Same as the name filter, but uses the "deployunitid" key with an integer value.
        /// </summary>
        public List<DeviceMigrationsList> ByDeployUnitId(int deployUnitId, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0)
        {
            return FilterAsync("deployunitid", deployUnitId, gridViewExtensions, searchterm, take, skip).Result;
        }

        public async Task<List<DeviceMigrationsList>> ByDeployUnitIdAsync(int deployUnitId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("deployunitid", deployUnitId, gridViewExtensions, searchterm, take, skip);
        }
        
        
        public DeviceFilters(ApiClient apiClient) : base(ModuleType.Devices, apiClient) { }
    }
}
