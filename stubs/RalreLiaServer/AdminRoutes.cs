// Stand-in for the product's REST server: project administration (to be written).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Routing;

namespace RalreLia.Stubs.Server
{
    public static class AdminRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
        }
    }
}
