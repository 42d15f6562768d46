/*
 * Receives the gateway's payment notification as a GET with the payment id in the query. It asks
 * the gateway for that payment's status using the current store's GoPaySettings and applies the
 * result to the matching order. The payment must report the store's configured GoID and an integer
 * order number matching an existing order, otherwise a 400 or 404 is returned. A PAID state marks
 * the order paid, a CANCELED state cancels it when allowed, and any other state only returns 200.
 */
using GoPay;
using Fendalia.Plugin.Payments.GoPay.Controllers;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Services.Configuration;
using Nop.Services.Logging;
using Nop.Services.Orders;

namespace Fendalia.Plugin.Payments.GoPay.Controllers
{
    /// <summary>
    /// The action is routed at the controller name, outside the admin area and without admin
    /// authorization.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class HandlerController : ControllerBase
    {
        #region Fields 
        private readonly IOrderProcessingService _orderProcessingService;
        private readonly IOrderService _orderService;
        private readonly ILogger _logger;
        private readonly ISettingService _settingService;
        private readonly IStoreContext _storeContext;
        #endregion

        #region URL

        private readonly string _testUrl = "https://gw.sandbox.gopay.com/api";
        private readonly string _productionUrl = "https://gate.gopay.cz/api";

        #endregion

        #region Ctor

        public HandlerController(IOrderProcessingService orderProcessingService,
            IOrderService orderService,
            ILogger logger,
            ISettingService settingService,
            IStoreContext storeContext)
        {
            _orderProcessingService = orderProcessingService;
            _orderService = orderService;
            _logger = logger;
            _settingService = settingService;
            _storeContext = storeContext;
        }
        #endregion
        [HttpGet]
        public async Task<IActionResult> HandlePaymentAsync([FromQuery] string id, [FromQuery] string parent_id)
        {
            // Settings come from the store serving this request, not from an admin store scope.
            int storeScope = _storeContext.GetCurrentStore().Id;
            GoPaySettings goPaySettings = await _settingService.LoadSettingAsync<GoPaySettings>(storeScope);
            string ClientID = goPaySettings.Identifier;
            string ClientSecret = goPaySettings.Secret;
            string GoId = goPaySettings.GoID;
            bool IsTest = goPaySettings.IsTest;
            // The connector starts on the test endpoint and is replaced with the production one
            // when IsTest is false.
            var goPayConnector = new GPConnector(_testUrl, ClientID, ClientSecret, true);
            // A missing or non-numeric id throws here, before any gateway call.
            long gopayId = long.Parse(id);
            if (IsTest == false)
            {
                goPayConnector = new GPConnector(_productionUrl, ClientID, ClientSecret, true);
            }
            // The token is requested on the connector before the status query that follows.
            goPayConnector.GetAppToken();

            var response = goPayConnector.PaymentStatus(gopayId);

            // Comparing the returned GoID with the configured one, trimmed and ordinal, rejects
            // payments made under another GoID; a null response or target is rejected the same
            // way.
            if (response?.Target == null || !string.Equals(response.Target.GoId.ToString(), GoId?.Trim(), StringComparison.Ordinal))
            {
                return BadRequest(new { message = "Payment does not belong to this store" });
            }

            // The order number carried by the payment must parse as an integer order id.
            if (!int.TryParse(response.OrderNumber, out var orderId))
            {
                return BadRequest(new { message = "Invalid order number" });
            }

            var order = await _orderService.GetOrderByIdAsync(orderId);
            if (order == null)
            {
                return NotFound(new { message = "Order not found" });
            }

            //mark order as paid
            if (response.State == global::GoPay.Model.Payments.Payment.SessionState.PAID)
            {
                await _orderProcessingService.MarkOrderAsPaidAsync(order);
            }
            else if (response.State == global::GoPay.Model.Payments.Payment.SessionState.CANCELED && _orderProcessingService.CanCancelOrder(order))
            {
                // A cancelled payment cancels the order through the order processing service, which
                // returns stock, adds notes and raises the cancel events; other states leave the
                // order as it is.
                await _orderProcessingService.CancelOrderAsync(order, true);
            }
            // Any state other than PAID, or a CANCELED order that cannot be cancelled, still
            // answers 200 without changing the order.
            return Ok(new { message = "Payment status processed successfully" });
        }
    }

}
