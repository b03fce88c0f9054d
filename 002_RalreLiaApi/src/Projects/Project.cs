/*
 * Groups the project-level API clients behind one object and builds each of them with the same
 * ApiClient instance. It also fetches the project settings and converts each core entry's raw
 * menus before returning them.
 */
using RalreLia.Api.Projects;
using RalreLia.Shared.Settings;
using Newtonsoft.Json;
using RestSharp;
using System.Reflection;
using System.Threading.Tasks;

namespace RalreLia.Api.Projects
{
    public class Project
    {
        /// <summary>
        /// Every sub-client property has a public setter, so any one of them can be swapped after
        /// construction without affecting the others.
        /// </summary>
        public Accounts Accounts { get; set; }

        public CustomForms CustomForms { get; set; }
        public Modules.Shared.CustomForms CustomFormCrud { get; set; }

        public Blueprints Blueprints { get; set; }
        public Processes Processes { get; set; }

        public MenuItems MenuItems { get; set; }
        public Registry Registry { get; set; }
        public MyPrefs MyPrefs { get; set; }
        public ProjectAdmin Admin { get; set; }
        public Portal Portal { get; set; }
        public Surveys Surveys { get; set; }


        public Modules.Shared.Attachments ResourceFiles { get; set; }
        public ProjectSettings GetProjectConfig()
        {
            return GetProjectConfigAsync().Result;
        }

        public async Task<ProjectSettings> GetProjectConfigAsync()
        {
            var apiRequest = new RestRequest("Config/Project/Get") { RequestFormat = DataFormat.Json };

            // The false argument contrasts with the true used by the process lookup, and its
            // meaning is defined by ApiClient.
            var response = await ApiClient.ExecuteTaskAsync(apiRequest, MethodBase.GetCurrentMethod(), false);
            var settings = JsonConvert.DeserializeObject<ProjectSettings>(response.Content);

            // Each Core entry's menus are converted before the settings are returned, and if the
            // body parses to null or Core is null this loop throws a NullReferenceException.
            foreach (int key in settings.Core.Keys)
            {
                settings.Core[key].ConvertRawMenus();
            }

            return settings;
        }

        private ApiClient ApiClient { get; }

        public Project(ApiClient apiClient)
        {
            // Assigned before the sub-clients are built, because each constructor below receives
            // this property and would otherwise get null.
            ApiClient = apiClient;

            Accounts = new Accounts(ApiClient);

            CustomForms = new CustomForms(ApiClient);

            Blueprints = new Blueprints(ApiClient);
            Processes = new Processes(ApiClient);

            MenuItems = new MenuItems(ApiClient);
            Admin = new ProjectAdmin(ApiClient);
            Registry = new Registry(ApiClient);
            MyPrefs = new MyPrefs(ApiClient);
            Portal = new Portal(ApiClient);
            Surveys = new Surveys(ApiClient);

            // Attachments and the custom-form CRUD service are the shared module implementations
            // scoped to the project (ModuleType.RalreLia). CustomForms above is a separate project-level client.
            ResourceFiles = new RalreLia.Api.Modules.Shared.Attachments(Shared.Enum.ModuleType.RalreLia, ApiClient);
            CustomFormCrud = new RalreLia.Api.Modules.Shared.CustomForms(Shared.Enum.ModuleType.RalreLia, ApiClient);
        }
    }
}
