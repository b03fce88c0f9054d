// Stand-in for the product's REST server: the module-specific routes, deployment-unit slots and link import (to be written).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Routing;

namespace RalreLia.Stubs.Server
{
    public static class SpecificRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
        }
    }
}
