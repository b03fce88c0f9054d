// Stand-in for the product's REST server, which is not part of this code. Written from the
// client's calls in 002_RalreLiaApi, it lets the client run: it signs in the users given on the
// command line, keeps what the client sends in memory per project and answers from that. The
// licence routes answer as an unlicensed project that never accepts; routes it cannot serve
// answer a plain 404.
//
//   dotnet run --project stubs/RalreLiaServer -- --urls http://127.0.0.1:5080 --users users.json
//   dotnet run --project stubs/RalreLiaServer -- --urls http://127.0.0.1:5080 --user alice:secret
//   ... --project stubs/RalreLiaServer/settings.json (the settings every project starts with)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Hosting;

namespace RalreLia.Stubs.Server
{
    public static class Program
    {
        /// <summary>The routes under {projectId}/api that need no bearer token.</summary>
        private static readonly string[] SignInRoutes = { "Login", "SsoLogin", "AzureLogin", "CertificateLogin", "AzureLoginConfig", "token" };

        public static void Main(string[] args)
        {
            Start(args).WaitForShutdown();
        }

        /// <summary>
        /// Builds the server from the same arguments as Main (--urls, --users, --user, --project),
        /// starts it and returns it running; app.Urls then holds the address it listens on (a port
        /// of 0 is picked by the system). Tests start it in their own process this way.
        /// </summary>
        public static WebApplication Start(string[] args)
        {
            var store = new Store();
            var accounts = new Accounts(args, store);
            // "--project path": the project settings as Config/Project/Get answers them
            // ({ "Project": CoreSettings, "Core": module settings by module id }).
            var at = Array.IndexOf(args, "--project");
            var settings = at >= 0 && at < args.Length - 1 ? Json.Obj(JsonNode.Parse(File.ReadAllText(args[at + 1]), Json.Options)) : new JsonObject(Json.Options);
            var app = WebApplication.CreateBuilder(args).Build();

            // Every other call under {projectId}/api needs a token this server issued, to a user
            // of that project; the user goes into Items["user"].
            app.Use(async (context, next) =>
            {
                var parts = context.Request.Path.Value!.Trim('/').Split('/');
                if (parts.Length >= 3 && parts[1] == "api" && int.TryParse(parts[0], out var projectId) && !SignInRoutes.Contains(parts[2], StringComparer.OrdinalIgnoreCase))
                {
                    var user = accounts.FromBearer(context.Request.Headers.Authorization.ToString());
                    if (user == null || Accounts.ResolveProject(user, projectId) != projectId)
                    {
                        context.Response.StatusCode = user == null ? 401 : 403;
                        await context.Response.WriteAsync(user == null ? "\"Unauthorized\"" : "\"Not a member of this project\"");
                        return;
                    }
                    context.Items["user"] = user;
                }
                await next();
            });

            app.MapGet("/0/version", () => Json.Send(Assembly.GetExecutingAssembly().GetName().Version!.ToString()));
            var api = app.MapGroup("/{projectId:int}/api");
            MapSignIn(api, accounts);
            MapLicence(api);
            ModuleRoutes.Map(api, store, accounts, settings);
            ProjectRoutes.Map(api, store, accounts);
            CommonRoutes.Map(api, store, accounts, settings);
            ItemTabRoutes.Map(api, store, accounts, settings);
            ItemActionRoutes.Map(api, store, accounts, settings);
            SpecificRoutes.Map(api, store, accounts, settings);
            ReportRoutes.Map(api, store, accounts, settings);
            AdminRoutes.Map(api, store, accounts, settings);
            RegistryRoutes.Map(api, store, accounts, settings);

            app.Start();
            Console.WriteLine($"RalreLia server stand-in: {accounts.Count} user(s) on {string.Join(", ", app.Urls)}");
            return app;
        }

        private static void MapSignIn(RouteGroupBuilder api, Accounts accounts)
        {
            // Credentials come URL-encoded in headers; a wrong one is a 400 with a JSON string.
            api.MapGet("/Login", (int projectId, HttpRequest r) => SignIn(accounts,
                accounts.Find(WebUtility.UrlDecode(r.Headers["username"].ToString()), WebUtility.UrlDecode(r.Headers["password"].ToString())), projectId));

            // The middleware has checked the token; the account comes back with a new one.
            api.MapGet("/VerifyToken", (int projectId, HttpContext c) => SignIn(accounts, (JsonObject)c.Items["user"], projectId));

            // A login token for another session (plain headers), until expiryDate or for a day. A
            // wrong one gets an empty 400: the client reads the missing token as the failure.
            api.MapGet("/token", (HttpRequest r) => accounts.Find(r.Headers["username"].ToString(), r.Headers["password"].ToString()) is { } user
                ? Json.Send("Bearer " + accounts.Issue(user, Accounts.ParseDate(r.Headers["expiryDate"].ToString()) ?? DateTime.Now.AddDays(1)))
                : Results.BadRequest());

            // No directory, cloud or certificate sign-in is set up here.
            api.MapGet("/AzureLoginConfig", () => Json.Send(new JsonObject()));
            api.MapGet("/SsoLogin", () => Results.BadRequest("Windows sign-in is not set up on this server."));
            api.MapGet("/AzureLogin", () => Results.BadRequest("Azure sign-in is not set up on this server."));
            api.MapGet("/CertificateLogin", () => Results.BadRequest("Certificate sign-in is not set up on this server."));
        }

        private static IResult SignIn(Accounts accounts, JsonObject user, int projectId)
        {
            if (user == null)
            {
                return Results.BadRequest("Login Failed. Wrong user name or password.");
            }
            if (!Accounts.Enabled(user))
            {
                return Results.BadRequest($"Login Failed. The account {Json.Str(user, "UserName")} is disabled.");
            }
            return Accounts.ResolveProject(user, projectId) is { } resolved
                ? Json.Send(accounts.Account(user, resolved))
                : Results.BadRequest($"Login Failed. {Json.Str(user, "UserName")} is not a member of project {projectId}.");
        }

        /// <summary>
        /// An unlicensed project: the check never passes (Tag false), acceptance and keys are
        /// refused, there is no sync key, and the licence read back has no tickets.
        /// </summary>
        private static void MapLicence(RouteGroupBuilder api)
        {
            api.MapGet("/Config/Project/License/Check", () => Json.Message("This project has no licence.", 3, false));
            api.MapPost("/Config/Project/License/Accept", () => Json.Message("There is no licence to accept.", 3, null, 403));
            api.MapPost("/Config/Project/License/Update", () => Json.Message("Licence key refused.", 3, null, 400));
            api.MapGet("/Config/Project/License/SyncKey", () => Results.NotFound());
            api.MapGet("/Config/Project/License/Get", () => Json.Send(new JsonObject
            {
                ["LicenseTypeId"] = 0, ["UniversalTickets"] = 0, ["UniversalTicketsConsumed"] = 0, ["MaxProjects"] = 0,
                ["MaintenanceExpiry"] = null, ["Connectors"] = new JsonArray(), ["ProjectCaps"] = new JsonArray(),
            }));
        }
    }
}
