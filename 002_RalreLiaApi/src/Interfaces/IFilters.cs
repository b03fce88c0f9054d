/*
 * Declares a generic contract for fetching lists of TView, with one method per selection criterion
 * such as ids, names, blueprint folders or paths, advanced filter objects, processes or
 * sub-processes. Every method ends with the same four parameters: a GridViewExtensions, a search
 * term defaulting to an empty string, and take and skip, both defaulting to zero. Most criteria
 * come in pairs: a synchronous form returning List<TView> and an Async form returning
 * Task<List<TView>>.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RalreLia.Shared.Modules;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Api.Interfaces
{
    /// <summary>
    /// TView has no constraint, so an implementation can return any view type for the same set of
    /// criteria.
    /// </summary>
    public interface IFilters<TView> 
    {
        List<TView> All(GridViewExtensions gridViewExtensions, string searchterm = "",  int take = 0, int skip = 0);
        /// <summary>
        /// Unlike All, this async form also lets gridViewExtensions default to null, so callers can
        /// omit every argument.
        /// </summary>
        Task<List<TView>> AllAsync(GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0);
        List<TView> ByIds(List<int> ids,GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        /// <summary>
        /// As with AllAsync, gridViewExtensions is optional here but required on the synchronous
        /// ByIds.
        /// </summary>
        Task<List<TView>> ByIdsAsync(List<int> ids, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0);
        List<TView> FilterByObject(PrimaryGridFilter filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> FilterByObjectAsync(PrimaryGridFilter filter,GridViewExtensions gridViewExtensions,string searchterm = "",int take = 0,int skip = 0);
        List<TView> ByNames(List<string> names, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> ByNamesAsync(List<string> names, GridViewExtensions gridViewExtensions, string searchterm = "",  int take = 0, int skip = 0);
        List<TView> ByBlueprintFolderId(int folderId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> ByBlueprintFolderIdAsync(int folderId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        List<TView> ByBlueprintId(int blueprintId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> ByBlueprintIdAsync(int blueprintId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        /// <summary>
        /// The path-based lookups on this line and the next have no Async counterpart in the
        /// contract.
        /// </summary>
        List<TView> ByBlueprintPath(string path, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        List<TView> ByBlueprintFolderPath(string path, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        /// <summary>
        /// Here the synchronous form defaults gridViewExtensions to null, while
        /// ByAdvBlueprintFilterAsync below requires it, the reverse of the All and ByIds pairs.
        /// </summary>
        List<TView> ByAdvBlueprintFilter(BlueprintAdvFilter filter, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> ByAdvBlueprintFilterAsync(BlueprintAdvFilter filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        /// <summary>
        /// Same default pattern as the blueprint filter pair: optional gridViewExtensions when
        /// synchronous, required when async.
        /// </summary>
        List<TView> ByAdvCustomFormFilter(CustomFormAdvFilter filter, GridViewExtensions gridViewExtensions = null, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> ByAdvCustomFormFilterAsync(CustomFormAdvFilter filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        List<TView> ByProcessId(int processId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> ByProcessIdAsync(int processId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        /// <summary>
        /// ByProcessName and BySubProcessName take names and have only synchronous forms, while
        /// their id-based siblings have both.
        /// </summary>
        List<TView> ByProcessName(string process, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        List<TView> BySubProcessName(string subprocess, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        List<TView> BySubProcessId(int subprocessId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> BySubProcessIdAsync(int subprocessId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        /// <summary>
        /// The two Filter overloads differ only in whether the criterion is an int id or a string,
        /// so the argument's type picks the overload.
        /// </summary>
        List<TView> Filter(string filterName, int filterId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        List<TView> Filter(string filterName, string filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> FilterAsync(string filterName, int filterId, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> FilterAsync(string filterName, string filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        /// <summary>
        /// This overload takes both an id and a string criterion and has no synchronous twin.
        /// </summary>
        Task<List<TView>> FilterAsync(string filterName, int filterId, string filter, GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        /// <summary>
        /// My and MyAsync take no criterion argument of their own, only the shared grid, search and
        /// paging parameters.
        /// </summary>
        List<TView> My(GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
        Task<List<TView>> MyAsync(GridViewExtensions gridViewExtensions, string searchterm = "", int take = 0, int skip = 0);
    }
}
