// Stand-in for the app's back end: keeps departments and products in memory and serves the routes
// that the app's API services call. Listens on http://localhost:5000 unless --urls says otherwise.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace GroceriesApi;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var app = builder.Build();
        MapStore(app, "departments");
        MapStore(app, "products");
        return app;
    }

    static void MapStore(WebApplication app, string route)
    {
        var items = new ConcurrentDictionary<string, JsonObject>();
        app.MapGet($"/{route}", () => items.Values);
        app.MapGet($"/{route}/{{id}}", (string id) => items.TryGetValue(id, out var item) ? Results.Ok(item) : Results.NotFound());
        app.MapPost($"/{route}", (JsonObject item) =>
        {
            var id = item["id"]?.GetValue<string>();
            if (string.IsNullOrEmpty(id)) item["id"] = id = Guid.NewGuid().ToString("N");
            items[id] = item;
            return item;
        });
        app.MapDelete($"/{route}/{{id}}", (string id) => items.TryRemove(id, out _));
    }
}
