/*
 * Reads and writes menu item configuration and creates connector link tags through the server's
 * Config endpoints. The three reads turn a 404 reply into null and otherwise return the
 * client-deserialized data. Creation is a thin layer over the batch update: CreateAsync wraps one
 * new item in a list and sends it through UpdateAsync with createIfNotFound set. Every async
 * method has a synchronous twin that blocks on Result.
 */
using RalreLia.Shared.Project.MenuItems;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Projects
{
    public class MenuItems
    {
        #region Http Communications

        private ApiClient ApiClient { get; }

        public MenuItems(ApiClient apiClient)
        {
            this.ApiClient = apiClient;
        }

        #endregion

        public MenuItemViewDto GetMenuItem(int menuId)
        {
            return this.GetMenuItemAsync(menuId).Result;
        }

        /// <summary>
        /// Passes true as the client's third argument, as all three reads do, while the update and
        /// tag calls pass false. Only NotFound is checked; any other status falls through to
        /// response.Data.
        /// </summary>
        public async Task<MenuItemViewDto> GetMenuItemAsync(int menuId)
        {
            var request = new RestRequest($"Config/MenuItems/{menuId}");

            var response = await this.ApiClient.ExecuteTaskAsync<MenuItemViewDto>(request, MethodBase.GetCurrentMethod(), true);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            
            return response.Data;
        }

        public List<MenuItemViewDto> GetMenuItems()
        {
            return this.GetMenuItemsAsync().Result;
        }

        public async Task<List<MenuItemViewDto>> GetMenuItemsAsync()
        {
            var request = new RestRequest($"Config/MenuItems");

            var response = await this.ApiClient.ExecuteTaskAsync<List<MenuItemViewDto>>(request, MethodBase.GetCurrentMethod(), true);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            
            return response.Data;
        }

        public List<MenuItemViewDto> GetMenuItems(string group)
        {
            return this.GetMenuItemsAsync(group).Result;
        }

        /// <summary>
        /// Shares the Config/MenuItems/{value} template with GetMenuItemAsync, so a group named "5"
        /// produces the same URL as menu id 5.
        /// </summary>
        public async Task<List<MenuItemViewDto>> GetMenuItemsAsync(string group)
        {
            var request = new RestRequest($"Config/MenuItems/{group}");

            var response = await this.ApiClient.ExecuteTaskAsync<List<MenuItemViewDto>>(request, MethodBase.GetCurrentMethod(), true);

            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            
            return response.Data;
        }

        public bool Create(string module, string menu, string item, int displayOrder)
        {
            return this.CreateAsync(module, menu, item, displayOrder).Result;
        }

        /// <summary>
        /// Builds the DTO from module, menu and item and sets its DisplayOrder. It then sends a
        /// one-item batch to UpdateAsync with createIfNotFound forced to true.
        /// </summary>
        public async Task<bool> CreateAsync(string module, string menu, string item, int displayOrder)
        {
            var newItem = new MenuItemViewDto(module, menu, item) { DisplayOrder = displayOrder};

            return await this.UpdateAsync(new List<MenuItemViewDto>() { newItem }, true);
        }

        public bool Update(List<MenuItemViewDto> menuItems, bool createIfNotFound)
        {
            return this.UpdateAsync(menuItems, createIfNotFound).Result;
        }

        /// <summary>
        /// Sends the whole list as one JSON array body, with the flag as a header reading "True" or
        /// "False". The method returns only IsSuccessful, so per-item results are not available to
        /// the caller.
        /// </summary>
        public async Task<bool> UpdateAsync(List<MenuItemViewDto> menuItems, bool createIfNotFound)
        {
            var request = new RestRequest($"Config/MenuItems/Update", Method.POST) { RequestFormat = DataFormat.Json };

            request.AddJsonBody(menuItems);
            request.AddHeader("createIfNotFound", createIfNotFound.ToString());

            var response = await this.ApiClient.ExecuteTaskAsync(request, MethodBase.GetCurrentMethod(), false);

            return response.IsSuccessful;
        }

        public int CreateConnectorLinkTag(string tagName, int tagId)
        {
            return this.CreateConnectorLinkTagAsync(tagName, tagId).Result;
        }

        /// <summary>
        /// Name and id travel as headers, and no body is sent. The client reads the reply body as a
        /// single int, which is returned unchanged.
        /// </summary>
        public async Task<int> CreateConnectorLinkTagAsync(string tagName, int tagId)
        {
            var request = new RestRequest($"Config/LinkTags/Connector/Create", Method.POST) { RequestFormat = DataFormat.Json };

            request.AddHeader("tagName", tagName);
            request.AddHeader("tagId", tagId.ToString());
            
            var response = await this.ApiClient.ExecuteTaskAsync<int>(request, MethodBase.GetCurrentMethod(), false);

            return response.Data;
        }
    }
}
