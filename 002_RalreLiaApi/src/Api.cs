/*
 * Signs a session in to a RalreLia server over RestSharp and then exposes one module object per
 * area, all sharing a single ApiClient. Each login path sets BaseUrl and builds a client for
 * "{BaseUrl}/{projectId}/api". It sends credentials or a token and parses the returned
 * UserAccount. It then rebuilds the client for the project id the server returned, attaches a JWT
 * authenticator and calls Initialise to create the modules and the time helper. Login failures and
 * exceptions come back as a LoginResult instead of propagating, and logging goes through ApiClient
 * once StartLogging has configured it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using RalreLia.Api.Helpers;
using RalreLia.Api.Modules;
using RalreLia.Api.Modules.Shared;
using RalreLia.Api.Projects;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Account;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;

namespace RalreLia.Api
{
    public class Api
    {
        #region Props

        /// <summary>
        /// One instance per Api; every login re-points it with SetRestClient, and Initialise passes
        /// this same instance to each module constructor.
        /// </summary>
        public ApiClient ApiClient { get; } = new ApiClient();

        /// <summary>
        /// Set only after a successful login, from the server's UserAccount, so it can differ from
        /// the project id the caller passed in.
        /// </summary>
        public int ProjectId { get; private set; }
        /// <summary>
        /// Assigned at the start of every login and by GetAzureConfigAsync, so it keeps the last
        /// URL tried even when that login fails.
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// These stay null until Initialise runs after a successful login, unless a caller assigns
        /// them; each re-login replaces them with new instances.
        /// </summary>
        public Projects.Project Project { get; set; }
        public Dashboards Dashboards { get; set; }
        public Applications Applications { get; set; }
        public Bespoke Bespoke { get; set; }
        public Devices Devices { get; set; }
        public Mailboxes Mailboxes { get; set; }
        public DeploymentUnits DeploymentUnits { get; set; }
        public UserMigrations UserMigrations { get; set; }
        public Modules.Tasks Tasks { get; set; }
        public Modules.Defects Defects { get; set; }
        public Modules.Contacts Contacts { get; set; }
        public Common Common { get; set; }
        public Projects.Links Links { get; set; }
        public Extensions Extensions { get; set; }
        public UserAccount User { get; set; }
        public Actions Actions { get; set; }
        public TimeHelper Time { get; set; }
        public Reporting Reporting { get; set; }
        public Emails Emails { get; set; }
        public Miscellaneous Miscellaneous { get; set; }
        public ServiceLocator ServiceLocator { get; set; }
        #endregion

        #region Login Methods
        /// <summary>
        /// Runs LoginAsync on a thread-pool thread and blocks on the result; LoginAsync catches its
        /// own exceptions, so this normally returns a LoginResult.
        /// </summary>
        public LoginResult Login(string ralreLiaUrl, int projectId, string username, string password)
        {
            return Task.Run(() => LoginAsync(ralreLiaUrl, projectId, username, password)).Result;
        }
        public async Task<LoginResult> LoginAsync(string ralreLiaUrl, int projectId, string username, string password)
        {
            try
            {
                if (ClientPolicy.HasSecurityProtocol())
                {
                    ServicePointManager.SecurityProtocol = ClientPolicy.GetSecurityProtocol();
                }


                BaseUrl = ralreLiaUrl;
                if (BaseUrl.EndsWith("/"))
                {
                    BaseUrl = BaseUrl.Trim('/');
                }


                // This first client uses the caller's project id only to reach the Login endpoint;
                // it is replaced once the account is known.
                var client = new RestClient($"{BaseUrl}/{projectId}/api");

                // The client is registered before the request so the failure branch can log
                // through ApiClient; the username is later replaced by the account's display name.
                ApiClient.SetRestClient(client, this, BaseUrl, username);

                //Process Login
                var request = new RestRequest("Login");
                // Credentials travel URL-encoded in headers, e.g. "a b" becomes "a+b", so the
                // server side must decode them.
                request.AddHeader("username", HttpUtility.UrlEncode(username));
                request.AddHeader("password", HttpUtility.UrlEncode(password));
                if (ClientPolicy.VerifyApiVersion)
                {
                    // The version header is conditional here, while LoginViaTokenAsync always
                    // sends it.
                    request.AddHeader("apiDllVersion", ApiVersion.MsVersion.ToString());
                }
                // With this off, a body that cannot be bound to the generic type does not mark the
                // response failed; the raw Content is parsed below with JsonConvert instead.
                client.FailOnDeserializationError = false;
                var tokenResponse = await client.ExecuteAsync<string>(request);

                if (!tokenResponse.IsSuccessful)
                {
                    ApiClient.LogException(tokenResponse, request);

                    // A 404 is answered before the body is parsed, since a missing server gives no
                    // JSON message.
                    if (tokenResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        return new LoginResult(false, "Login Failed. Server not found, check Url.", projectId);
                    }

                    // The error body is read as a JSON string literal, e.g. "\"Invalid password\""
                    // yields Invalid password; a body that is not valid JSON makes JsonConvert
                    // throw, and the catch turns that into a failed result carrying the exception
                    // message.
                    var msg = JsonConvert.DeserializeObject<string>(tokenResponse.Content);
                    var errMsg = tokenResponse.ErrorMessage;

                    // For 400 the server's own message wins; a blank one falls back to the generic
                    // check-the-Url text.
                    if (tokenResponse.StatusCode == HttpStatusCode.BadRequest)
                    {
                        return string.IsNullOrWhiteSpace(msg) ?
                            new LoginResult(false, $"Login Failed. Bad request, check Url", projectId) :
                            new LoginResult(false, msg, projectId);
                    }

                    // Fallback order for other failures: server message, then RestSharp's
                    // ErrorMessage, then "Unknown Error".
                    if (string.IsNullOrWhiteSpace(msg))
                    {
                        msg = string.IsNullOrWhiteSpace(errMsg) ? "Unknown Error" : errMsg;
                    }


                    return new LoginResult(false, !string.IsNullOrWhiteSpace(msg) ? msg : tokenResponse.ErrorMessage, projectId);
                }

                // A successful body must be UserAccount JSON; a null result, e.g. from content
                // "null", is reported as a failure instead of continuing.
                UserAccount x = JsonConvert.DeserializeObject<UserAccount>(tokenResponse.Content);
                if (x == null)
                {
                    return new LoginResult(false, "Failed to retrieve User Account info", projectId);
                }

                // The server's project id overrides the argument, e.g. called with 0 and answered
                // with 12, the rebuilt client targets "{BaseUrl}/12/api".
                projectId = x.ProjectId;
                User = x;
                var token = x.Token;

                client = new RestClient($"{BaseUrl}/{projectId}/api");
                ApiClient.SetRestClient(client, this, BaseUrl, User.DisplayName());
                // The JWT authenticator is attached after the rebuilt client is registered, the
                // same order used in every login path.
                ApiClient.SetAuthenticator(new JwtAuthenticator(token.Token));

                ProjectId = projectId;
                // Initialise must come first because it creates Time; on a first login Time is
                // still null, so reversing these lines would throw and end in the catch.
                Initialise();
                // The token's creation time is used to align the server and client clocks.
                Time.InitServerAndClientTime(token.CreatedAt);

                return new LoginResult(true, "Login Successful", ProjectId);
            }
            catch (Exception exception)
            {
                // Any exception, including JSON parse errors, ends here and reports the caller's
                // project id, not a server one.
                ApiClient.LogError(exception, "Login");
                return new LoginResult(false, exception.Message, projectId);
            }
        }

        public LoginResult LoginViaToken(string ralreLiaUrl, int projectId, string token)
        {
            // Unlike Login, this blocks directly on the task from LoginViaTokenAsync rather than
            // going through Task.Run.
            return LoginViaTokenAsync(ralreLiaUrl, projectId, token).Result;
        }
        public async Task<LoginResult> LoginViaTokenAsync(string ralreLiaUrl, int projectId, string token)
        {
            try
            {
                // This path tests HasClientPolicy, while the other login paths test
                // HasSecurityProtocol().
                if (ClientPolicy.HasClientPolicy)
                {
                    ServicePointManager.SecurityProtocol = ClientPolicy.GetSecurityProtocol();
                }
                
                BaseUrl = ralreLiaUrl;
                if (BaseUrl.EndsWith("/"))
                {
                    BaseUrl = BaseUrl.Trim('/');
                }

                var client = new RestClient($"{BaseUrl}/{projectId}/api");
                // The authenticator is attached before verification because the VerifyToken call
                // itself is authorised by the supplied token; "token" stands as the name until the
                // account is known.
                ApiClient.SetRestClient(client, this, BaseUrl, "token");
                ApiClient.SetAuthenticator(new JwtAuthenticator(token));

                //Process Login
                var request = new RestRequest("VerifyToken");
                request.AddHeader("apiDllVersion", ApiVersion.MsVersion.ToString());

                var verifyTokenResponse = await client.ExecuteAsync(request);

                // The time of day in milliseconds tags this attempt's log lines, e.g. 09:00:01.5
                // gives 32401500, so the a, b and c entries can be matched up.
                var time = DateTime.Now.TimeOfDay.TotalMilliseconds;

                // A 401 is retried up to twice, after random waits of 5000–9999 ms and then
                // 10000–14999 ms, re-attaching the same token each time; the worst case adds just
                // under 25 seconds.
                if (!verifyTokenResponse.IsSuccessful && verifyTokenResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.LogMessage($"Error: {verifyTokenResponse.StatusCode}. Id: {time}. a");
                    await Task.Delay(new Random().Next(5000, 10000));

                    ApiClient.SetAuthenticator(new JwtAuthenticator(token));
                    verifyTokenResponse = await client.ExecuteAsync(request);
                }

                if (!verifyTokenResponse.IsSuccessful && verifyTokenResponse.StatusCode == HttpStatusCode.Unauthorized)
                {
                    this.LogMessage($"Error: {verifyTokenResponse.StatusCode}. Id: {time}. b");
                    await Task.Delay(new Random().Next(10000, 15000));

                    ApiClient.SetAuthenticator(new JwtAuthenticator(token));
                    verifyTokenResponse = await client.ExecuteAsync(request);
                }
                // Any failure left after the retries ends the login; unlike the password path, a
                // 400 gets no special message here.
                if (!verifyTokenResponse.IsSuccessful)
                {
                    this.LogMessage($"Error: {verifyTokenResponse.StatusCode}. Id: {time}. c");
                    ApiClient.LogException(verifyTokenResponse, request);
                    if (verifyTokenResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        return new LoginResult(false, "Login Failed. Server not found, check Url.", projectId);
                    }

                    var msg = JsonConvert.DeserializeObject<string>(verifyTokenResponse.Content);

                    return new LoginResult(false, !string.IsNullOrWhiteSpace(msg) ? msg : verifyTokenResponse.ErrorMessage, projectId);
                }

                // From here the flow matches LoginAsync: the server's account, project id and
                // fresh token replace the caller's values.
                UserAccount x = JsonConvert.DeserializeObject<UserAccount>(verifyTokenResponse.Content);
                if (x == null)
                {
                    return new LoginResult(false, "Failed to retrieve User Account info", projectId);
                }

                projectId = x.ProjectId;
                User = x;
                var tokenObj = x.Token;

                client = new RestClient($"{BaseUrl}/{projectId}/api");
                ApiClient.SetRestClient(client, this, BaseUrl, User.DisplayName());
                ApiClient.SetAuthenticator(new JwtAuthenticator(tokenObj.Token));

                ProjectId = projectId;
                Initialise();
                Time.InitServerAndClientTime(tokenObj.CreatedAt);

                return new LoginResult(true, "Login Successful", ProjectId);
            }
            catch (Exception exception)
            {
                ApiClient.LogError(exception, "Login");
                return new LoginResult(false, exception.Message, projectId);
            }
        }

        /// <summary>
        /// Fetches login configuration without authentication and without registering the client
        /// with ApiClient; it neither applies the security protocol nor catches exceptions. Because
        /// deserialisation failures are tolerated, a failed or unparseable response returns null
        /// Data rather than throwing.
        /// </summary>
        public async Task<AzureLoginToken> GetAzureConfigAsync(string ralreLiaUrl, int projectId)
        {
            BaseUrl = ralreLiaUrl;
            if (BaseUrl.EndsWith("/"))
            {
                BaseUrl = BaseUrl.Trim('/');
            }


            var client = new RestClient($"{BaseUrl}/{projectId}/api");

            var request = new RestRequest("AzureLoginConfig");
            client.FailOnDeserializationError = false;
            var response = await client.ExecuteAsync<AzureLoginToken>(request);
            return response.Data;
        }

        public async Task<LoginResult> LoginViaAzureAsync(string ralreLiaUrl, int projectId, string azureLogin)
        {
            // Each wrapper fills exactly one of the three credential slots and leaves the others
            // null.
            return await LoginViaSsoOrAzureOrCertAsync(ralreLiaUrl, projectId, null, azureLogin, null);
        }
        public async Task<LoginResult> LoginViaSsoAsync(string ralreLiaUrl, int projectId, string adLogin)
        {
            return await LoginViaSsoOrAzureOrCertAsync(ralreLiaUrl, projectId, adLogin, null, null);
        }
        public LoginResult LoginViaCertificate(string ralreLiaUrl, int projectId, string certLogin)
        {
            return LoginViaCertificateAsync(ralreLiaUrl, projectId, certLogin).Result;
        }

        public async Task<LoginResult> LoginViaCertificateAsync(string ralreLiaUrl, int projectId, string certLogin)
        {
            return await LoginViaSsoOrAzureOrCertAsync(ralreLiaUrl, projectId, null, null, certLogin);
        }

        /// <summary>
        /// The first non-blank credential wins in the order AD, Azure, certificate; e.g. passing
        /// both adLogin and azureLogin sends only SsoLogin.
        /// </summary>
        public async Task<LoginResult> LoginViaSsoOrAzureOrCertAsync(string ralreLiaUrl, int projectId, string adLogin, string azureLogin, string certLogin)
        {
            try
            {
                if (ClientPolicy.HasSecurityProtocol())
                {
                    ServicePointManager.SecurityProtocol = ClientPolicy.GetSecurityProtocol();
                }


                BaseUrl = ralreLiaUrl;
                if (BaseUrl.EndsWith("/"))
                {
                    BaseUrl = BaseUrl.Trim('/');
                }


                var client = new RestClient($"{BaseUrl}/{projectId}/api");
                // "SSO" is a placeholder name until the display name of the signed-in account is
                // known.
                ApiClient.SetRestClient(client, this, BaseUrl, "SSO");

                RestRequest request = null;

                if (!string.IsNullOrWhiteSpace(adLogin))
                {
                    //Process Login
                    request = new RestRequest("SsoLogin");
                    request.AddHeader("ssoLogin", HttpUtility.UrlEncode(adLogin));
                }
                else if (!string.IsNullOrWhiteSpace(azureLogin))
                {
                    //Process Login
                    request = new RestRequest("AzureLogin");
                    request.AddHeader("azureLogin", HttpUtility.UrlEncode(azureLogin));
                }
                else if (!string.IsNullOrWhiteSpace(certLogin))
                {
                    //Process Login
                    request = new RestRequest("CertificateLogin");
                    // The certificate value is sent as given, while the AD and Azure values are
                    // URL-encoded.
                    request.AddHeader("certLogin", certLogin);
                }

                if (request == null)
                {
                    // With all three credentials blank this throws, and the catch below turns it
                    // into a failed LoginResult with this message.
                    throw new Exception("SSO or Azure Login Token was missing");
                }

                if (ClientPolicy.VerifyApiVersion)
                {
                    request.AddHeader("apiDllVersion", ApiVersion.MsVersion.ToString());
                }

                client.FailOnDeserializationError = false;
                var tokenResponse = await client.ExecuteAsync<string>(request);

                if (!tokenResponse.IsSuccessful)
                {
                    ApiClient.LogException(tokenResponse, request);

                    if (tokenResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        return new LoginResult(false, "Login Failed. Server not found, check Url.", projectId);
                    }

                    var msg = JsonConvert.DeserializeObject<string>(tokenResponse.Content);
                    var errMsg = tokenResponse.ErrorMessage;

                    if (tokenResponse.StatusCode == HttpStatusCode.BadRequest)
                    {
                        return string.IsNullOrWhiteSpace(msg) ?
                            new LoginResult(false, "Login Failed. Bad request, check Url", projectId) :
                            new LoginResult(false, msg, projectId);
                    }

                    if (string.IsNullOrWhiteSpace(msg))
                    {
                        msg = string.IsNullOrWhiteSpace(errMsg) ? "Unknown Error" : errMsg;
                    }


                    return new LoginResult(false, !string.IsNullOrWhiteSpace(msg) ? msg : tokenResponse.ErrorMessage, projectId);
                }

                UserAccount x = JsonConvert.DeserializeObject<UserAccount>(tokenResponse.Content);
                if (x == null)
                {
                    return new LoginResult(false, "Failed to retrieve User Account info", projectId);
                }

                projectId = x.ProjectId;
                User = x;
                var token = x.Token;

                client = new RestClient($"{BaseUrl}/{projectId}/api");
                ApiClient.SetRestClient(client, this, BaseUrl, User.DisplayName());
                ApiClient.SetAuthenticator(new JwtAuthenticator(token.Token));

                ProjectId = projectId;
                Initialise();
                Time.InitServerAndClientTime(token.CreatedAt);

                return new LoginResult(true, "Login Successful", ProjectId);
            }
            catch (Exception exception)
            {
                ApiClient.LogError(exception, "Login");
                return new LoginResult(false, exception.Message, projectId);
            }
        }

        #endregion
        #region Api Policy

        /// <summary>
        /// These settings are read when a login starts, so they must be set before calling a login
        /// method to affect the security protocol it applies.
        /// </summary>
        public void SetApiPolicy(bool ignoreSslErrors, bool bypassProxy, string useProxy, string securityProtocol)
        {
            ClientPolicy.IgnoreSslErrors = ignoreSslErrors;
            ClientPolicy.BypassProxy = bypassProxy;
            ClientPolicy.UseProxy = useProxy;
            ClientPolicy.SecurityProtocol = securityProtocol;
        }

        /// <summary>
        /// Builds fresh module instances on every successful login, all sharing ApiClient; Actions
        /// is fixed to the dashboard module type and ServiceLocator receives this Api itself.
        /// </summary>
        private void Initialise()
        {
            Dashboards = new Dashboards(ApiClient);
            Applications = new Applications(ApiClient);
            UserMigrations = new UserMigrations(ApiClient);
            Devices = new Devices(ApiClient);
            Mailboxes = new Mailboxes(ApiClient);
            Bespoke = new Bespoke(ApiClient);
            DeploymentUnits = new DeploymentUnits(ApiClient);
            Defects = new Modules.Defects(ApiClient);
            Tasks = new Modules.Tasks(ApiClient);
            Contacts = new Modules.Contacts(ApiClient);

            Links = new Projects.Links(ApiClient);
            Extensions = new Extensions(ApiClient);

            Common = new Common(ApiClient);
            Project = new Projects.Project(ApiClient);

            Actions = new Actions(ModuleType.Dashboard, ApiClient);
            Reporting = new Reporting(ApiClient);
            Emails = new Emails(ApiClient);
            Time = new TimeHelper();
            Miscellaneous = new Miscellaneous();
            ServiceLocator = new ServiceLocator(this);
        }

        /// <summary>
        /// The log path must have a directory part; Path.GetDirectoryName returns null for a null
        /// path or a root, and that case throws.
        /// </summary>
        public void StartLogging(string logfile, bool logException = true, bool logRequest = false, bool logRequestContent = false, bool logFunctionCall = false)
        {
            var logDirectory = Path.GetDirectoryName(logfile) ?? throw new InvalidEnumArgumentException("Log file name can not be null");
            // A bare file name gives an empty directory, so nothing is created and the file is
            // resolved against the working directory.
            if (logDirectory.Length > 0)
            {
                Directory.CreateDirectory(logDirectory);
            }

            // The flags select which categories ApiClient writes; by default only exceptions are
            // logged.
            ApiClient.Setup(logfile, logException, logRequest, logRequestContent, logFunctionCall);
        }

        public void LogException(Exception ex, string function)
        {
            ApiClient.LogError(ex, function);
        }
        public void LogMessage(string message)
        {
            ApiClient.LogMessage(message);
        }

        /// <summary>
        /// ProjectId holds the server's project id on success and the caller's argument on failure.
        /// </summary>
        public class LoginResult
        {
            public int ProjectId { get; set; }
            public bool Succeeded { get; set; }
            public string Message { get; set; }

            public LoginResult(bool succeeded, string message, int projectId)
            {
                ProjectId = projectId;
                Succeeded = succeeded;
                Message = message;
            }
        }
        #endregion

        /// <summary>
        /// RaiseBadRequestReceived is public so code outside this class can fire the event; with no
        /// subscribers the null-conditional call does nothing.
        /// </summary>
        public event EventHandler<BadRequestMsMessageArgs> BadRequestReceived;
        public void RaiseBadRequestReceived(BadRequestMsMessageArgs e)
        {
            BadRequestReceived?.Invoke(this, e);
        }
    }
}
