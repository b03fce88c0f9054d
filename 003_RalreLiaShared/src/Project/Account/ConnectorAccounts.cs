using System.Collections.Generic;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// The built-in service accounts that connectors and scripts run as. They are never offered as
    /// owners or team members.
    /// </summary>
    public static class ConnectorAccounts
    {
        public class ConnectorAccount
        {
            public string Username { get; set; }
            public string Description { get; set; }

            public ConnectorAccount(string username, string description)
            {
                Username = username;
                Description = description;
            }
        }

        public static readonly List<ConnectorAccount> AccTypes = new List<ConnectorAccount>
        {
            new ConnectorAccount("ApiAccount", "Account that scripts and connectors run as")
        };
    }
}
