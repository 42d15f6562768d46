/*
 * Tests the plugin's admin side through the example host's HTTP endpoints, each test on a fresh
 * Shop. The tests cover the configure page, saving the form for all stores and for one store,
 * refusing unparsable input, the admin menu entry and the parsing of a gateway response body.
 * Results are read back through ISettingService and the in-memory notification queue.
 */
using System.Net.Http.Json;
using Nop.Core;
using Nop.Services.Configuration;
using Nop.Services.InMemory;
using Nop.Services.Messages;
using Nop.Web.Framework.Menu;

namespace Fendalia.Plugin.Payments.GoPay.Tests;

public class AdminTests
{
    [Fact]
    public async Task Configure_page_shows_stored_values()
    {
        using var shop = new Shop();
        await shop.Install();
        await shop.ChangeSettings(s => s.Identifier = "client-7");

        var page = await shop.Client.GetStringAsync("/Admin/GoPay/Configure");

        Assert.Contains("value=\"client-7\"", page);
        Assert.Contains("Client ID", page);
        // With the store scope at its default 0, meaning all stores, the page must offer no
        // per-store override fields.
        Assert.DoesNotContain("_OverrideForStore", page);
    }

    [Fact]
    public async Task Saving_stores_the_form_and_notifies()
    {
        using var shop = new Shop();
        await shop.Install();

        var response = await shop.PostConfiguration(("Identifier", "id-1"), ("Secret", "s-1"), ("GoID", "8123"),
            ("IsTest", "false"), ("MethodDescription", "Pay by GoPay"), ("SkipInfo", "false"));

        response.EnsureSuccessStatusCode();
        var settings = await shop.Get<ISettingService>().LoadSettingAsync<GoPaySettings>();
        Assert.Equal(("id-1", "s-1", "8123", false, "Pay by GoPay", false),
            (settings.Identifier, settings.Secret, settings.GoID, settings.IsTest, settings.MethodDescription, settings.SkipInfo));
        Assert.Contains("Admin.Plugins.Saved", ((InMemoryNotificationService)shop.Get<INotificationService>()).Messages);
    }

    [Fact]
    public async Task Saving_for_a_store_keeps_only_the_overridden_fields_for_that_store()
    {
        using var shop = new Shop();
        await shop.Install();
        var settingService = shop.Get<ISettingService>();
        var stored = await settingService.LoadSettingAsync<GoPaySettings>();
        // Secret gets a store 1 value of its own, and the admin scope is then switched to store 1.
        await settingService.SaveSettingOverridablePerStoreAsync(stored, s => s.Secret, true, 1);
        ((InMemoryStoreContext)shop.Get<IStoreContext>()).ActiveStoreScopeConfiguration = 1;

        Assert.Contains("Identifier_OverrideForStore", await shop.Client.GetStringAsync("/Admin/GoPay/Configure"));
        (await shop.PostConfiguration(("Identifier", "store-id"), ("Identifier_OverrideForStore", "true"), ("Secret", "store-secret"),
            ("IsTest", "true"), ("SkipInfo", "true"))).EnsureSuccessStatusCode();

        // Identifier was posted with its override flag, so store 1 holds the new value while the
        // shared store 0 value stays empty. Secret was posted without its flag, so the store 1
        // value set above must be gone.
        var settings = await settingService.LoadSettingAsync<GoPaySettings>(1);
        Assert.Equal("store-id", settings.Identifier);
        Assert.Equal("", (await settingService.LoadSettingAsync<GoPaySettings>()).Identifier);
        Assert.False(await settingService.SettingExistsAsync(settings, s => s.Secret, 1));
    }

    [Fact]
    public async Task Invalid_input_saves_nothing_and_shows_the_stored_values()
    {
        using var shop = new Shop();
        await shop.Install();
        await shop.ChangeSettings(s => s.Identifier = "stored");

        // IsTest cannot be bound from "notabool", so the form is invalid: the page comes back
        // showing the stored Identifier, not the typed one, and nothing is saved or notified.
        var page = await (await shop.PostConfiguration(("Identifier", "typed"), ("IsTest", "notabool"))).Content.ReadAsStringAsync();

        Assert.Contains("value=\"stored\"", page);
        Assert.Equal("stored", (await shop.Get<ISettingService>().LoadSettingAsync<GoPaySettings>()).Identifier);
        Assert.Empty(((InMemoryNotificationService)shop.Get<INotificationService>()).Messages);
    }

    [Fact]
    public async Task Admin_menu_holds_the_configuration_entry()
    {
        using var shop = new Shop();
        await shop.Install();

        // Assert.Single requires exactly one item under the root, so only one consumer may add to
        // the menu.
        var item = Assert.Single(await shop.Client.GetFromJsonAsync<List<AdminMenuItem>>("/Admin/Menu"));

        Assert.Equal(("GoPay", "/Admin/GoPay/Configure"), (item.Title, item.Url));
    }

    [Fact]
    public async Task Gateway_response_is_parsed_skipping_malformed_pairs_and_unknown_keys()
    {
        using var shop = new Shop();
        var body = "code=0&message=OK&transId=12&redirect=https%3A%2F%2Fx&message=a=b&unknown=1";

        var response = await shop.Client.GetFromJsonAsync<Controllers.GoPayController.PaymentResponse>(
            "/Admin/GoPay/ParseResponse?responseContent=" + Uri.EscapeDataString(body));

        Assert.Equal((0, "OK", "12", "https://x"), (response.Code, response.Message, response.TransId, response.Redirect));
    }
}
