// Stand-in for the product's REST server: the registry, portal, surveys, custom forms and extensions (to be written).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Routing;

namespace RalreLia.Stubs.Server
{
    public static class RegistryRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
        }
    }
}
