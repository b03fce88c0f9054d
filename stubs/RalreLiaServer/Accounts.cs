// Stand-in for the product's REST server: its users, their projects, role groups and sign-in
// tokens, written from the client's calls (Api.LoginAsync, LoginViaTokenAsync,
// Projects/Accounts.cs). Tokens are random strings the server remembers; the client sends them
// back as bearer tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace RalreLia.Stubs.Server
{
    public class Accounts
    {
        private readonly List<JsonObject> _users = new();
        private readonly Dictionary<string, (JsonObject User, DateTime Expires)> _tokens = new();
        private readonly Store _store;

        /// <summary>
        /// The users of "--users path.json" (a JSON array of accounts, each with UserName and
        /// Password besides the UserAccount properties the client reads) and of each
        /// "--user name:password". A user without a UserId gets one made from the name, and every
        /// user is a member of his ProjectId (1 when not given).
        /// </summary>
        public Accounts(string[] args, Store store)
        {
            _store = store;
            for (var i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--users")
                {
                    _users.AddRange(JsonNode.Parse(File.ReadAllText(args[i + 1]), Json.Options)!.AsArray().Select(Json.Obj));
                }
                else if (args[i] == "--user")
                {
                    var parts = args[i + 1].Split(':', 2);
                    _users.Add(new JsonObject(Json.Options) { ["UserName"] = parts[0], ["Password"] = parts.ElementAtOrDefault(1) ?? "" });
                }
            }
            foreach (var user in _users)
            {
                user["UserId"] ??= new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Json.Str(user, "UserName").ToLowerInvariant()))).ToString();
                user["ProjectId"] = Json.Int(user, "ProjectId") is var home and > 0 ? home : 1;
                Join(user, Json.Int(user, "ProjectId"), null);
            }
        }

        public int Count => _users.Count;

        /// <summary>The users, as they are now (the admin routes add users while others sign in).</summary>
        public List<JsonObject> Users
        {
            get
            {
                lock (_users)
                {
                    return _users.ToList();
                }
            }
        }

        public void Add(JsonObject user)
        {
            lock (_users)
            {
                _users.Add(user);
            }
        }

        public JsonObject FindId(string userId) => Users.FirstOrDefault(x => string.Equals(Json.Str(x, "UserId"), userId, StringComparison.OrdinalIgnoreCase));
        /// <summary>The account's first and last name, else its user name.</summary>
        public static string DisplayName(JsonObject account) => $"{Json.Str(account, "FirstName")} {Json.Str(account, "LastName")}".Trim() is { Length: > 0 } name ? name : Json.Str(account, "UserName");

        /// <summary>The DisplayName of the account of that user name; null where there is none.</summary>
        public string DisplayNameOf(string userName) => Users.FirstOrDefault(x => string.Equals(Json.Str(x, "UserName"), userName, StringComparison.OrdinalIgnoreCase)) is { } account ? DisplayName(account) : null;
        public static bool Enabled(JsonObject user) => Json.Str(user, "IsEnabled") != "false";
        public static bool IsMember(JsonObject user, int projectId) => Json.Objects(user["ProjectMembership"]).Any(x => Json.Int(x, "ProjectId") == projectId);

        /// <summary>Makes the user a member of the project (ProjectMembership), once.</summary>
        public static void Join(JsonObject user, int projectId, string projectName)
        {
            if (!IsMember(user, projectId))
            {
                (user["ProjectMembership"] ??= new JsonArray()).AsArray().Add(new JsonObject { ["ProjectId"] = projectId, ["ProjectName"] = projectName });
            }
        }

        /// <summary>Takes the project from the user's memberships; his ProjectId moves to the next one (0 if none).</summary>
        public static void Leave(JsonObject user, int projectId)
        {
            var left = Json.Objects(user["ProjectMembership"]).Where(x => Json.Int(x, "ProjectId") != projectId).ToList();
            user["ProjectMembership"] = Json.Array(left);
            if (Json.Int(user, "ProjectId") == projectId)
            {
                user["ProjectId"] = left.Select(x => Json.Int(x, "ProjectId")).FirstOrDefault();
            }
        }

        /// <summary>
        /// The user's role groups and blueprint rules in a project (table "AccountRoles": rows
        /// { UserId, RoleGroupIds, BlueprintRuleIds }), at first those given at start (RoleGroupIds).
        /// </summary>
        public JsonObject Access(JsonObject user, int projectId) => _store.With(projectId, "AccountRoles", t =>
        {
            var userId = Json.Str(user, "UserId");
            var access = t.Rows.FirstOrDefault(x => Json.Str(x, "UserId") == userId);
            if (access == null)
            {
                t.Rows.Add(access = new JsonObject { ["UserId"] = userId, ["RoleGroupIds"] = Json.Array(user["RoleGroupIds"] as JsonArray ?? new JsonArray()), ["BlueprintRuleIds"] = new JsonArray() });
            }
            return access;
        });

        /// <summary>The user's role groups in a project (table "RoleGroups", AdmRoleGroup rows).</summary>
        public List<JsonObject> RoleGroups(JsonObject user, int projectId)
        {
            var ids = Json.Ids(Access(user, projectId)["RoleGroupIds"]);
            return _store.With(projectId, "RoleGroups", t => t.Rows.Where(x => ids.Contains(Json.Int(x, "RoleGroupId"))).ToList());
        }

        /// <summary>The role names the user holds in a project: his own Roles and those of his role groups.</summary>
        public List<string> Roles(JsonObject user, int projectId)
        {
            return Json.Array(user["Roles"] as JsonArray ?? new JsonArray()).Concat(RoleGroups(user, projectId).SelectMany(x => x["Roles"] as JsonArray ?? new JsonArray()))
                .Select(x => x?.ToString()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        public JsonObject Find(string userName, string password = null)
        {
            return Users.FirstOrDefault(x => string.Equals(Json.Str(x, "UserName"), userName, StringComparison.OrdinalIgnoreCase)
                                              && (password == null || Json.Str(x, "Password") == password));
        }

        /// <summary>The user of an "Authorization: Bearer token" header, or null (unknown or expired).</summary>
        public JsonObject FromBearer(string authorization)
        {
            var token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : "";
            lock (_tokens)
            {
                return _tokens.TryGetValue(token, out var session) && session.Expires > DateTime.Now ? session.User : null;
            }
        }

        public string Issue(JsonObject user, DateTime expires)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            lock (_tokens)
            {
                _tokens[token] = (user, expires);
            }
            return token;
        }

        /// <summary>
        /// The project a sign-in opens: the requested one (0 = the user's ProjectId) if the user
        /// is a member of it, else null.
        /// </summary>
        public static int? ResolveProject(JsonObject user, int requested)
        {
            var projectId = requested == 0 ? Json.Int(user, "ProjectId") : requested;
            return IsMember(user, projectId) ? projectId : null;
        }

        /// <summary>
        /// The UserAccount the client reads: the user as given, without Password, with ProjectId,
        /// the Roles and RoleGroupIds he holds there and a new Token { Token, CreatedAt (the
        /// server's time) } valid for a day.
        /// </summary>
        public JsonObject Account(JsonObject user, int projectId)
        {
            var account = Json.Obj(user);
            account.Remove("Password");
            account["ProjectId"] = projectId;
            account["Roles"] = new JsonArray(Roles(user, projectId).Select(x => (JsonNode)x).ToArray());
            account["RoleGroupIds"] = Json.Array(Access(user, projectId)["RoleGroupIds"].AsArray());
            account["Token"] = new JsonObject { ["Token"] = Issue(user, DateTime.Now.AddDays(1)), ["CreatedAt"] = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture) };
            return account;
        }

        /// <summary>The client's StaticStrings.UniversalDateFormat, used for dates in headers and CreatedAt.</summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public static DateTime? ParseDate(string text)
        {
            return DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;
        }
    }
}
