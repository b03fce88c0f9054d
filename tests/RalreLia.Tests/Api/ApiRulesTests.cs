/*
 * Checks the client Api's own rules against a live test server and the static ClientPolicy. The
 * session tests log in through the shared ServerFixture. The forget-token test starts its own
 * fixture, because it stops and restarts its server. The policy tests feed ClientPolicy
 * command-line arguments, a shortcut file or a ClientPolicy.json file. ClientPolicy keeps its
 * values in static members, so each policy test calls ResetPolicy in a finally block to keep them
 * out of later tests. The last test feeds TimeHelper a server time and checks that its clock runs
 * on from it.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using RalreLia.Api.Helpers;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using Xunit;
using Session = RalreLia.Api.Api;

namespace RalreLia.Tests.Api
{
    /// <summary>
    /// The Api's own rules the jobs rest on: tokens and 401s, bad-request messages, the start-up
    /// client policy and the server clock.
    /// </summary>
    [Collection("Server")]
    public class ApiRulesTests
    {
        /// <summary>
        /// Shared by every test in the "Server" collection, so a test that stops or restarts a
        /// server must use its own fixture instead of this one.
        /// </summary>
        private readonly ServerFixture _server;

        public ApiRulesTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public async Task LoginViaToken_OpensASessionWithATokenMadeByAnother()
        {
            var api = await _server.LoginAsync();
            // One logged-in session mints a login token for another account, valid for one hour of
            // client local time.
            var token = await api.Project.Accounts.CreateLoginTokenAsync("alice", "secret", DateTime.Now.AddHours(1));

            var other = new Session();
            // A fresh Session that has never logged in uses only the url, the value 1 and the
            // token to open its own session.
            var result = await other.LoginViaTokenAsync(_server.Url, 1, token);

            Assert.True(result.Succeeded, result.Message);
            Assert.Equal("alice", other.User.UserName);
            // After the token login the session holds a different token from the one it was given,
            // so the token it presented is not kept as its own.
            Assert.NotEqual(token, other.User.Token.Token);
        }

        [Fact]
        public async Task AfterTheServerForgetsTheToken_CallsThrowUnauthorized_ButTheMessagePollDoesNot()
        {
            // A unique temp folder, so the client log and the error log written next to it can
            // both be deleted afterwards.
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // A private server, because stopping the shared one would break the other tests in the
            // collection.
            using var server = new ServerFixture();
            try
            {
                var api = await server.LoginAsync();
                // MainViewModel starts logging with exceptions on; that is what makes failures throw.
                api.StartLogging(Path.Combine(dir, "client.log"));
                // Restarting on the same url makes the server forget the token the client still
                // holds.
                server.Stop();
                server.Start(server.Url);

                // The message poll yields null instead of throwing, even though logging has
                // exceptions on.
                Assert.Null(await api.Project.Accounts.CheckMessagesAsync(false, DateTime.Now));
                // An ordinary call reports the server's 401 as an UnauthorizedAccessException.
                await Assert.ThrowsAsync<UnauthorizedAccessException>(() => api.Dashboards.GetMyDashboardListAsync());
            }
            finally
            {
                // The log writer joins its error-log name with '\', a file beside the folder here.
                Directory.Delete(dir, true);
                File.Delete(dir + "\\client_Error.log");
            }
        }

        [Fact]
        public async Task ABadRequestMessage_IsRaisedToTheProgram()
        {
            var api = await _server.LoginAsync();
            MsMessage raised = null;
            // If the event never fires, raised stays null, and the next-but-one assert fails with
            // a NullReferenceException rather than a plain mismatch.
            api.BadRequestReceived += (_, e) => raised = e.MsMessage;

            var result = await api.Project.Admin.ManuallyUpdateLicenseKey("not-a-key");

            // The returned result carries the client's own header, while the raised message
            // carries the server's text and status.
            Assert.Equal("Failed to apply License Key", result.Header);
            Assert.Equal(("Licence key refused.", MsMessageStatus.Error), (raised.Header, raised.Status));
        }

        [Fact]
        public void ArgsPolicy_ReadsSwitchesLowerCased_SkippingBadNumbersAndATrailingSwitch()
        {
            try
            {
                // The switch names match ignoring case, and the values are lower-cased too. The
                // first -projectid gives 7, and the second is skipped because "x" is not a number.
                // "TRUE" reads as true. The trailing -moduleid has no value and is ignored, so
                // ModuleId stays 0.
                ClientPolicy.ApplyArgsPolicy(new[] { "-ServerUrl", "HTTPS://Host:5080", "-projectid", "7", "-projectid", "x", "-instanceid", "42", "-verifyapiversion", "TRUE", "-moduleid" });

                Assert.Equal("https://host:5080", ClientPolicy.ServerUrl);
                Assert.Equal(7, ClientPolicy.ArgProjectId);
                // The Shortcut is built from the arguments, so its project id 7 and instance id 42
                // come straight from the switches.
                Assert.Equal((7, 42, 0), (ClientPolicy.Shortcut.ProjectId, ClientPolicy.Shortcut.InstanceId, ClientPolicy.Shortcut.ModuleId));
                Assert.True(ClientPolicy.VerifyApiVersion);
            }
            finally
            {
                // ClientPolicy is static, so it must be reset even when an assert fails, or later
                // tests would see these values.
                ResetPolicy();
            }
        }

        [Fact]
        public void ArgsPolicy_AShortcutFileWinsOverTheOtherArgs()
        {
            // The .MgmtStu extension is what makes ApplyArgsPolicy treat the argument as a
            // shortcut file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".MgmtStu");
            try
            {
                File.WriteAllText(file, """{ "ServerUrl": "https://Shortcut.test", "ProjectId": 3, "ModuleId": 1, "InstanceId": 9 }""");

                // The file comes after -serverurl on the command line but still wins.
                ClientPolicy.ApplyArgsPolicy(new[] { "-serverurl", "https://other.test", file });

                // The shortcut's url keeps its upper-case letters, unlike a -serverurl value,
                // which is lower-cased.
                Assert.Equal(("https://Shortcut.test", 3), (ClientPolicy.ServerUrl, ClientPolicy.ArgProjectId));
                Assert.Equal((1, 9), (ClientPolicy.Shortcut.ModuleId, ClientPolicy.Shortcut.InstanceId));
            }
            finally
            {
                File.Delete(file);
                ResetPolicy();
            }
        }

        [Fact]
        public void FilePolicy_ReadsClientPolicyJsonBesideTheLibrary_WithDefaultsForMissingKeys()
        {
            // The path as ClientPolicy builds it (the library's folder joined with '\').
            var file = Path.GetDirectoryName(typeof(ClientPolicy).Assembly.Location) + "\\ClientPolicy.json";
            try
            {
                // "Bogus" is not a SecurityProtocolType name, so only Tls12 should survive.
                File.WriteAllText(file, """{ "ServerUrl": "https://Policy.test", "SecurityProtocol": "Tls12|Bogus", "IgnoreSslErrors": true }""");

                ClientPolicy.ApplyFilePolicy();

                Assert.True(ClientPolicy.HasClientPolicy);
                Assert.Equal("https://Policy.test", ClientPolicy.ServerUrl);
                // UpdateCheck and LogException are absent from the file, so these come out true by
                // default.
                Assert.True(ClientPolicy.IgnoreSslErrors && ClientPolicy.UpdateCheck && ClientPolicy.LogException);
                Assert.True(ClientPolicy.HasSecurityProtocol());
                Assert.Equal(SecurityProtocolType.Tls12, ClientPolicy.GetSecurityProtocol());
            }
            finally
            {
                // The file sits beside the library, so leaving it would make every later
                // ApplyFilePolicy call read it.
                File.Delete(file);
                ResetPolicy();
            }
        }

        [Theory]
        [InlineData("2020-01-01 10:00:00", "2020-01-01 10:00:00")]
        [InlineData("not a date", null)]
        public void ServerTime_RunsOnFromTheTimeGivenAtLogin(string serverTime, string expected)
        {
            var time = new TimeHelper();
            // Text that cannot be parsed is accepted too; the clock then follows local time, as
            // the second case expects.
            time.InitServerAndClientTime(serverTime);

            // start is taken after InitServerAndClientTime, so for the unparseable case the server
            // time cannot be earlier than it.
            var start = expected == null ? DateTime.Now : DateTime.Parse(expected);
            // The 10-second window absorbs the time the test itself takes. Example: given
            // "2020-01-01 10:00:00", the clock must read between that moment and 10:00:10.
            Assert.InRange(time.GetServerTimeNow(), start, start.AddSeconds(10));
        }

        /// <summary>
        /// Puts back only the ClientPolicy values these tests change; UpdateCheck and LogException
        /// keep whatever they hold.
        /// </summary>
        private static void ResetPolicy()
        {
            ClientPolicy.HasClientPolicy = false;
            ClientPolicy.ServerUrl = "";
            ClientPolicy.ArgProjectId = 0;
            ClientPolicy.Shortcut = null;
            ClientPolicy.Args = Array.Empty<string>();
            ClientPolicy.VerifyApiVersion = false;
            ClientPolicy.IgnoreSslErrors = false;
            ClientPolicy.SecurityProtocol = null;
        }
    }
}
