using System;

namespace RalreLia.Api
{
    /// <summary>
    /// The version of this client library, sent to the server at login and compared with the
    /// server's version.
    /// </summary>
    public static class ApiVersion
    {
        public static Version MsVersion { get; } = typeof(ApiVersion).Assembly.GetName().Version;
    }
}
