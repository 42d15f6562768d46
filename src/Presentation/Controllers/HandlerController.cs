/*
 * Exposes a GET endpoint at the "Handler" route taking a gateway payment id. It loads the current
 * store's GoPay settings, picks the sandbox or production gateway, obtains an app token, queries
 * the payment status, and updates the matching order. Only the PAID and CANCELED states change the
 * order, and every request that completes returns the same 200 response.
 */
using GoPay;
using GoPay.Model.Payments;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Configuration;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Fendalia.Plugin.Payments.GoPay.Infrastructure.Settings;
using Nop.Core;

namespace Fendalia.Plugin.Payments.GoPay.Presentation.Controllers;

[Route("[controller]")]
[ApiController]
public class HandlerController : ControllerBase
{
    private readonly IOrderProcessingService _orderProcessingService;
    private readonly IOrderService _orderService;
    private readonly ILogger _logger;
    private readonly ISettingService _settingService;
    private readonly IStoreContext _storeContext;

    private readonly string _testUrl = "https://gw.sandbox.gopay.com/api";

    private readonly string _productionUrl = "https://gate.gopay.cz/api";

    
    public HandlerController(IOrderProcessingService orderProcessingService, IOrderService orderService, ILogger logger,
        ISettingService settingService, IStoreContext storeContext)
    {
        _orderProcessingService = orderProcessingService;
        _orderService = orderService;
        _logger = logger;
        _settingService = settingService;
        _storeContext = storeContext;
    }

    [HttpGet]
    public async Task<IActionResult> HandlePaymentAsync([FromQuery] string id, [FromQuery] string parent_id)
    {
        // The settings are loaded for the current store's id, so each store can use its own
        // credentials and test flag.
        var storeScope = _storeContext.GetCurrentStore().Id;
        var settings = await _settingService.LoadSettingAsync<GoPaySettings>(storeScope);
        var clientId = settings.Identifier;
        var clientSecret = settings.Secret;
        var goId = settings.GoID;
        var isTest = settings.IsTest;


        // Обработка платежей
        var goPay = new GPConnector(_testUrl, clientId, clientSecret, true);
        // long.Parse throws on a missing or non-numeric id, which fails the request before any
        // gateway call is made.
        var gopayPaymentId = long.Parse(id);
        // IsTest true keeps the sandbox connector built above, while false replaces it with one
        // for the production gateway.
        if (!isTest)
        {
            goPay = new GPConnector(_productionUrl, clientId, clientSecret, true); //Test URL : https://gw.sandbox.gopay.com/api
        }

        // The app token is requested before the status query, which depends on it.
        goPay.GetAppToken();
        var result = goPay.PaymentStatus(gopayPaymentId);
        // The gateway's order number is treated as the nopCommerce order id, so int.Parse throws
        // if it is not numeric.
        var order = await _orderService.GetOrderByIdAsync(int.Parse(result.OrderNumber));
        // PAID marks the order paid. CANCELED cancels it with customer notification, but only when
        // CanCancelOrder allows it. Any other state leaves the order as it is.
        if (result.State == Payment.SessionState.PAID)
        {
            await _orderProcessingService.MarkOrderAsPaidAsync(order);
        }
        else if (result.State == Payment.SessionState.CANCELED && _orderProcessingService.CanCancelOrder(order))
        {
            await _orderProcessingService.CancelOrderAsync(order, true);
        }

        // The same success message is returned whether or not the order was changed.
        return Ok(new { Message = "Payment status processed successfully" });
    }
}
