// Stand-in for the product's REST server: the actions, filters, updates, emails and test sign-offs of module items (to be written).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Routing;

namespace RalreLia.Stubs.Server
{
    public static class ItemActionRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
        }
    }
}
