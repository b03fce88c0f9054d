namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// Serves two ends: the server's cloud sign-in configuration (ClientId, Authority,
    /// RedirectUri), and the signed-in cloud account (Username, AzureObjectId) that is sent back
    /// as the login value.
    /// </summary>
    public class AzureLoginToken
    {
        public string Username { get; set; }
        public string AzureObjectId { get; set; }

        public string ClientId { get; set; }
        public string Authority { get; set; }
        public string RedirectUri { get; set; }

        public AzureLoginToken()
        {
        }

        public AzureLoginToken(string username, string azureObjectId)
        {
            Username = username;
            AzureObjectId = azureObjectId;
        }

        /// <summary>
        /// The configuration is usable only when both the client id and the authority are set.
        /// </summary>
        public bool HasAzureConfig()
        {
            return !string.IsNullOrWhiteSpace(ClientId) && !string.IsNullOrWhiteSpace(Authority);
        }
    }
}
