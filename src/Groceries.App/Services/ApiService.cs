using System.Net.Http.Json;
using Groceries.App.Models;

namespace Groceries.App.Services;

/// <summary>
/// Loads and stores the models of one route of the back end.
/// </summary>
public class ApiService<T>(HttpClient http, string route)
{
    public async Task<List<T>> EnumerateAsync() => (await http.GetFromJsonAsync<List<T>>(route))!;

    public async Task<T> SingleAsync(string? id) => (await http.GetFromJsonAsync<T>($"{route}/{id}"))!;

    /// <summary>
    /// Adds the model when its Id is empty, else replaces it; returns the stored model.
    /// </summary>
    public async Task<T> AddOrUpdateAsync(T model)
    {
        var response = await http.PostAsJsonAsync(route, model);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    public async Task DeleteAsync(string? id) => (await http.DeleteAsync($"{route}/{id}")).EnsureSuccessStatusCode();
}

public class DepartmentsApiService(HttpClient http) : ApiService<DepartmentModel>(http, "departments");

public class ProductsApiService(HttpClient http) : ApiService<ProductModel>(http, "products");
