/*
 * Starts a GoPay payment for a placed order and redirects the current browser response to the
 * gateway page. Settings are loaded for the current store, and IsTest picks the sandbox or
 * production endpoint for the connector. The connector gets an app token and then creates a
 * payment with the order total in minor units, CZK, the order id, the customer's email, the GoID
 * target and callback URLs built from the store URL. If the gateway client throws
 * GPClientException, the error is logged and no redirect is set.
 */
using System;
using System.Threading.Tasks;
using GoPay;
using GoPay.Common;
using GoPay.Model.Payment;
using GoPay.Model.Payments;
using Fendalia.Plugin.Payments.GoPay.Infrastructure;
using Fendalia.Plugin.Payments.GoPay.Infrastructure.Settings;
using Fendalia.Plugin.Payments.GoPay.Presentation.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Payments;

namespace Fendalia.Plugin.Payments.GoPay.Services.Implementations;

public class ProcessPaymentService
{
    private readonly ISettingService _settingService;
    private readonly ILocalizationService _localizationService;
    private readonly IWebHelper _webHelper;
    private readonly GoPayController _goPayController;
    private readonly IStoreContext _storeContext;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IOrderService _orderService;
    private readonly IWorkContext _workContext;
    private readonly IOrderTotalCalculationService _orderTotalCalculationService;
    private readonly IShoppingCartService _shoppingCartService;
    private readonly IOrderProcessingService _orderProcessingService;
    private readonly GoPaySettings _goPaySettings;
    /// <summary>
    /// Used when IsTest is true.
    /// </summary>
    private readonly string _testUrl = "https://gw.sandbox.gopay.com/api";
    /// <summary>
    /// Used when IsTest is false.
    /// </summary>
    private readonly string _productionUrl = "https://gate.gopay.cz/api";
    private readonly ILogger _logger;

    public ProcessPaymentService(ISettingService settingService,
        ILocalizationService localizationService,
        IWebHelper webHelper,
        GoPayController goPayController,
        IStoreContext storeContext,
        IHttpContextAccessor httpContextAccessor,
        IOrderService orderService,
        IWorkContext workContext,
        IOrderTotalCalculationService orderTotalCalculationService,
        IShoppingCartService shoppingCartService,
        IOrderProcessingService orderProcessingService,
        GoPaySettings goPaySettings,
        ILogger logger)
    {
        this._settingService = settingService;
        this._localizationService = localizationService;
        this._webHelper = webHelper;
        this._goPayController = goPayController;
        this._storeContext = storeContext;
        this._httpContextAccessor = httpContextAccessor;
        this._orderService = orderService;
        this._workContext = workContext;
        this._orderTotalCalculationService = orderTotalCalculationService;
        this._shoppingCartService = shoppingCartService;
        this._orderProcessingService = orderProcessingService;
        this._goPaySettings = goPaySettings;
        this._logger = logger;
    }

    public async Task ProcessGoPayPayment(PostProcessPaymentRequest postProcessPaymentRequest)
    {
        // The current store's id is used as the scope, so that store's own values take precedence
        // over the shared ones.
        var scope = _storeContext.GetCurrentStore().Id;
        var settings = await _settingService.LoadSettingAsync<GoPaySettings>(scope);
        var clientId = settings.Identifier;
        var secret = settings.Secret;
        var goID = settings.GoID;
        var isTest = settings.IsTest;
        var storeUrl = _storeContext.GetCurrentStore().Url;

        // The connector is built for the sandbox first and replaced with a production one when
        // IsTest is false.
        var gopayConnector = new GPConnector(_testUrl, clientId, secret, true);
        if (!isTest)
        {
            gopayConnector = new GPConnector(_productionUrl, clientId, secret, true);
        }

        // Gets the app token that the connector uses for the CreatePaymentAsync call below, so
        // this call must come first.
        gopayConnector.GetAppToken();

        var currentCustomer = await _workContext.GetCurrentCustomerAsync();
        var email = currentCustomer.Email;
        // The order id as text becomes the gateway's OrderNumber.
        string orderId = postProcessPaymentRequest.Order.Id.ToString();
        
        // The order total already holds shipping, tax, fees and discounts.
        decimal price = postProcessPaymentRequest.Order.OrderTotal;
        
        // The gateway takes amounts in minor units, so 123.456 becomes 12346; any fraction beyond
        // two decimals is rounded.
        var amount = (int)Math.Round(price * 100, MidpointRounding.AwayFromZero);

        // The decimal-to-int conversion above throws OverflowException for totals over
        // 21,474,836.47, and that happens outside the try block. The currency is always CZK,
        // whatever currency the order uses. long.Parse on GoID throws for empty or non-numeric
        // settings, and that is also not caught. The callback URLs are plain concatenation, so
        // they depend on the store Url ending with '/'.
        var payment = new BasePayment
        {
            Amount = amount,
            Currency = Currency.CZK,
            OrderNumber = orderId,
            Payer = new Payer
            {
                Contact = new PayerContact
                {
                    Email = email
                }
            },
            Target = new Target
            {
                GoId = long.Parse(goID),
                Type = Target.TargetType.ACCOUNT
            },
            Callback = new Callback
            {
                ReturnUrl = storeUrl + "checkout/completed",
                NotificationUrl = storeUrl + "handler"
            }
        };
        // Only GPClientException is caught, and any other exception from the gateway call
        // propagates to the caller.
        try {
            var response = await gopayConnector.CreatePaymentAsync(payment);
            var goPayUrl = response.GwUrl;
            // Sets a redirect status and Location header on the current response, which sends the
            // customer to the gateway page.
            _httpContextAccessor.HttpContext.Response.Redirect(goPayUrl);
        }
        catch (GPClientException exception) {
                // The error is only logged, so the response carries no redirect and the customer
                // is not sent to the gateway.
                _logger.Error(exception.ToString());
            }
    }
}
