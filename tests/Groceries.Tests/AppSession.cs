using System.Net.Http.Json;
using System.Text.Json.Nodes;
using MauiHost;
using Microsoft.AspNetCore.Builder;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Groceries.Tests;

/// <summary>
/// The back end's stand-in on a free loopback port, and the app started on the host against it;
/// what the app writes to standard output (its toasts) is kept in Output.
/// </summary>
public sealed class AppSession : IDisposable
{
    readonly TextWriter _console = Console.Out;

    public WebApplication Api { get; } = GroceriesApi.Program.Build(["--urls", "http://127.0.0.1:0"]);

    public HttpClient BackEnd { get; }

    public StringWriter Output { get; } = new();

    public AppSession()
    {
        Api.StartAsync().GetAwaiter().GetResult();
        BackEnd = new HttpClient { BaseAddress = new Uri(Api.Urls.First() + "/") };
        Environment.SetEnvironmentVariable("GROCERIES_API_URL", BackEnd.BaseAddress.ToString());
        Console.SetOut(Output);
    }

    public JsonObject Post(string route, object item) =>
        BackEnd.PostAsJsonAsync(route, item).Result.Content.ReadFromJsonAsync<JsonObject>().Result!;

    public List<JsonObject> Stored(string route) => BackEnd.GetFromJsonAsync<List<JsonObject>>(route).Result!;

    /// <summary>
    /// How many toasts the app has shown.
    /// </summary>
    public int Toasts => Output.ToString().Split("[toast] ").Length - 1;

    public string[] StoredNames(string route) => Stored(route).Select(o => (string)o["name"]!).Order().ToArray();

    /// <summary>
    /// Starts the app, as its start does, and shows the tab.
    /// </summary>
    public Host Start(string tab)
    {
        var host = Host.Start();
        host.Run($"tab {tab}");
        return host;
    }

    /// <summary>
    /// The numbered rows of a screen.
    /// </summary>
    public static string[] Rows(string screen) => screen.Split('\n').Where(o => o.Length > 0 && char.IsDigit(o[0])).ToArray();

    public void Dispose()
    {
        Console.SetOut(_console);
        Api.StopAsync().GetAwaiter().GetResult();
    }
}
