// Stand-in for the product's REST server: an item's details tabs (to be written).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Routing;

namespace RalreLia.Stubs.Server
{
    public static class ItemTabRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store, Accounts accounts, JsonObject settings)
        {
        }
    }
}
