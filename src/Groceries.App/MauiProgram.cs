/*
 * Builds the app. The HttpClient, the working service and both API services are singletons shared
 * by all pages, while each page is built anew whenever it is resolved.
 */
using Cloud.Dralenex.Shared.Maui.Services;
using CommunityToolkit.Maui;
using Groceries.App.Pages;
using Groceries.App.Services;

namespace Groceries.App;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>()
               .UseMauiCommunityToolkit();

        // The address should end in a slash, as the default does, so that relative routes such as
        // departments are appended to it.
        var apiUrl = Environment.GetEnvironmentVariable("GROCERIES_API_URL") ?? "http://localhost:5000/";
        builder.Services.AddSingleton(new HttpClient { BaseAddress = new Uri(apiUrl) });
        builder.Services.AddSingleton<IsWorkingService>();
        builder.Services.AddSingleton<DepartmentsApiService>();
        builder.Services.AddSingleton<ProductsApiService>();
        builder.Services.AddTransient<ShoppingList>();
        builder.Services.AddTransient<Products>();
        builder.Services.AddTransient<Departments>();

        return builder.Build();
    }
}
