/*
 * Runs the example host on an in-memory test server, giving each test its own application and an
 * HTTP client for the admin and checkout endpoints. Helpers resolve services from the host's
 * container, and disposing the Shop tears the server down.
 */
using System.Text.RegularExpressions;
using Fendalia.Plugin.Payments.GoPay;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Nop.Services.Configuration;

namespace Fendalia.Plugin.Payments.GoPay.Tests;

/// <summary>The example host with the plugin, fresh for each test.</summary>
public sealed class Shop : IDisposable
{
    private readonly WebApplicationFactory<Program> _factory = new();

    public Shop()
    {
        // Redirects are returned to the caller instead of followed.
        Client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
    }

    public HttpClient Client { get; }

    /// <summary>
    /// Each call opens a new scope, so services from separate calls share no scoped instances.
    /// </summary>
    public T Get<T>() => _factory.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    public async Task Install() => (await Client.PostAsync("/Admin/Plugin/Install", null)).EnsureSuccessStatusCode();

    public async Task ChangeSettings(Action<GoPaySettings> change)
    {
        var settingService = Get<ISettingService>();
        var settings = await settingService.LoadSettingAsync<GoPaySettings>();
        change(settings);
        // The lambda only mutates the loaded object; nothing persists until this save.
        await settingService.SaveSettingAsync(settings);
    }

    public Task<HttpResponseMessage> Post(string url, params (string Key, string Value)[] fields) =>
        Client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.Key, f.Value))));

    /// <summary>Posts the configuration form with the antiforgery token of the page.</summary>
    public async Task<HttpResponseMessage> PostConfiguration(params (string Key, string Value)[] fields)
    {
        var page = await Client.GetStringAsync("/Admin/GoPay/Configure");
        // The pattern expects the name, type and value attributes in that order; group 1 holds the
        // token.
        var token = Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        return await Post("/Admin/GoPay/Configure", fields.Append(("__RequestVerificationToken", token)).ToArray());
    }

    /// <summary>
    /// Each price becomes a repeated field, so Checkout("10", "20") posts price=10&amp;price=20.
    /// </summary>
    public Task<HttpResponseMessage> Checkout(params string[] prices) =>
        Post("/checkout", prices.Select(p => ("price", p)).ToArray());

    public void Dispose() => _factory.Dispose();
}
