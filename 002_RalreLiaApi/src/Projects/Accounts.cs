/*
 * Wraps the server's account endpoints (messages, account creation and update, role groups, role
 * checks and login tokens) as calls over the injected ApiClient. Most operations come as a pair.
 * The async method builds a RestSharp request from a route, a verb, headers or a JSON body, and
 * sends it through ApiClient.ExecuteTaskAsync along with the current method. The synchronous twin
 * blocks on that task. Results come from the typed Data of the response, from Newtonsoft parsing
 * of the raw Content, or from IsSuccessful alone. The only shared state is the ApiClient set in
 * the constructor, so the calls need no particular order.
 */
using RestSharp;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;


namespace RalreLia.Api.Projects
{

    /// <summary>
    /// Holds nothing but the client, so one instance can be reused for any of its calls.
    /// </summary>
    public class Accounts
    {
        public Accounts(ApiClient apiClient)
        {
            ApiClient = apiClient;
        }

        /// <summary>
        /// Set once by the constructor and never reassigned; every request in the class is sent
        /// through this client.
        /// </summary>
        ApiClient ApiClient { get; }




        #region Check Messages IN OUT

        /// <summary>
        /// Runs the async method on a thread-pool thread via Task.Run before blocking on Result; a
        /// failure surfaces as an AggregateException from Result.
        /// </summary>
        public List<MsMessage> CheckMessages(bool includeDelivered, DateTime sinceDateTime)
        {
            return Task.Run(() => CheckMessagesAsync(includeDelivered, sinceDateTime)).Result;
        }
        public async Task<List<MsMessage>> CheckMessagesAsync(bool includeDelivered, DateTime sinceDateTime)
        {
            var restRequest = new RestRequest($"Account/CheckMessages")
            { RequestFormat = DataFormat.Json };
            // Both filters travel as headers rather than in the query string; bool interpolation
            // yields "True" or "False".
            restRequest.AddHeader("includeDelivered", $"{includeDelivered}");
            // The date is sent as text in the shared StaticStrings format rather than a default
            // ToString.
            restRequest.AddHeader("sinceDateTime", sinceDateTime.ToString(StaticStrings.UniversalDateFormat));

            var response = await ApiClient.ExecuteTaskAsync<List<MsMessage>>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        /// <summary>
        /// Blocks on the task's Result directly, without the Task.Run wrapper that CheckMessages
        /// uses.
        /// </summary>
        public bool SendMessage(MsMessage message)
        {
            return SendMessageAsync(message).Result;
        }
        public async Task<bool> SendMessageAsync(MsMessage message)
        {
            var restRequest = new RestRequest($"Account/SendMessages", Method.POST)
            { RequestFormat = DataFormat.Json };
            restRequest.AddJsonBody(message);

            var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            // Reports only whether RestSharp marked the response successful; the response body is
            // never read.
            return response.IsSuccessful;
        }

        #endregion







        #region Create IN OUT
        public AdmUserAccount Exists(string username)
        {
            return ExistsAsync(username).Result;
        }
        /// <summary>
        /// The username is sent as a header; unlike the other calls here, this one passes true as a
        /// third argument to ExecuteTaskAsync.
        /// </summary>
        public async Task<AdmUserAccount> ExistsAsync(string username)
        {
            var restRequest = new RestRequest($"Account/Exists") { RequestFormat = DataFormat.Json };
            restRequest.AddHeader("username", username);

            var response = await ApiClient.ExecuteTaskAsync<AdmUserAccount>(restRequest, MethodBase.GetCurrentMethod(), true);
            return response.Data;
        }


        /// <summary>
        /// Create a user account
        /// </summary>
        /// <param name="username"></param>
        /// <param name="email"></param>
        /// <param name="firstname"></param>
        /// <param name="lastname"></param>
        /// <param name="domain"></param>
        /// <param name="notes"></param>
        /// <param name="userAdSid"></param>
        /// <param name="userAzObjectId"></param>
        /// <param name="useAdGroupsForRoles"></param>
        /// <param name="sendWelcomeEmail"></param>
        /// <returns></returns>
        public NewOrEditUserAccount Create(string username, string email, string firstname, string lastname, string domain, string notes, string userAdSid,
            string userAzObjectId, bool useAdGroupsForRoles, bool sendWelcomeEmail)
        {
            // sendWelcomeEmail is not part of the account object; it is passed on separately and
            // later sent as a header by the list overload.
            NewOrEditUserAccount user = new NewOrEditUserAccount() { 
                 UserName = username, 
                 Email = email, 
                 FirstName = firstname, 
                 LastName = lastname, 
                 Domain = domain, 
                 Notes = notes, 
                 UserAdSid = userAdSid,
                 UserAzObjectId = userAzObjectId,
                 UseAdGroupsForRoles = useAdGroupsForRoles
            };
            return CreateAsync(user, sendWelcomeEmail).Result;
        }
        public async Task<NewOrEditUserAccount> CreateAsync(NewOrEditUserAccount userAccount, bool sendWelcomeEmail)
        {
            // Wraps the account in a one-element list so both overloads share one endpoint, then
            // returns element 0 of the reply; a null Data throws NullReferenceException and an
            // empty list throws ArgumentOutOfRangeException.
            return (await CreateAsync(new List<NewOrEditUserAccount> { userAccount }, sendWelcomeEmail))[0];
        }




        /// <summary>
        /// Create a list of user accounts
        /// </summary>
        /// <param name="userAccounts"></param>
        /// <param name="sendWelcomeEmail"></param>
        /// <returns></returns>
        public async Task<List<NewOrEditUserAccount>> CreateAsync(List<NewOrEditUserAccount> userAccounts, bool sendWelcomeEmail)
        {
            var restRequest = new RestRequest($"Account/Create", Method.POST) { RequestFormat = DataFormat.Json };
            // bool.ToString gives "True" or "False" as the header value.
            restRequest.AddHeader("sendWelcomeEmail", sendWelcomeEmail.ToString());
            // The whole list is sent as a single JSON array, so all accounts are created in one
            // request.
            restRequest.AddJsonBody(userAccounts);

            var response = await ApiClient.ExecuteTaskAsync<List<NewOrEditUserAccount>>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        #endregion








        #region Update IN OUT

        /// <summary>
        /// Update some of the properties of a user 
        /// </summary>
        /// <param name="updateUser"></param>
        /// <param name="sendWelcomeEmail"></param>
        /// <returns></returns>
        public async Task<MsMessage> UpdateAsync(NewOrEditUserAccount updateUser, bool sendWelcomeEmail)
        {
            var restRequest = new RestRequest($"Account/Update", Method.POST) { RequestFormat = DataFormat.Json };
            restRequest.AddHeader("sendWelcomeEmail", sendWelcomeEmail.ToString());
            restRequest.AddJsonBody(updateUser);

            // The reply is parsed as a single MsMessage rather than as the updated account.
            var response = await ApiClient.ExecuteTaskAsync<MsMessage>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }
        #endregion





        #region UsersAccounts
        public List<AdmUserAccount> GetAccounts(string filterByRoleGroup, string filterByRole)
        {
            return GetAccountsAsync(filterByRoleGroup, filterByRole).Result;
        }
        public async Task<List<AdmUserAccount>> GetAccountsAsync(string filterByRoleGroup, string filterByRole)
        {
            var restRequest = new RestRequest($"Account/Accounts/Get", Method.GET);
            // Null filters become empty strings, so both headers are always sent; for example
            // GetAccounts(null, "Admin") sends filterByRoleGroup as "" and filterByRole as
            // "Admin".
            restRequest.AddHeader("filterByRoleGroup", filterByRoleGroup ?? "");
            restRequest.AddHeader("filterByRole", filterByRole ?? "");

            // Untyped call: the body is parsed below by Newtonsoft from the raw Content instead of
            // through the typed Data path.
            var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<AdmUserAccount>>(response.Content);
        }


		public AccountSyncReport SyncAdGroupsToRoles()
		{
			return SyncAdGroupsToRolesAsync().Result;
		}
		public async Task<AccountSyncReport> SyncAdGroupsToRolesAsync()
		{
			// A GET with no parameters; the sync report is parsed from the raw Content.
			var restRequest = new RestRequest($"Account/RoleGroups/SyncAdGroupsToRoles", Method.GET);
			var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
			return JsonConvert.DeserializeObject<AccountSyncReport>(response.Content);
		}



		public List<AdmUserAccount> GetAccountsFromOtherProjects()
        {
            return GetAccountsFromOtherProjectsAsync().Result;
        }
        public async Task<List<AdmUserAccount>> GetAccountsFromOtherProjectsAsync()
        {
            var restRequest = new RestRequest($"Account/Accounts/OtherProjects", Method.GET);

            var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<AdmUserAccount>>(response.Content);
        }
        public bool AddAccountsToProject(List<string> userNames)
        {
            return AddAccountsToProjectsAsync(userNames).Result;
        }
        public async Task<bool> AddAccountsToProjectsAsync(List<string> userNames)
        {
            var restRequest = new RestRequest($"Account/Accounts/AddToProject", Method.POST);
            // The usernames are posted as a JSON array of strings; the result depends only on
            // IsSuccessful.
            restRequest.AddJsonBody(userNames);
            var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            return response.IsSuccessful;
        }


        public List<AdmUserAccount> UpdateAccounts(List<AdmUserAccount> roleGroups)
        {
            return UpdateAccountsAsync(roleGroups).Result;
        }

        public async Task<List<AdmUserAccount>> UpdateAccountsAsync(List<AdmUserAccount> accounts)
        {
            var restRequest = new RestRequest($"Account/Accounts/Update", Method.POST);
            // The body is serialized by Newtonsoft and attached as raw application/json.
            // Newtonsoft's handling of AdmUserAccount therefore shapes this payload, not the
            // RestSharp serializer that AddJsonBody uses elsewhere.
            restRequest.AddParameter("application/json", JsonConvert.SerializeObject(accounts), ParameterType.RequestBody);

            var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            return JsonConvert.DeserializeObject<List<AdmUserAccount>>(response.Content);
        }





        public MsMessage UpdateAction(UserAccountUpdateHelper accountAction)
        {
            return UpdateActionAsync(accountAction).Result;
        }
        public async Task<MsMessage> UpdateActionAsync(UserAccountUpdateHelper accountAction)
        {
            var restRequest = new RestRequest($"Account/Accounts/UpdateAction", Method.POST);
            restRequest.AddJsonBody(accountAction);
            var response = await ApiClient.ExecuteTaskAsync(restRequest, MethodBase.GetCurrentMethod());
            // The raw Content is parsed into one MsMessage.
            return JsonConvert.DeserializeObject<MsMessage>(response.Content);
        }
        #endregion

































        #region Other IN OUT

        public List<AdmRoleGroup> GetRoleGroups()
        {
            return GetRoleGroupsAsync().Result;
        }
        public async Task<List<AdmRoleGroup>> GetRoleGroupsAsync()
        {
            var restRequest = new RestRequest($"Account/RoleGroups/Get", Method.GET);

            var response = await ApiClient.ExecuteTaskAsync<List<AdmRoleGroup>>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }


        public List<AdmRoleGroup> UpdateRoleGroups(List<AdmRoleGroup> roleGroups)
        {
            return UpdateRoleGroupsAsync(roleGroups).Result;
        }
        public async Task<List<AdmRoleGroup>> UpdateRoleGroupsAsync(List<AdmRoleGroup> roleGroups)
        {
            var restRequest = new RestRequest($"Account/RoleGroups/Update", Method.POST);
            // The whole list is posted as one JSON array, and the reply is read back as a list of
            // the same type.
            restRequest.AddJsonBody(roleGroups);
            var response = await ApiClient.ExecuteTaskAsync<List<AdmRoleGroup>>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }


        public bool IsInRole(string roleName, int projectId)
        {
            return IsInRoleAsync(roleName, projectId).Result;
        }
        public async Task<bool> IsInRoleAsync(string roleName, int projectId)
        {
            // A POST with no body; both values go as headers, with projectId as its decimal text,
            // for example 42 becomes "42".
            var restRequest = new RestRequest($"Account/Roles/IsInRole", Method.POST);
            restRequest.AddHeader("roleName", roleName);
            restRequest.AddHeader("projectId", $"{projectId}");

            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }




        public bool AddAccountToRoleGroup(string userName, string roleGroup)
        {
            return AddAccountToRoleGroupAsync(userName, roleGroup).Result;
        }
        public async Task<bool> AddAccountToRoleGroupAsync(string userName, string roleGroup)
        {
            // userName and roleGroup are placed into path segments; PUT on this route adds the
            // link, and the matching DELETE route below removes it.
            var restRequest = new RestRequest($"Account/Roles/Add/{userName}/{roleGroup}", Method.PUT);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }



        public bool RemoveAccountFromRoleGroup(string userName, string roleGroup)
        {
            return RemoveAccountFromRoleGroupAsync(userName, roleGroup).Result;
        }
        public async Task<bool> RemoveAccountFromRoleGroupAsync(string userName, string roleGroup)
        {
            var restRequest = new RestRequest($"Account/Roles/Remove/{userName}/{roleGroup}", Method.DELETE);
            var response = await ApiClient.ExecuteTaskAsync<bool>(restRequest, MethodBase.GetCurrentMethod());
            return response.Data;
        }


        public string CreateLoginToken(string username, string password, DateTime? requestExpiryDate)
        {
            return CreateLoginTokenAsync(username, password, requestExpiryDate).Result;
        }
        public async Task<string> CreateLoginTokenAsync(string username, string password, DateTime? requestExpiryDate)
        {
            // This route sits outside the Account prefix the other calls use, and the credentials
            // travel as request headers.
            var restRequest = new RestRequest($"token", Method.GET);
            restRequest.AddHeader("username", username);
            restRequest.AddHeader("password", password);
            // The expiry header is added only when a date is given; otherwise the request carries
            // no expiry at all.
            if (requestExpiryDate.HasValue)
            {
                restRequest.AddHeader("expiryDate", requestExpiryDate.Value.ToString(StaticStrings.UniversalDateFormat));
            }

            var response = await ApiClient.ExecuteTaskAsync<String>(restRequest, MethodBase.GetCurrentMethod());
            // Strips the "Bearer " prefix so callers get the bare token; Replace removes every
            // occurrence, so "Bearer abc" becomes "abc", and a null Data throws
            // NullReferenceException here.
            return response.Data.Replace("Bearer ", "");
        }

        #endregion

    }
}
