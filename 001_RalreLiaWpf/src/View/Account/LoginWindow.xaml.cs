/*
 * Signs a user into a server in one of three ways: username and password, the current Windows
 * identity, or an Azure account obtained through an interactive embedded-browser prompt.
 * Successful logins are remembered per server URL. On load the window takes a URL from the client
 * policy, or else the first known URL, and tries an automatic login with the stored preferences
 * for it; picking a URL in the combo does the same. Each way makes up to three attempts with
 * different project ids, first a command-line id, then a remembered or URL-suffixed id, and
 * finally project 0 when the server reports the user is not a member. A successful attempt puts
 * the API back on the shared MainViewModel, saves or removes the stored preferences according to
 * RememberMe, and sets IsLoggedIn, which broadcasts a LoginEvent; failures are reported as
 * MsMessage alerts through the messenger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Telerik.Windows.Controls;
using RalreLia.Api;
using RalreLia.Api.Helpers;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Account;
using RalreLia.Wpf.Project.Messages.SharedMessages;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.ViewModel;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Desktop;
using Newtonsoft.Json;
using LoginEvent = RalreLia.Wpf.Project.Messages.SharedMessages.LoginEvent;
using LoginResult = RalreLia.Api.Api.LoginResult;

namespace RalreLia.Wpf.View.Account
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : INotifyPropertyChanged
    {
        /// <summary>
        /// StringCipher encrypts the Windows and Azure login tokens with this key, and AzureAuth
        /// decrypts a remembered Azure token with it, so the stored token can only be read back
        /// under this same key.
        /// </summary>
        private const string LoginCipherKey = "REPLACE_WITH_CIPHER_KEY";

        private bool _rememberMe;
        private bool _autoLogin;
        private bool _isLoggedIn;
        private List<string> _knownServerUrls;



        public bool RememberMe
        {
            get { return _rememberMe; }
            set
            {
                _rememberMe = value;
                OnPropertyChanged(nameof(RememberMe));

                // Every write to RememberMe overwrites AutoLogin, so code that needs different
                // values must set AutoLogin after RememberMe.
                AutoLogin = RememberMe; // if you are going to remember, then you need to login automatically the next time!
            }
        }

        public bool AutoLogin
        {
            get { return _autoLogin; }
            set
            {
                _autoLogin = value;
                OnPropertyChanged(nameof(AutoLogin));
            }
        }

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set
            {
                _isLoggedIn = value;
                OnPropertyChanged(nameof(IsLoggedIn));

                // The LoginEvent is sent on every write, even when the value does not change, and
                // carries ClientPolicy.Shortcut with it; Logout depends on the false value being
                // broadcast.
                WeakReferenceMessenger.Default.Send(new LoginEvent(IsLoggedIn) {ShortcutProvided = ClientPolicy.Shortcut});
            }
        }

        public List<string> KnownServerUrls
        {
            get { return _knownServerUrls; }
            set
            {
                _knownServerUrls = value;
                // Callers replace the whole list instead of changing it in place, so that this
                // notification fires and the bound combo refreshes.
                OnPropertyChanged(nameof(KnownServerUrls));
            }
        }

        public LoginWindow()
        {
            InitializeComponent();
           
        }
        
        private void LoginWindow_OnLoaded(object sender, RoutedEventArgs e)
        {

            KnownServerUrls = UserPrefsFactory.GetServerUrls();

                // Native login is the default selection; TryAutoLoginUser may then switch the
                // radios to Windows or Azure according to the stored preferences.
                MsLoginRdo.IsChecked = true;
                AdLoginRdo.IsChecked = false;


            //see if client has auto login configured
            if (!string.IsNullOrWhiteSpace(ClientPolicy.ServerUrl))
            {
                ClientPolicy.ServerUrl = ClientPolicy.ServerUrl.TrimSafe().Trim('/');

                // check if we know this url already
                var url = KnownServerUrls.FirstOrDefault(x => x.Equals(ClientPolicy.ServerUrl, StringComparison.OrdinalIgnoreCase));
                // A case-insensitive match uses the stored spelling of the URL, so the preference
                // lookup finds the existing entry; otherwise the policy URL is used as it is.
                TryAutoLoginUser(url ?? ClientPolicy.ServerUrl);
                
            }
            else if (KnownServerUrls.Any())
            {
                // With no policy URL, the first known server is tried; with no known servers,
                // nothing is attempted.
                TryAutoLoginUser(KnownServerUrls.First());
            }
            
        }

        
        /// <summary>
        /// Loads the preferences stored for the URL, shows that URL, and chooses the login route
        /// from the stored WindowsAuth and AzureAuth flags, with native login as the fallback.
        /// Native login also checks AutoLogin and expiry first.
        /// </summary>
        public void TryAutoLoginUser(string loginServerUrl)
        {
            UserPrefsStore login = UserPrefsFactory.GetUserPrefs(loginServerUrl);
            var serverUrl = login.ServerUrl;

            // The handler is detached while Text is set, so the change cannot re-enter this method
            // through InstanceBox_OnSelectionChanged.
            ServerUrlCombo.SelectionChanged -= InstanceBox_OnSelectionChanged;
            ServerUrlCombo.Text = serverUrl;
            ServerUrlCombo.SelectionChanged += InstanceBox_OnSelectionChanged;

            
            if(login.WindowsAuth){

                // switch to windows login
                AdLoginRdo.IsChecked = true;
                AzLoginRdo.IsChecked = false;
                MsLoginRdo.IsChecked = false;

                UsernameBox.Text = "";
                PasswordBox.Password = "";

                RememberMe = true;
                AutoLogin = true;
                // Project 0 means no forced project, so WindowsAuth falls back to the command-line
                // project and then the remembered one.
                WindowsAuth(serverUrl, 0);
            }
            else if(login.AzureAuth)
            {
                // switch to azure login
                AzLoginRdo.IsChecked = true;
                AdLoginRdo.IsChecked = false;
                MsLoginRdo.IsChecked = false;

                UsernameBox.Text = "";
                PasswordBox.Password = "";

                RememberMe = true;
                AutoLogin = true;
                // An expired Azure entry passes an empty token, which makes AzureAuth open the
                // interactive prompt; otherwise the stored encrypted token is reused without a
                // prompt.
                AzureAuth(login.IsExpired() ? "" : login.Password, serverUrl, 0 );
            }
            else
            {
                // switch to native login
                MsLoginRdo.IsChecked = true;
                AzLoginRdo.IsChecked = false;
                AdLoginRdo.IsChecked = false;

                var username = login.Username;
                var prevPassword = login.GetPassword();
                UsernameBox.Text = username;
                // Eight asterisks mask the field instead of the real password; the Windows and
                // Azure failure paths clear the field by matching this exact string.
                PasswordBox.Password = "********";
                RememberMe = true;
                AutoLogin = true;

                // The username stays filled in, but no login is made when auto-login is off or the
                // entry has expired; the mask is cleared so the user must type the password.
                if (!login.AutoLogin || login.IsExpired())
                {
                    PasswordBox.Password = "";
                    return;
                }

                if(string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(prevPassword) || string.IsNullOrWhiteSpace(serverUrl))
                {
                    PasswordBox.Password = "";
                    return;
                }
                // A forceProjectId of 0 lets the remembered ProjectId and the command-line id take
                // effect.
                RalreLiaAuth(serverUrl, username, prevPassword, login.ProjectId, 0);
            }
            

        }

        /// <summary>
        /// A nonzero forceProjectId, taken from a URL suffix, overrides both the command-line id
        /// and the remembered projectId. Example: ArgProjectId 5, remembered 3, force 0 tries
        /// project 5, then 3, then 0 if the server replies "not a member". With force 7, the first
        /// two attempts both use 7.
        /// </summary>
        private async void RalreLiaAuth(string serverUrl, string username, string password, int projectId, int forceProjectId)
        {
            LoginResult result = null;
            if(ClientPolicy.ArgProjectId != 0)
            {
                result = await PerformLoginNative(serverUrl, forceProjectId == 0 ? ClientPolicy.ArgProjectId : forceProjectId, username, password);
            }
            if (result == null || !result.Succeeded)
            {
                result = await PerformLoginNative(serverUrl, forceProjectId == 0 ? projectId : forceProjectId, username, password);
            }
            // The third attempt happens only for a non-member failure; project 0 asks the server
            // for the user's default project, and the user can switch projects afterwards.
            if (!result.Succeeded  && !string.IsNullOrWhiteSpace(result.Message) && result.Message.Contains("not a member"))
            {
                result = await PerformLoginNative(serverUrl, 0, username, password); // default project, you will have to switch
            }
            if (!result.Succeeded)
            {
                // A message containing this marker is replaced by a fixed notice; any other
                // message is shown unchanged.
                LoginAlertBar(result.Message.Contains("#b50f4") ? "RalreLia is being updated. Please close this App and try again in a few minutes." : result.Message, MsMessageStatus.Error);
            }
        }

        /// <summary>
        /// Builds an SSO token from the current Windows account, encrypts it, and logs in with the
        /// same three-step project fallback as native login. The projectId argument is a forced id,
        /// with 0 meaning none.
        /// </summary>
        private async void WindowsAuth(string serverUrl, int projectId)
        {
            var user = WindowsIdentity.GetCurrent();
            // Only a real, authenticated user account may log in; guest, system and anonymous
            // identities are refused before any request is made.
            if (!user.IsAuthenticated || user.IsAnonymous || user.IsGuest || user.IsSystem)
            {
                LoginAlertBar("Invalid Windows Account. Account must not be a Guest, System or Anonymous account", MsMessageStatus.Error);
                return;
            }
            // The token holds the account name and the SID string; it is serialised to JSON and
            // then encrypted so that it can go to the server as one opaque string.
            SsoLoginToken ssoLogin = new SsoLoginToken(user.Name, user.User?.ToString());
            var login = StringCipher.Encrypt(JsonConvert.SerializeObject(ssoLogin), LoginCipherKey);

            // These preferences are used only for the remembered ProjectId in the second attempt.
            UserPrefsStore prefs = UserPrefsFactory.GetUserPrefs(serverUrl);
          
            if (string.IsNullOrWhiteSpace(serverUrl))
            {
                LoginAlertBar("A server url is required", MsMessageStatus.Error);
                return;
            }

            LoginResult result = null;
            if (ClientPolicy.ArgProjectId != 0)
            {
                // ssoLogin.Username() is the name passed on to RememberServer when the login
                // succeeds.
                result = await PerformLoginWindows(serverUrl, projectId == 0 ? ClientPolicy.ArgProjectId : projectId, ssoLogin.Username(), login);
            }
            if (result == null || !result.Succeeded)
            {
                result = await PerformLoginWindows(serverUrl, projectId == 0 ? prefs.ProjectId : projectId, ssoLogin.Username(), login);
            }

            if(!result.Succeeded && result.Message.Contains("not a member"))
            {
                result = await PerformLoginWindows(serverUrl, 0, ssoLogin.Username(), login); // default project, you will have to switch
            }

            if (!result.Succeeded)
            {
                // The mask may still be showing from an earlier auto-fill, so it is cleared so
                // that a later native login cannot send the asterisks as a password.
                if (PasswordBox.Password == "********")
                {
                    PasswordBox.Password = "";
                }
                LoginAlertBar(result.Message, MsMessageStatus.Error);
            }
        }
        
        /// <summary>
        /// prevAuthToken is the encrypted AzureLoginToken JSON saved by RememberServer; when it is
        /// empty, or cannot be read back, the user gets an interactive Azure sign-in instead. The
        /// token is then re-encrypted and sent with the same three-step project fallback.
        /// </summary>
        private async void AzureAuth(string prevAuthToken, string serverUrl, int projectId)
        {

            UserPrefsStore prefs = UserPrefsFactory.GetUserPrefs(serverUrl);
            
            if (string.IsNullOrWhiteSpace(serverUrl))
            {
                LoginAlertBar("A server url is required", MsMessageStatus.Error);
                return;
            }

            AzureLoginToken azureLogin = null;

            // fallback to previous login
            if (!string.IsNullOrWhiteSpace(prevAuthToken))
            {
                try
                {
                    var deCipher = StringCipher.Decrypt(prevAuthToken, LoginCipherKey);
                    var prevAuth = JsonConvert.DeserializeObject<AzureLoginToken>(deCipher);

                    if (prevAuth != null)
                    {
                        // Only the username and object id are carried over from the remembered
                        // token into a new token.
                        azureLogin = new AzureLoginToken(prevAuth.Username, prevAuth.AzureObjectId);
                    }
                }
                catch
                {
                    // The alert is shown but the method goes on, so a damaged remembered token
                    // falls through to the interactive prompt below.
                    LoginAlertBar("Invalid Remembered Azure Login", MsMessageStatus.Error);
                }
            }

            if (azureLogin == null)
            {
                AuthenticationResult azAuth = await TryGetAzureAuth(serverUrl);

                if (azAuth == null)
                {
                    LoginAlertBar("Invalid Azure Login", MsMessageStatus.Error);
                    return;
                }

                // The object id comes from the account's HomeAccountId, which identifies the same
                // user across sign-ins.
                azureLogin = new AzureLoginToken(azAuth.Account.Username, azAuth.Account.HomeAccountId.ObjectId);
            }

            // On success PerformLoginAzure stores this encrypted string as the password, which is
            // what the next automatic login decrypts.
            var login = StringCipher.Encrypt(JsonConvert.SerializeObject(azureLogin), LoginCipherKey);

            LoginResult result = null;
            if (ClientPolicy.ArgProjectId != 0)
            {
                result = await PerformLoginAzure(serverUrl, projectId == 0 ? ClientPolicy.ArgProjectId : projectId, azureLogin.Username, login);
            }
            if (result == null || !result.Succeeded)
            {
                result = await PerformLoginAzure(serverUrl, projectId == 0 ? prefs.ProjectId : projectId, azureLogin.Username, login);
            }

            if (!result.Succeeded && result.Message.Contains("not a member"))
            {
                result = await PerformLoginAzure(serverUrl, 0, azureLogin.Username, login); // default project, you will have to switch
            }

            if (!result.Succeeded)
            {
                if (PasswordBox.Password == "********")
                {
                    PasswordBox.Password = "";
                }
                LoginAlertBar(result.Message, MsMessageStatus.Error);
            }
        }

        private void InstanceBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a selected item that is a string starts an auto-login; a selection that adds no
            // item does nothing.
            if(e.AddedItems.Count > 0 && e.AddedItems[0] is string serverUrl)
            {
                TryAutoLoginUser(serverUrl);
            }

        }

        /// <summary>
        /// Reads the Azure client settings from the server for project 0, builds an MSAL public
        /// client that uses an embedded browser, and acquires a token interactively. Returns null,
        /// after an alert, when Azure is not configured or when any step throws.
        /// </summary>
        private async Task<AuthenticationResult> TryGetAzureAuth(string serverUrl)
        {
            AuthenticationResult result = null;

            try
            {
                // The settings come from the server itself, so the client id, redirect URI and
                // authority are whatever that server provides.
                AzureLoginToken azConfig = await Ioc.Default.GetService<MainViewModel>().Api.GetAzureConfigAsync(serverUrl, 0);

                if(!azConfig.HasAzureConfig())
                {
                    LoginAlertBar("Azure Authentication has not been configured for RalreLia.", MsMessageStatus.Error);
                    return null;
                }

                // Create a public client application using the clientId and authority

                var cca = PublicClientApplicationBuilder.Create(azConfig.ClientId)
                    .WithRedirectUri(azConfig.RedirectUri) // embedded browser
                    .WithWindowsEmbeddedBrowserSupport()
                    .WithAuthority(new Uri(azConfig.Authority), true)
                    .Build();

                // Define the permissions you want to acquire
                var scopes = new List<string>();

                // Acquire the token interactively
                result = await cca.AcquireTokenInteractive(scopes)
                    .WithUseEmbeddedWebView(true) 
                    .ExecuteAsync();

                var accessToken = result.AccessToken;
            }
            catch (Exception ex)
            {
                LoginAlertBar(ex.Message, MsMessageStatus.Error);
            }

            // Still null here if the interactive call threw, for example when the user closes the
            // prompt.
            return result;
        }

        #region Requests
        private void SsoLogin_OnClick(object sender, RoutedEventArgs e)
        {
            var instanceBox = ServerUrlCombo.Text;

            if (string.IsNullOrWhiteSpace(instanceBox))
            {
                LoginAlertBar("A server url is required", MsMessageStatus.Error);
                return;
            }
            
            instanceBox = GetProjectIdFromServerUrl(instanceBox, out int projectId);

            WindowsAuth(instanceBox, projectId);
        }

        
        private void AzureLogin_OnClick(object sender, RoutedEventArgs e)
        {
            var instanceBox = ServerUrlCombo.Text;

            if (string.IsNullOrWhiteSpace(instanceBox))
            {
                LoginAlertBar("A server url is required", MsMessageStatus.Error);
                return;
            }
           
            instanceBox = GetProjectIdFromServerUrl(instanceBox, out int projectId);

            // An empty token always forces the interactive Azure prompt for a button click.
            AzureAuth("", instanceBox, projectId);
        }

        private void Login_OnClick(object sender, RoutedEventArgs e)
        {
            var instanceBox = ServerUrlCombo.Text;
            var usernameBox = UsernameBox.Text;
            var passwordBox = PasswordBox.Password;


            if (string.IsNullOrWhiteSpace(instanceBox))
            {
                LoginAlertBar("A server url is required", MsMessageStatus.Error);
                return;
            }

            if (string.IsNullOrWhiteSpace(usernameBox) || string.IsNullOrWhiteSpace(passwordBox))
            {
                LoginAlertBar("Username and Password are required", MsMessageStatus.Error);
                return;
            }

            // The suffix is removed before the preference lookup, so preferences are keyed by the
            // bare server URL.
            instanceBox = GetProjectIdFromServerUrl(instanceBox, out int projectId);

            UserPrefsStore login = UserPrefsFactory.GetUserPrefs(instanceBox);

            // The remembered project is passed as the fallback, and the URL suffix, if any, as the
            // forced project.
            RalreLiaAuth(instanceBox, usernameBox, passwordBox, login.ProjectId, projectId);

        }

        private string GetProjectIdFromServerUrl(string serverUrl, out int projectId)
        {
            projectId = 0;

            if (string.IsNullOrWhiteSpace(serverUrl))
            {
                return "";
            }

            // if server has a prefix after the last '/', then we are forcing a projectId
            if (!serverUrl.Contains("/")) return serverUrl;

            if (int.TryParse(serverUrl.Substring(serverUrl.LastIndexOf('/') + 1), out projectId))
            {
                serverUrl = serverUrl.Substring(0, serverUrl.LastIndexOf('/'));
            }
            
            return serverUrl;
        }


        /// <summary>
        /// Runs the login on the thread pool while the busy indicator is shown. A failed result is
        /// returned without touching state; a success updates the view model, the preferences and
        /// IsLoggedIn.
        /// </summary>
        private async Task<LoginResult> PerformLoginNative(string url, int projectId, string username, string password)
        {
            var api = Ioc.Default.GetService<MainViewModel>().Api;
            
            IsBusy.IsBusy = true;
            var task = Task.Run(() => api.LoginAsync(url, projectId, username, password));
            var loginResult = await task;

            if (!loginResult.Succeeded)
            {
                IsBusy.IsBusy = false;
                return loginResult;
            }

            var vm = Ioc.Default.GetService<MainViewModel>();
            vm.Api = api;

            // The preferences are saved under the URL and project the API reports after login,
            // which can differ from the arguments, for example when project 0 is resolved to the
            // user's default.
            RememberServer(api.BaseUrl, api.ProjectId, username, password, "Native");

            IsBusy.IsBusy = false;
            // Set last, after the preferences are written, because the LoginEvent this sends may
            // cause listeners to act on the logged-in state.
            IsLoggedIn = loginResult.Succeeded;
            return loginResult;

        }

        private async Task<LoginResult> PerformLoginWindows(string url, int projectId, string username, string adLogin)
        {
            var api = Ioc.Default.GetService<MainViewModel>().Api;
            
            IsBusy.IsBusy = true;
            var task = Task.Run(() => api.LoginViaSsoAsync(url, projectId, adLogin));
            var loginResult = await task;

            if (!loginResult.Succeeded)
            {
                IsBusy.IsBusy = false;
                return loginResult;
            }

            var vm = Ioc.Default.GetService<MainViewModel>();
            vm.Api = api;

            // The encrypted SSO token is passed along, but the Windows branch of RememberServer
            // stores an empty password instead.
            RememberServer(api.BaseUrl, api.ProjectId, username, adLogin, "Windows");

            IsBusy.IsBusy = false;
            IsLoggedIn = loginResult.Succeeded;
            return loginResult;

        }

        private async Task<LoginResult> PerformLoginAzure(string url, int projectId, string username, string token)
        {
            var api = Ioc.Default.GetService<MainViewModel>().Api;

            IsBusy.IsBusy = true;
            var task = Task.Run(() => api.LoginViaAzureAsync(url, projectId, token));
            var loginResult = await task;

            if (!loginResult.Succeeded)
            {
                IsBusy.IsBusy = false;
                return loginResult;
            }

            var vm = Ioc.Default.GetService<MainViewModel>();
            vm.Api = api;

            // The encrypted Azure token is stored directly as the password, so the next AzureAuth
            // can decrypt and reuse it.
            RememberServer(api.BaseUrl, api.ProjectId, username, token, "Azure");

            IsBusy.IsBusy = false;
            IsLoggedIn = loginResult.Succeeded;
            return loginResult;

        }

        /// <summary>
        /// The preferences returned by the parameterless lookup are updated with the new project
        /// and auto-login is turned on, so that the restarted client logs in to that project.
        /// </summary>
        public void SwitchProject(int projectId)
        {
            // Login the same host username and password with another project id
            UserPrefsStore login = UserPrefsFactory.GetUserPrefs();
            login.ProjectId = projectId;
            login.LastLogin = DateTime.Now;
            login.AutoLogin = true;
            UserPrefsFactory.UpdateUserPrefs(login);

            RestartClient.Restart(projectId);
        }

        /// <summary>
        /// Writes or removes the stored entry for a server after a successful login. The loginType
        /// string chooses the auth flags, the expiry and how the secret is stored; any value other
        /// than "Windows" or "Azure" is treated as native.
        /// </summary>
        void RememberServer(string loginUrl, int projectId, string username, string password, string loginType)
        {
            // if dont remember, remove server
            if (!RememberMe)
            {
                // When RememberMe is off, any existing entry for this URL is deleted, so an
                // unticked box also clears earlier saved details.
                UserPrefsFactory.RemoveUserPrefs(loginUrl);
                return;
            }

            // otherwise add/change
            UserPrefsStore login = UserPrefsFactory.GetUserPrefs(loginUrl); // doesnt matter if found previous, we are overwriting
            switch (loginType)
            {
                case "Windows":
                    login.WindowsAuth = true;
                    login.AzureAuth = false;
                    // The entry expires at once, which is harmless because the Windows branch of
                    // TryAutoLoginUser never checks IsExpired.
                    login.SetExpiry(DateTime.UtcNow);
                    login.Password = ""; // windows login will automatically log the user in
                    break;
                case "Azure":
                    login.WindowsAuth = false;
                    login.AzureAuth = true;
                    // An Azure token is reused for one day; after that, TryAutoLoginUser passes an
                    // empty token and the user is prompted again.
                    login.SetExpiry(DateTime.UtcNow.AddDays(1));
                    login.Password = password;
                    break;
                default:
                    login.WindowsAuth = false;
                    login.AzureAuth = false;
                    login.SetExpiry(DateTime.UtcNow.AddDays(14));
                    // The native password goes through SetPassword and is read back with
                    // GetPassword, unlike the Azure token, which is assigned to Password directly;
                    // a native entry expires after 14 days.
                    login.SetPassword(password);
                    break;
            }
            
            // This is always true here, because the false case returned above.
            login.RememberMe = RememberMe;
            login.AutoLogin = AutoLogin;
            login.LastLogin = DateTime.Now;
            login.ProjectId = projectId;
            login.Username = username;
            
            UserPrefsFactory.UpdateUserPrefs(login);
        }

        void ForgetRememberMe()
        {
            // Clears the auth flags, auto-login and stored secret, but keeps the username, project
            // and URL, so the window still pre-fills the user after a restart.
            UserPrefsStore login = UserPrefsFactory.GetUserPrefs();
            login.WindowsAuth = false;
            login.AzureAuth = false;
            login.AutoLogin = false;
            login.Password = "";
            UserPrefsFactory.UpdateUserPrefs(login);
        }

        public void Logout()
        {
            IsBusy.IsBusy = true;
            IsLoggedIn = false; //must come first to reset usercontrol
            ForgetRememberMe();
            // A null project lets the restarted client use its normal project choice.
            RestartClient.Restart(null);
        }

        #endregion

        #region Events

        private void LoginAlertBar(string message, MsMessageStatus status)
        {
            // The alert is sent through the messenger so that any listening view can display it.
            WeakReferenceMessenger.Default.Send(new MsMessage(message, status, 500));
        }

        private void ClearMyData_OnButtonClick(object sender, EventArgs e)
        {
            // Wipe out the database
            UserPrefsFactory.ClearAllUserPrefs();
            UsernameBox.Text = "";
            PasswordBox.Password = "";

            // visually clear url list
            KnownServerUrls = new List<string>();

            LoginAlertBar("All User Data Removed", MsMessageStatus.Success);
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no argument, CallerMemberName supplies the calling property's name; the setters
        /// here pass nameof explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        
    }
}
