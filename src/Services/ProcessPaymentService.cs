/*
 * Starts a GoPay payment for a placed order and sends the shopper's browser to the gateway.
 * ProcessGoPayPayment loads GoPaySettings for the current store and picks the sandbox or
 * production API from IsTest. It then obtains a token and builds a CZK payment from the order
 * total, order id and current customer's email. Finally, it redirects the current HTTP response to
 * the gateway URL the API returns. It needs an active request, since it reads the current store,
 * customer and HttpContext.
 */
using GoPay;
using GoPay.Model.Payment;
using GoPay.Model.Payments;
using Fendalia.Plugin.Payments.GoPay.Controllers;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Stores;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Orders;
using Nop.Services.Payments;

namespace Fendalia.Plugin.Payments.GoPay.Services;

public class ProcessPaymentService
{
    
    #region Fields

    private readonly ISettingService _settingService;
    private readonly ILocalizationService _localizationService;
    private readonly IWebHelper _webHelper;
    private readonly GoPayController _goPayController;
    private readonly IStoreContext  _storeContext;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IOrderService _orderService;
    private readonly IWorkContext _workContext;
    private readonly IOrderTotalCalculationService _orderTotalCalculationService;
    private readonly IShoppingCartService _shoppingCartService;
    private readonly IOrderProcessingService _orderProcessingService;
    private readonly GoPaySettings _goPaySettings;
    private readonly ILogger  _logger;
    // Define your GoPay API credentials and URL
    
    private readonly string _testUrl = "https://gw.sandbox.gopay.com/api";
    /// <summary>
    /// Used instead of the sandbox URL whenever the store's IsTest setting is false.
    /// </summary>
    private readonly string _productionUrl = "https://gate.gopay.cz/api";

    #endregion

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
        ILogger logger
        )
    {
        _settingService = settingService;
        _localizationService = localizationService;
        _webHelper = webHelper;
        _goPayController = goPayController;
        _storeContext = storeContext;
        _httpContextAccessor = httpContextAccessor;
        _orderService = orderService;
        _workContext = workContext;
        _orderTotalCalculationService = orderTotalCalculationService;
        _shoppingCartService = shoppingCartService;
        _orderProcessingService = orderProcessingService;
        _goPaySettings = goPaySettings;
        _logger = logger;
    }

    public async Task ProcessGoPayPayment(PostProcessPaymentRequest postProcessPaymentRequest)
    {
      var storeScope = _storeContext.GetCurrentStore().Id;
      
    // Settings are loaded for the current store, so per-store overrides apply to credentials
    // and test mode.
    var settings = await _settingService.LoadSettingAsync<GoPaySettings>(storeScope);
            var clientId = settings.Identifier;
            var  clientSecret= settings.Secret;
            var goID = settings.GoID;
            var isTest = settings.IsTest;
        

        var store = _storeContext.GetCurrentStore();
        var storeUrl = store.Url;

        // The connector is first built on the sandbox URL and is rebuilt for production below only
        // when IsTest is false.
        var gopayConnector = new GPConnector(_testUrl, clientId, clientSecret);

        if (!isTest)
        {
            gopayConnector = new GPConnector(_productionUrl, clientId, clientSecret);
        }

    
        // Requests an access token with the client id and secret; this call sits outside the try
        // below, so its exceptions reach the caller.
        gopayConnector.GetAppToken();
        // The payer email comes from the customer in the current work context, not from the order.
        var customer = await _workContext.GetCurrentCustomerAsync();
        var email = customer.Email;
        var orderId = postProcessPaymentRequest.Order.Id.ToString();

        // The amount is the order total, with tax, shipping, fees and discounts applied.
        var price = postProcessPaymentRequest.Order.OrderTotal;

        // Amount is in minor units, rounded: for example 123.456 becomes 12346. Totals above
        // about 21.4 million overflow int.
        var priceInt = (int)Math.Round(price * 100, MidpointRounding.AwayFromZero);
        
        // Currency is always CZK. GoId is parsed with Int64.Parse outside the try, so an empty or
        // non-numeric GoID setting throws FormatException to the caller. Both callback URLs are
        // appended to store.Url with no separator, so the stored URL needs a trailing slash.
        var basePayment = new BasePayment
        {
            Amount = priceInt,
            Currency = global::GoPay.Common.Currency.CZK,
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
                GoId = Int64.Parse(goID),
                Type = Target.TargetType.ACCOUNT
            },
            Callback = new Callback
            {
                ReturnUrl = storeUrl + "checkout/completed",
                NotificationUrl = storeUrl +  "handler",
            }
        };
        // Only GPClientException is caught; it is logged, no redirect is made and the method
        // returns normally.
        try
        {
            var createResult = await gopayConnector.CreatePaymentAsync(basePayment);
            var gwUrl = createResult.GwUrl;

            // Sends the shopper to the gateway page created for this payment; HttpContext must be
            // non-null here.
            _httpContextAccessor.HttpContext.Response.Redirect(gwUrl);
        }
        catch (GPClientException gpce)
        {
            _logger.Error(gpce.ToString());  
        }
        
        
    }
    
}
