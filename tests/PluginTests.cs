/*
 * Tests the GoPay payment plugin's lifecycle, with a fresh Shop host for each test. Each test
 * installs through the admin endpoint, then updates or uninstalls over HTTP and reads the outcome
 * back through the setting and localization services of the host. The last test calls the payment
 * method directly, without installing, to check its fixed error answers.
 */
using Nop.Core.Domain.Orders;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Payments;

namespace Fendalia.Plugin.Payments.GoPay.Tests;

public class PluginTests
{
    private const string MenuTitle = "Plugins.Payments.GoPay.Menu.Title";

    [Fact]
    public async Task Install_saves_default_settings_and_adds_resources()
    {
        using var shop = new Shop();
        await shop.Install();

        var settings = await shop.Get<ISettingService>().LoadSettingAsync<GoPaySettings>();
        // Credentials default to empty strings, compared as one tuple so a single assertion covers
        // all three.
        Assert.Equal(("", "", ""), (settings.Identifier, settings.Secret, settings.GoID));
        Assert.True(settings.IsTest);
        Assert.True(settings.SkipInfo);
        Assert.StartsWith("Po dokončení objednávky", settings.MethodDescription);
        Assert.Equal("GoPay", await shop.Get<ILocalizationService>().GetResourceAsync(MenuTitle));
    }

    [Fact]
    public async Task Update_restores_resources_and_keeps_settings()
    {
        using var shop = new Shop();
        await shop.Install();
        // The setting and the menu title are both edited so the update can be checked treating
        // them differently: the setting survives, the resource is reset.
        await shop.ChangeSettings(s => s.Identifier = "kept");
        var localizationService = shop.Get<ILocalizationService>();
        await localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string> { [MenuTitle] = "changed" }, 1);

        (await shop.Client.PostAsync("/Admin/Plugin/Update?currentVersion=1.0&targetVersion=1.1", null)).EnsureSuccessStatusCode();

        Assert.Equal("GoPay", await localizationService.GetResourceAsync(MenuTitle));
        Assert.Equal("kept", (await shop.Get<ISettingService>().LoadSettingAsync<GoPaySettings>()).Identifier);
    }

    [Fact]
    public async Task Uninstall_removes_settings_and_resources()
    {
        using var shop = new Shop();
        await shop.Install();

        (await shop.Client.PostAsync("/Admin/Plugin/Uninstall", null)).EnsureSuccessStatusCode();

        var settings = await shop.Get<ISettingService>().LoadSettingAsync<GoPaySettings>();
        // Reloading after uninstall yields defaults rather than the installed values, showing the
        // stored settings were deleted.
        Assert.False(settings.IsTest);
        Assert.Null(settings.MethodDescription);
        // With the resource removed, the lookup is expected to fall back to returning the key
        // itself.
        Assert.Equal(MenuTitle, await shop.Get<ILocalizationService>().GetResourceAsync(MenuTitle));
    }

    [Fact]
    public async Task Unsupported_operations_answer_with_errors()
    {
        using var shop = new Shop();
        // Nothing is installed here; the plugin is resolved straight from the container.
        var plugin = shop.Get<IPaymentMethod>();

        Assert.Equal("Capture method not supported", (await plugin.CaptureAsync(new CapturePaymentRequest())).Errors.Single());
        Assert.Equal("Refund method not supported", (await plugin.RefundAsync(new RefundPaymentRequest())).Errors.Single());
        Assert.Equal("Void method not supported", (await plugin.VoidAsync(new VoidPaymentRequest())).Errors.Single());
        Assert.Equal("Recurring method not supported", (await plugin.ProcessRecurringPaymentAsync(new ProcessPaymentRequest())).Errors.Single());
        Assert.Equal("Cancelling recurring orders not supported",
            (await plugin.CancelRecurringPaymentAsync(new CancelRecurringPaymentRequest())).Errors.Single());
        // Re-posting is allowed for any order, yet a null order must throw rather than return
        // false.
        Assert.True(await plugin.CanRePostProcessPaymentAsync(new Order()));
        await Assert.ThrowsAsync<ArgumentNullException>(() => plugin.CanRePostProcessPaymentAsync(null));
    }
}
