using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Applications;
using RalreLia.Shared.Modules.Devices;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Reporting;
using Xunit;
using Session = RalreLia.Api.Api;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The session jobs: log in, the licence check, messages, global search and my
    /// preferences, called the way MainViewModel and its pages call them.
    /// </summary>
    [Collection("Server")]
    public class SessionTests
    {
        /// <summary>
        /// One server is shared by every test in the "Server" collection, and data is never cleared
        /// between tests. That is why headers, words and report names are made unique.
        /// </summary>
        private readonly ServerFixture _server;

        public SessionTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task Login_TakesTheServersProjectAndToken_ThenLoadsTheProjectConfig()
        {
            var api = new Session();

            // Project 0 and a trailing slash: the server answers with alice's own project.
            var result = await api.LoginAsync(_server.Url + "/", 0, "alice", "secret");

            Assert.True(result.Succeeded, result.Message);
            Assert.Equal(1, result.ProjectId);
            // The session keeps the project the server named, not the 0 it was given.
            Assert.Equal(1, api.ProjectId);
            Assert.Equal("Alice", api.User.DisplayName());
            Assert.False(string.IsNullOrEmpty(api.User.Token.Token));
            Assert.Equal(new[] { 1, 2 }, api.User.ProjectMembership.Select(x => x.ProjectId));
            // Later calls go to the project the server named, with the token.
            var config = await api.Project.GetProjectConfigAsync();
            Assert.Equal(1, config.Project.ProjectId);
            Assert.Equal("Applications", config.Core[1].ModuleSettings.PluralName);
        }

        [Fact]
        public async Task Login_WithAWrongPassword_FailsWithTheServersMessage()
        {
            var result = await new Session().LoginAsync(_server.Url, 1, "alice", "wrong");

            Assert.False(result.Succeeded);
            Assert.Equal("Login Failed. Wrong user name or password.", result.Message);
        }

        [Fact]
        public async Task Login_ToAServerThatIsNotThere_FailsWithoutThrowing()
        {
            // Binding to port 0 gets a free port from the OS, and stopping the listener right away
            // leaves nothing listening there, so the login meets a refused connection instead of a
            // timeout.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var result = await new Session().LoginAsync($"http://127.0.0.1:{port}", 1, "alice", "secret");

            // The failure must come back as a result with a message; an exception escaping
            // LoginAsync fails the test.
            Assert.False(result.Succeeded);
            Assert.False(string.IsNullOrWhiteSpace(result.Message));
        }

        [Fact]
        public async Task LicenceCheck_AfterLogin_IsNotPassed_AndCannotBeAcceptedOrSynced()
        {
            var api = await _server.LoginAsync();

            // MainViewModel.LicenseChecks shows the acceptance popup unless Tag is true.
            var check = await api.Project.Admin.CheckLicenseAsync();
            // "is true" is also false when Tag is null or not a bool, which is how the popup
            // treats it.
            Assert.False(check.Tag is true);
            Assert.Equal(MsMessageStatus.Error, check.Status);
            Assert.False(await api.Project.Admin.AcceptLicenseAsync());
            Assert.Equal("Failed to get CustomerKey", (await api.Project.Admin.SyncWithLicenseServer()).Header);
        }

        [Fact]
        public async Task CheckMessages_GivesNewMessagesOnce()
        {
            var api = await _server.LoginAsync();
            // The Guid keeps messages sent by other runs or tests from matching the Single check
            // below.
            var header = "Import finished " + Guid.NewGuid();
            Assert.True(await api.Project.Accounts.SendMessageAsync(new MsMessage(header, "12 rows", MsMessageStatus.Success)));

            // As the message timer does: the first check looks back 7 days, the next from server time.
            var first = await api.Project.Accounts.CheckMessagesAsync(false, DateTime.Now.AddDays(-7));
            var next = await api.Project.Accounts.CheckMessagesAsync(false, api.Time.GetServerTimeNow());

            var message = Assert.Single(first, x => x.Header == header);
            Assert.Equal(MsMessageStatus.Success, message.Status);
            // The second check starts from server time after the send, so the same message must
            // not come back a second time.
            Assert.DoesNotContain(next, x => x.Header == header);
        }

        [Fact]
        public async Task GlobalSearch_FindsItemsOfEveryModuleByText()
        {
            var api = await _server.LoginAsync();
            // The random suffix means only the two items created here contain the word. The count
            // of 2 depends on that.
            var word = "Quill" + Guid.NewGuid().ToString("N")[..6];
            var app = await api.Applications.Crud.CreateAsync(new NewApplication(word + " Editor"));
            var device = await api.Devices.Crud.CreateAsync(new NewDevice { HostName = "PC-" + word });
            // This item does not contain the word, so it must not appear in the results.
            await api.Applications.Crud.CreateAsync(new NewApplication("Other"));

            // The search text is lower case but the names are mixed case, so matching must ignore
            // case.
            var result = await api.Common.GlobalSearchAsync(word.ToLowerInvariant());

            Assert.Equal(word.ToLowerInvariant(), result.SearchText);
            Assert.Equal(2, result.Results.Count);
            Assert.Contains(result.Results, x => x.ModuleId == (int)ModuleType.Applications && x.Id == app.AppId && x.Title == word + " Editor");
            Assert.Contains(result.Results, x => x.ModuleId == (int)ModuleType.Devices && x.Id == device.DeviceId);
        }

        [Fact]
        public async Task MyPreferences_EventAndReportAlertsAreSavedAndRemoved()
        {
            var api = await _server.LoginAsync(projectId: 2);
            // MyPrefsReportAlertWindow lists the caller's reports from the project config.
            var dmr = new DataMiningReport((int)ModuleType.Devices) { ReportDescription = { ReportName = ServerFixture.Unique("Weekly") } };
            var reportId = (await api.Reporting.SaveDataminingReportSchemaAsync(dmr, false)).InstanceId;
            var report = Assert.Single((await api.Project.GetProjectConfigAsync()).DataminingReports, x => x.ReportDescription.ReportId == reportId);

            await api.Project.MyPrefs.UpdateMyPrefsEventAlertsAsync(new MyPrefsEvent { ModuleId = 1, EventTriggerId = 3, SendEmail = true });
            await api.Project.MyPrefs.UpdateMyPrefsReportAlertsAsync(new MyPrefsReports { ReportId = report.ReportDescription.ReportId, Interval = ScheduleInterval.Every15Min });

            var alert = Assert.Single(await api.Project.MyPrefs.GetMyPrefsEventAlertsAsync());
            Assert.True(alert.AlertId > 0 && alert.EventTriggerId == 3 && alert.SendEmail);
            Assert.Equal(ScheduleInterval.Every15Min, Assert.Single(await api.Project.MyPrefs.GetMyPrefsReportAlertsAsync()).Interval);
            // Another user of the project does not see them.
            var bob = await _server.LoginAsync("bob", "pw", 2);
            Assert.Empty(await bob.Project.MyPrefs.GetMyPrefsEventAlertsAsync());

            // MyPreferencesViewModel.DeleteEventAlert: the same update, with DeleteThis.
            alert.DeleteThis = true;
            // The alert read back carries its server-assigned AlertId, which tells the update
            // which row to delete.
            await api.Project.MyPrefs.UpdateMyPrefsEventAlertsAsync(alert);
            Assert.Empty(await api.Project.MyPrefs.GetMyPrefsEventAlertsAsync());
        }
    }
}
