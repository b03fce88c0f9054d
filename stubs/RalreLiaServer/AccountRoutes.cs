// Stand-in for the product's REST server: the administration of user accounts, role groups and
// roles, written from the client's calls (Projects/Accounts.cs). Accounts are the server's users
// (Accounts.cs); role groups ("RoleGroups") and each account's role groups and blueprint rules
// ("AccountRoles") are kept per project. A new account, a password reset or a welcome email sets
// a new random password and queues an email that gives it; no directory is set up here, so
// syncing directory groups changes nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using AccountAction = RalreLia.Shared.Project.Account.UserAccountUpdateHelper.AccountActions;

namespace RalreLia.Stubs.Server
{
    public static class AccountRoutes
    {
        /// <summary>The account properties an update sets (those sent).</summary>
        private static readonly string[] Editable = { "UserName", "Domain", "UserAdSid", "UserAzObjectId", "FirstName", "LastName", "Email", "Notes", "UseAdGroupsForRoles", "IsEnabled" };

        /// <summary>The property each action of a StringValue sets.</summary>
        private static readonly Dictionary<AccountAction, string> Fields = new()
        {
            [AccountAction.NoteSet] = "Notes", [AccountAction.SetDomain] = "Domain", [AccountAction.SetEmail] = "Email", [AccountAction.SetUserAccountName] = "UserName",
            [AccountAction.SetGroup1] = "Group1", [AccountAction.SetGroup2] = "Group2", [AccountAction.SetGroup3] = "Group3",
        };

        private static void Edit(JsonObject user, JsonObject from)
        {
            foreach (var name in Editable.Where(x => from[x] != null))
            {
                user[name] = from[name].DeepClone();
            }
        }

        /// <summary>The ids with those of by added, or taken out.</summary>
        private static JsonArray Change(JsonNode ids, JsonNode by, bool add)
        {
            return new JsonArray(Json.Ids(ids).Except(Json.Ids(by)).Concat(add ? Json.Ids(by) : new List<int>()).Select(x => (JsonNode)x).ToArray());
        }

        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
            string ProjectName(int projectId) => Json.Str(AdminRoutes.Settings(store, projectId, settings)["Project"], "ProjectName");
            List<JsonObject> Members(int projectId) => accounts.Users.Where(x => Accounts.IsMember(x, projectId)).ToList();

            // The AdmUserAccount of a user in the project: with IsEnabled, his role groups and his
            // blueprint rules there.
            JsonObject Account(JsonObject user, int projectId)
            {
                var account = Json.Obj(user);
                account.Remove("Password");
                account["IsEnabled"] = Accounts.Enabled(user);
                account["RoleGroups"] = Json.Array(accounts.RoleGroups(user, projectId));
                var rules = Json.Ids(accounts.Access(user, projectId)["BlueprintRuleIds"]);
                account["BlueprintRules"] = store.With(projectId, "BlueprintRules", t => Json.Array(t.Rows.Where(x => rules.Contains(Json.Int(x, "BlueprintRuleId")))));
                return account;
            }
            IResult List(IEnumerable<JsonObject> users, int projectId) => Json.Send(new JsonArray(users.Select(x => (JsonNode)Account(x, projectId)).ToArray()));

            // A new random password, sent in a queued email.
            void Welcome(int projectId, JsonObject user, string subject)
            {
                user["Password"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(6));
                store.With(projectId, "EmailQueue", q =>
                {
                    CommonRoutes.Enqueue(q, 0, 0, Json.Str(user, "Email") ?? Json.Str(user, "UserName"), subject, $"User name: {Json.Str(user, "UserName")}\nPassword: {Json.Str(user, "Password")}");
                    return q;
                });
            }

            api.MapGet("/Account/Exists", (int projectId, HttpRequest r) => accounts.Find(r.Headers["username"].ToString()) is { } user ? Json.Send(Account(user, projectId)) : Results.NotFound());

            // Each NewOrEditUserAccount with a user name and email not taken becomes a member of
            // the project (with a password only in the welcome email, if one is asked for); the
            // answer is each with IsSuccess, StatusMsg and its UserId.
            api.MapPost("/Account/Create", async (int projectId, HttpRequest r) =>
            {
                var users = Json.Objects(await Json.BodyAsync(r));
                return store.With(projectId, "AccountRoles", _ => Json.Send(new JsonArray(users.Select(user =>
                {
                    var name = Json.Str(user, "UserName")?.Trim();
                    user["StatusMsg"] = string.IsNullOrEmpty(name) ? "UserName is required" : string.IsNullOrWhiteSpace(Json.Str(user, "Email")) ? "Email is required"
                        : accounts.Find(name) != null ? $"The account {name} already exists" : "Account created";
                    user["IsSuccess"] = Json.Str(user, "StatusMsg") == "Account created";
                    if (Json.Flag(user, "IsSuccess"))
                    {
                        var account = new JsonObject(Json.Options) { ["UserId"] = Guid.NewGuid().ToString(), ["ProjectId"] = projectId, ["IsEnabled"] = true };
                        Edit(account, user);
                        Accounts.Join(account, projectId, ProjectName(projectId));
                        if (Json.Header(r, "sendWelcomeEmail"))
                        {
                            Welcome(projectId, account, "Welcome");
                        }
                        accounts.Add(account);
                        user["UserId"] = account["UserId"]!.DeepClone();
                    }
                    return (JsonNode)user;
                }).ToArray())));
            });

            // The account of UserId gets the properties sent (and, if asked, a welcome email).
            api.MapPost("/Account/Update", async (int projectId, HttpRequest r) =>
            {
                var update = Json.Obj(await Json.BodyAsync(r));
                return store.With(projectId, "AccountRoles", _ =>
                {
                    var user = accounts.FindId(Json.Str(update, "UserId"));
                    if (user == null || !Accounts.IsMember(user, projectId))
                    {
                        return Json.Message("No such account in this project", 3, null, 400);
                    }
                    Edit(user, update);
                    if (Json.Header(r, "sendWelcomeEmail"))
                    {
                        Welcome(projectId, user, "Welcome");
                    }
                    return Json.Message($"{Json.Str(user, "UserName")} updated");
                });
            });
            api.MapPost("/Account/Accounts/Update", async (int projectId, HttpRequest r) =>
            {
                var updates = Json.Objects(await Json.BodyAsync(r));
                return store.With(projectId, "AccountRoles", _ =>
                {
                    var users = updates.Select(x => (User: accounts.FindId(Json.Str(x, "UserId")), Update: x)).Where(x => x.User != null && Accounts.IsMember(x.User, projectId)).ToList();
                    users.ForEach(x => Edit(x.User, x.Update));
                    return List(users.Select(x => x.User), projectId);
                });
            });

            // The project's accounts, of a role group (by name) and holding a role if asked.
            api.MapGet("/Account/Accounts/Get", (int projectId, HttpRequest r) =>
            {
                var (group, role) = (r.Headers["filterByRoleGroup"].ToString(), r.Headers["filterByRole"].ToString());
                return List(Members(projectId).Where(x => (group.Length == 0 || accounts.RoleGroups(x, projectId).Any(g => Json.Str(g, "RoleGroupName") == group))
                                                          && (role.Length == 0 || accounts.Roles(x, projectId).Contains(role, StringComparer.OrdinalIgnoreCase))), projectId);
            });
            api.MapGet("/Account/Accounts/OtherProjects", (int projectId) => List(accounts.Users.Where(x => !Accounts.IsMember(x, projectId)), projectId));
            api.MapPost("/Account/Accounts/AddToProject", async (int projectId, HttpRequest r) =>
            {
                var names = Json.Array(await Json.BodyAsync(r) as JsonArray ?? new JsonArray()).Select(x => x?.ToString());
                return store.With(projectId, "AccountRoles", _ =>
                {
                    var users = names.Select(x => accounts.Find(x)).Where(x => x != null).ToList();
                    users.ForEach(x => Accounts.Join(x, projectId, ProjectName(projectId)));
                    return Json.Message($"{users.Count} account(s) added to the project");
                });
            });

            // UserAccountUpdateHelper: one action on the project's accounts of UserIds.
            api.MapPost("/Account/Accounts/UpdateAction", async (int projectId, HttpContext c) =>
            {
                var action = Json.Obj(await Json.BodyAsync(c.Request));
                var type = (AccountAction)Json.Int(action, "ActionType");
                var text = Json.Str(action, "StringValue");
                return store.With(projectId, "AccountRoles", _ =>
                {
                    var users = Json.Array(action["UserIds"] as JsonArray ?? new JsonArray()).Select(x => accounts.FindId(x?.ToString())).Where(x => x != null && Accounts.IsMember(x, projectId)).ToList();
                    if (type == AccountAction.SetUserAccountName && (users.Count != 1 || accounts.Find(text) != null))
                    {
                        return Json.Message($"The name {text} is taken or not for one account", 3, null, 400);
                    }
                    if (type is AccountAction.SendUserMessage or AccountAction.SendUserMessageAndEmail)
                    {
                        // A message for those users (Account/CheckMessages), from the caller.
                        var message = new JsonObject { ["Header"] = $"Message from {ModuleRoutes.UserName(c)}", ["Content"] = text, ["Status"] = 0, ["ProjectId"] = projectId };
                        ProjectRoutes.Send(store, projectId, message, users.Select(x => Json.Str(x, "UserName")));
                    }
                    foreach (var user in users)
                    {
                        var access = accounts.Access(user, projectId);
                        switch (type)
                        {
                            case AccountAction.ResetPasswordAndEmail or AccountAction.ResendWelcomeEmail:
                                Welcome(projectId, user, type == AccountAction.ResendWelcomeEmail ? "Welcome" : "Your password was reset");
                                break;
                            case AccountAction.EnableAccount or AccountAction.DisableAccount:
                                user["IsEnabled"] = type == AccountAction.EnableAccount;
                                break;
                            case AccountAction.ADGroupOn or AccountAction.ADGroupOff:
                                user["UseAdGroupsForRoles"] = type == AccountAction.ADGroupOn;
                                break;
                            case AccountAction.RoleGroupAdd or AccountAction.RoleGroupRemove:
                                access["RoleGroupIds"] = Change(access["RoleGroupIds"], action["RoleIds"], type == AccountAction.RoleGroupAdd);
                                break;
                            case AccountAction.BluePrintRuleAdd or AccountAction.BluePrintRuleRemove:
                                access["BlueprintRuleIds"] = Change(access["BlueprintRuleIds"], action["BlueprintRuleIds"], type == AccountAction.BluePrintRuleAdd);
                                break;
                            case AccountAction.SendUserMessageAndEmail:
                                store.With(projectId, "EmailQueue", q =>
                                {
                                    CommonRoutes.Enqueue(q, 0, 0, Json.Str(user, "Email") ?? Json.Str(user, "UserName"), $"Message from {ModuleRoutes.UserName(c)}", text);
                                    return q;
                                });
                                break;
                            case AccountAction.RemoveUserFromProject:
                                Accounts.Leave(user, projectId);
                                break;
                            case var field when Fields.ContainsKey(field):
                                user[Fields[field]] = text;
                                break;
                        }
                    }
                    return Json.Message($"{type}: {users.Count} account(s)", users.Count > 0 ? 1 : 2);
                });
            });

            // No directory is set up on this server: nothing to sync.
            api.MapGet("/Account/RoleGroups/SyncAdGroupsToRoles", () => Json.Send(new JsonObject
            {
                ["Added"] = new JsonArray(), ["Removed"] = new JsonArray(), ["Errors"] = new JsonArray("No directory is set up on this server; no groups were read."),
            }));

            AdminRoutes.MapRows(api, store, "/Account/RoleGroups/Get", "/Account/RoleGroups/Update", "RoleGroups", "RoleGroupId");

            // Headers roleName and projectId: whether the caller holds the role in that project.
            api.MapPost("/Account/Roles/IsInRole", (HttpContext c) => Json.Send(int.TryParse(c.Request.Headers["projectId"], out var id)
                && accounts.Roles((JsonObject)c.Items["user"], id).Contains(c.Request.Headers["roleName"].ToString(), StringComparer.OrdinalIgnoreCase)));

            // The user (by name) added to or taken from the role group (by name); false if either is none.
            foreach (var (route, add) in new[] { ("Add", true), ("Remove", false) })
            {
                IResult Member(int projectId, string userName, string roleGroup) => store.With(projectId, "RoleGroups", t =>
                {
                    var group = t.Rows.FirstOrDefault(x => string.Equals(Json.Str(x, "RoleGroupName"), roleGroup, StringComparison.OrdinalIgnoreCase));
                    var user = accounts.Find(userName);
                    if (group == null || user == null || !Accounts.IsMember(user, projectId))
                    {
                        return Json.Send(false);
                    }
                    var access = accounts.Access(user, projectId);
                    access["RoleGroupIds"] = Change(access["RoleGroupIds"], new JsonArray(Json.Int(group, "RoleGroupId")), add);
                    return Json.Send(true);
                });
                var path = $"/Account/Roles/{route}/{{userName}}/{{roleGroup}}";
                if (add)
                {
                    api.MapPut(path, Member);
                }
                else
                {
                    api.MapDelete(path, Member);
                }
            }
        }
    }
}
