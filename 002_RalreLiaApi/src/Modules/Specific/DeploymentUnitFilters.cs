/*
 * Queries deployment unit lists that are filtered by target module, through the shared Filters
 * base. The blocking method waits on the async one, which passes the key "TargetModule" with the
 * id, search term and paging values to FilterAsync.
 */
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Modules.DeploymentUnits;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalreLia.Api.Modules.Specific
{
    public class DeploymentUnitFilters : Filters<DeploymentUnitsList>
    {
        /// <summary>
        /// Blocks with .Result, so a failure arrives wrapped in an AggregateException.
        /// </summary>
        public List<DeploymentUnitsList> ByTargetModule(int targetModuleId, GridViewExtensions gridViewExtensions = null, string searchTerm = "", int take = 0, int skip = 0)
        {
            return ByTargetModuleAsync(targetModuleId, gridViewExtensions, searchTerm, take, skip).Result;
        }

        public async Task<List<DeploymentUnitsList>> ByTargetModuleAsync(int targetModuleId, GridViewExtensions gridViewExtensions = null, string searchTerm = "", int take = 0, int skip = 0)
        {
            return await FilterAsync("TargetModule", targetModuleId, gridViewExtensions, searchTerm, take, skip);
        }

       
        /// <summary>
        /// The module type comes from the caller rather than being fixed in this class.
        /// </summary>
        public DeploymentUnitFilters(ModuleType moduleType, ApiClient apiClient) : base(moduleType, apiClient) { }
    }
}
