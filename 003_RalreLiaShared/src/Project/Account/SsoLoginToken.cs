namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// The signed-in Windows account sent as the Windows (SSO) login value: its name as
    /// DOMAIN\user and its security identifier.
    /// </summary>
    public class SsoLoginToken
    {
        public string WindowsUsername { get; set; }
        public string WindowsSid { get; set; }

        public SsoLoginToken()
        {
        }

        public SsoLoginToken(string windowsUsername, string windowsSid)
        {
            WindowsUsername = windowsUsername;
            WindowsSid = windowsSid;
        }

        /// <summary>
        /// The user name without its domain, e.g. "jsmith" for "CONTOSO\jsmith".
        /// </summary>
        public string Username()
        {
            var name = WindowsUsername ?? "";
            return name.Substring(name.LastIndexOf('\\') + 1);
        }
    }
}
