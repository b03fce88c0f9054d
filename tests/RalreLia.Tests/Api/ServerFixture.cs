using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using RalreLia.Shared.Modules.Applications;
using Xunit;
using Session = RalreLia.Api.Api;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The server stand-in, started in this process on a loopback port the system picks, with the
    /// sample project settings beside it and alice (project 1, also a member of project 2) and bob
    /// (project 2 only).
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public const string Users = """
            [ { "UserName": "alice", "Password": "secret", "FirstName": "Alice", "Email": "alice@example.test", "ProjectId": 1,
                "ProjectMembership": [ { "ProjectId": 1, "ProjectName": "Main" }, { "ProjectId": 2, "ProjectName": "Second" } ] },
              { "UserName": "bob", "Password": "pw", "ProjectId": 2 } ]
            """;

        private readonly string _usersFile = Path.GetTempFileName();

        /// <summary>stubs/RalreLiaServer/settings.json, found from the test's folder upwards.</summary>
        public static readonly string Settings = Path.Combine(
            Enumerable.Range(0, 8).Select(n => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, string.Concat(Enumerable.Repeat("../", n)))))
                .First(x => File.Exists(Path.Combine(x, "stubs/RalreLiaServer/settings.json"))), "stubs/RalreLiaServer/settings.json");
        private WebApplication _app;

        public string Url { get; private set; }

        public ServerFixture()
        {
            File.WriteAllText(_usersFile, Users);
            Start("http://127.0.0.1:0");
        }

        /// <summary>(Re)starts the server, empty, on the given address.</summary>
        public void Start(string url)
        {
            _app = RalreLia.Stubs.Server.Program.Start(new[] { "--urls", url, "--users", _usersFile, "--project", Settings, "--Logging:LogLevel:Default=Warning" });
            Url = _app.Urls.First();
        }

        public void Stop()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }

        /// <summary>A name no other test gives, as the tests share one server.</summary>
        public static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N")[..8];

        /// <summary>New applications of the given names, as the grid's New command creates them.</summary>
        public static async Task<List<int>> NewApplicationsAsync(Session api, params string[] names)
        {
            var ids = new List<int>();
            foreach (var name in names)
            {
                ids.Add((await api.Applications.Crud.CreateAsync(new NewApplication(name))).AppId);
            }
            return ids;
        }

        /// <summary>A session signed in the way LoginWindow does it (Api.LoginAsync).</summary>
        public async Task<Session> LoginAsync(string user = "alice", string password = "secret", int projectId = 1)
        {
            var api = new Session();
            var result = await api.LoginAsync(Url, projectId, user, password);
            Assert.True(result.Succeeded, result.Message);
            return api;
        }

        public void Dispose()
        {
            Stop();
            File.Delete(_usersFile);
        }
    }

    /// <summary>
    /// All Api tests share one server and run one after another (ClientPolicy is process-wide).
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
