/*
 * Tests checkout end to end through the example host: each test configures a fresh Shop and places
 * orders through /checkout. It then checks the redirect, the payment the gateway recorded, the
 * stored order, and how notifications to /handler change that order. Payments are read and created
 * through a GPConnector that uses the same credentials as the shop.
 */
using System.Net;
using GoPay;
using GoPay.Model.Payments;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Services.Configuration;
using Nop.Services.InMemory;
using Nop.Services.Logging;
using Nop.Services.Orders;

namespace Fendalia.Plugin.Payments.GoPay.Tests;

public class CheckoutTests
{
    private const string SandboxUrl = "https://gw.sandbox.gopay.com/api";

    private static async Task<Shop> ConfiguredShop(bool isTest = true)
    {
        var shop = new Shop();
        await shop.Install();
        await shop.ChangeSettings(s => (s.Identifier, s.Secret, s.GoID, s.IsTest) = ("client", "secret", "8123", isTest));
        return shop;
    }

    private static GPConnector SandboxConnector()
    {
        var connector = new GPConnector(SandboxUrl, "client", "secret");
        connector.GetAppToken();
        return connector;
    }

    /// <summary>
    /// Takes the last path segment of the redirect Location as the payment id; this throws when
    /// there is no Location or when the segment is not a number.
    /// </summary>
    private static Payment RecordedPayment(HttpResponseMessage redirect) =>
        SandboxConnector().PaymentStatus(long.Parse(redirect.Headers.Location!.ToString().Split('/').Last()));

    /// <summary>
    /// Customer 1 is the host's only customer, and the in-memory search returns orders newest
    /// first, so this is the order placed last.
    /// </summary>
    private static async Task<Order> LatestOrder(Shop shop) => (await shop.Get<IOrderService>().SearchOrdersAsync(1)).First();

    [Fact]
    public async Task Checkout_offers_the_method_with_its_description_and_info_view()
    {
        using var shop = new Shop();
        await shop.Install();
        await shop.ChangeSettings(s => s.MethodDescription = "Pay by GoPay");
        // SkipInfo must be on after installation, since the info view's text is absent at first;
        // turning SkipInfo off then brings that text in.
        var infoText = "You will choose how to pay";

        var page = await shop.Client.GetStringAsync("/checkout");
        Assert.Contains("Pay by GoPay", page);
        Assert.DoesNotContain(infoText, page);

        await shop.ChangeSettings(s => s.SkipInfo = false);
        Assert.Contains(infoText, await shop.Client.GetStringAsync("/checkout"));
    }

    [Fact]
    public async Task Placed_order_redirects_to_the_gateway_payment_of_the_order_total()
    {
        using var shop = await ConfiguredShop();

        // Prices 100.45 and 50 plus shipping 49.50 make 199.95, which the gateway must hold as
        // 19995, in hundredths.
        var response = await shop.Post("/checkout", ("price", "100.45"), ("price", "50"), ("shipping", "49.50"));

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        var payment = RecordedPayment(response);
        var order = await LatestOrder(shop);
        var storeUrl = shop.Get<IStoreContext>().GetCurrentStore().Url;
        Assert.Equal(response.Headers.Location!.ToString(), payment.GwUrl);
        Assert.StartsWith(SandboxUrl, payment.GwUrl);
        Assert.Equal((19995L, global::GoPay.Common.Currency.CZK, order.Id.ToString(), "shopper@example.com", 8123L),
            (payment.Amount, payment.Currency, payment.OrderNumber, payment.Payer.Contact.Email, payment.Target.GoId));
        // Both callback URLs are the store URL with a path appended directly, so the store URL is
        // taken to end in a slash.
        Assert.Equal((storeUrl + "checkout/completed", storeUrl + "handler"), (payment.Callback.ReturnUrl, payment.Callback.NotificationUrl));
    }

    [Fact]
    public async Task Production_mode_and_gateway_refusal()
    {
        using var shop = await ConfiguredShop(isTest: false);

        Assert.StartsWith("https://gate.gopay.cz/api/", (await shop.Checkout("10")).Headers.Location!.ToString());

        // With a zero amount the payment is refused and the plugin sets no Location, so the
        // controller redirects to the completed page; the refusal is logged as a
        // GPClientException.
        var refused = await shop.Checkout("0");
        Assert.Equal("/checkout/completed", refused.Headers.Location!.ToString());
        Assert.Contains(((InMemoryLogger)shop.Get<ILogger>()).Errors, e => e.Contains(nameof(GPClientException)));
    }

    [Fact]
    public async Task Notification_applies_paid_and_canceled_states_only()
    {
        using var shop = await ConfiguredShop();
        var paid = RecordedPayment(await shop.Checkout("10"));
        var paidOrder = await LatestOrder(shop);
        var canceled = RecordedPayment(await shop.Checkout("20"));
        var canceledOrder = await LatestOrder(shop);

        (await shop.Client.GetAsync($"/handler?id={paid.Id}")).EnsureSuccessStatusCode();
        // A notification for a payment that is neither paid nor canceled must leave the order
        // pending.
        Assert.Equal(PaymentStatus.Pending, paidOrder.PaymentStatus);

        // The canceled payment is notified twice. The second call must still succeed even though
        // CancelOrderAsync throws for an order that is already cancelled, and cancelling leaves
        // the payment status pending.
        GPConnector.SetState(paid.Id, Payment.SessionState.PAID);
        GPConnector.SetState(canceled.Id, Payment.SessionState.CANCELED);
        (await shop.Client.GetAsync($"/handler?id={paid.Id}")).EnsureSuccessStatusCode();
        (await shop.Client.GetAsync($"/handler?id={canceled.Id}")).EnsureSuccessStatusCode();
        (await shop.Client.GetAsync($"/handler?id={canceled.Id}")).EnsureSuccessStatusCode();

        Assert.Equal(PaymentStatus.Paid, paidOrder.PaymentStatus);
        Assert.Equal(((int)OrderStatus.Cancelled, PaymentStatus.Pending), (canceledOrder.OrderStatusId, canceledOrder.PaymentStatus));
    }

    [Fact]
    public async Task Checkout_and_notification_use_the_current_store_settings()
    {
        using var shop = new Shop();
        await shop.Install();
        var settingService = shop.Get<ISettingService>();
        // Credentials are saved for store 1 alone, not for store 0, so checkout and notification
        // only work if the plugin loads the current store's settings.
        var settings = await settingService.LoadSettingAsync<GoPaySettings>(1);
        (settings.Identifier, settings.Secret, settings.GoID) = ("client", "secret", "8123");
        await settingService.SaveSettingAsync(settings, 1);

        var payment = RecordedPayment(await shop.Checkout("10"));
        GPConnector.SetState(payment.Id, Payment.SessionState.PAID);
        (await shop.Client.GetAsync($"/handler?id={payment.Id}")).EnsureSuccessStatusCode();

        Assert.Equal(PaymentStatus.Paid, (await LatestOrder(shop)).PaymentStatus);
    }

    [Fact]
    public async Task Notification_refuses_foreign_malformed_and_unknown_payments()
    {
        using var shop = await ConfiguredShop();
        var payment = RecordedPayment(await shop.Checkout("10"));
        GPConnector.SetState(payment.Id, Payment.SessionState.PAID);
        var connector = SandboxConnector();
        async Task<long> Create(string orderNumber) => (await connector.CreatePaymentAsync(new Payment
            { Amount = 1, OrderNumber = orderNumber, Target = new global::GoPay.Model.Payment.Target { GoId = 8123 } })).Id;

        // A non-numeric order number is refused with 400, and a number with no order behind it
        // gets 404. After the shop's GoID changes, the paid payment of its own order is refused
        // too, and the order stays pending.
        Assert.Equal(HttpStatusCode.BadRequest, (await shop.Client.GetAsync($"/handler?id={await Create("A-1")}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await shop.Client.GetAsync($"/handler?id={await Create("999")}")).StatusCode);
        await shop.ChangeSettings(s => s.GoID = "9999");
        Assert.Equal(HttpStatusCode.BadRequest, (await shop.Client.GetAsync($"/handler?id={payment.Id}")).StatusCode);
        Assert.Equal(PaymentStatus.Pending, (await LatestOrder(shop)).PaymentStatus);
    }

    [Fact]
    public async Task Completed_page_shows_the_latest_order_payment_status()
    {
        using var shop = await ConfiguredShop();
        // Before any order, the completed page shows no status; afterwards it follows the latest
        // order, including a change made straight through the order service.
        Assert.DoesNotContain("Payment status", await shop.Client.GetStringAsync("/checkout/completed"));
        await shop.Checkout("10");

        Assert.Contains("Payment status: Pending", await shop.Client.GetStringAsync("/checkout/completed"));

        await shop.Get<IOrderProcessingService>().MarkOrderAsPaidAsync(await LatestOrder(shop));
        Assert.Contains("Payment status: Paid", await shop.Client.GetStringAsync("/checkout/completed"));
    }
}
