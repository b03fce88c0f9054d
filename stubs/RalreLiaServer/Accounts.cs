// Stand-in for the product's REST server: its users and sign-in tokens, written from the
// client's calls (Api.LoginAsync, LoginViaTokenAsync, Accounts.CreateLoginTokenAsync). Tokens are
// random strings the server remembers; the client sends them back as bearer tokens.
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

        /// <summary>
        /// The users of "--users path.json" (a JSON array of accounts, each with UserName and
        /// Password besides the UserAccount properties the client reads) and of each
        /// "--user name:password". A user without a UserId gets one made from the name.
        /// </summary>
        public Accounts(string[] args)
        {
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
            foreach (var user in _users.Where(x => x["UserId"] == null))
            {
                user["UserId"] = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(Json.Str(user, "UserName").ToLowerInvariant()))).ToString();
            }
        }

        public int Count => _users.Count;

        public JsonObject Find(string userName, string password = null)
        {
            return _users.FirstOrDefault(x => string.Equals(Json.Str(x, "UserName"), userName, StringComparison.OrdinalIgnoreCase)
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
        /// The project a sign-in opens: the requested one (0 = the user's ProjectId, 1 when not
        /// given) if it is the user's own or in ProjectMembership, else null.
        /// </summary>
        public static int? ResolveProject(JsonObject user, int requested)
        {
            var home = Json.Int(user, "ProjectId") is var p and > 0 ? p : 1;
            var projectId = requested == 0 ? home : requested;
            return Json.Objects(user["ProjectMembership"]).Select(x => Json.Int(x, "ProjectId")).Append(home).Contains(projectId) ? projectId : null;
        }

        /// <summary>
        /// The UserAccount the client reads: the user as given, without Password, with ProjectId
        /// and a new Token { Token, CreatedAt (the server's time) } valid for a day.
        /// </summary>
        public JsonObject Account(JsonObject user, int projectId)
        {
            var account = Json.Obj(user);
            account.Remove("Password");
            account["ProjectId"] = projectId;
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
