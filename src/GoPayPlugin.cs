using Fendalia.Nop.Utils;
using Fendalia.Plugin.Payments.GoPay.Components;
using Fendalia.Plugin.Payments.GoPay.Services;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Web.Framework.Infrastructure;

namespace Fendalia.Plugin.Payments.GoPay;

/// <summary>
/// Represents a GoPay payment method
/// </summary>
public class GoPayPlugin: BasePlugin, IWidgetPlugin, IPaymentMethod
{

    #region Fields

    private readonly ISettingService _settingService;
    private readonly ILocalizationService _localizationService;
    private readonly IWebHelper _webHelper;
    private readonly IStoreContext  _storeContext;
    private readonly GoPaySettings _goPaySettings;
    private readonly ProcessPaymentService _processPaymentService;
    private readonly ILanguageService _languageService;

    #endregion
    
    #region Properties
    
    /// <summary>
    /// Gets a value indicating whether capture is supported
    /// </summary>
    public bool SupportCapture => false;

    /// <summary>
    /// Gets a value indicating whether partial refund is supported
    /// </summary>
    public bool SupportPartiallyRefund => false;

    /// <summary>
    /// Gets a value indicating whether refund is supported
    /// </summary>
    public bool SupportRefund => false;

    /// <summary>
    /// Gets a value indicating whether void is supported
    /// </summary>
    public bool SupportVoid => false;

    /// <summary>
    /// Gets a recurring payment type of payment method
    /// </summary>
    public RecurringPaymentType RecurringPaymentType => RecurringPaymentType.NotSupported;
    
    /// <summary>
    /// Gets a payment method type
    /// </summary>
    public PaymentMethodType PaymentMethodType => PaymentMethodType.Redirection;

    /// <summary>
    /// Gets a value indicating whether we should display a payment information page for this plugin
    /// </summary>
    public bool SkipPaymentInfo => SkipPaymentInfoCheck();

    /// <summary>
    /// Gets a value indicating whether to hide this plugin on the widget list page in the admin area
    /// </summary>
    public bool HideInWidgetList => false;
    
    #endregion
    
    #region Ctor

    /// <summary>
    /// All dependencies come from the container; ProcessPaymentService must be registered (see
    /// GoPayStartup) or resolving the plugin fails.
    /// </summary>
    public GoPayPlugin(
        ISettingService settingService, 
        ILocalizationService localizationService,
        IWebHelper webHelper,
        IStoreContext storeContext,
        GoPaySettings goPaySettings,
        ProcessPaymentService processPaymentService,
        ILanguageService languageService)
        {
            _settingService = settingService;
            _localizationService = localizationService;
            _webHelper = webHelper;
            _storeContext = storeContext;
            _goPaySettings = goPaySettings;
            _processPaymentService = processPaymentService;
            _languageService = languageService;
        }

        #endregion
        
        #region CustomMethods
        
        /// <summary>
        /// Checks if the settings should be skipped.
        /// </summary>
        /// <returns>Returns the value of the property <see cref="GoPaySettings.SkipInfo"/>.</returns>
        public bool SkipPaymentInfoCheck()
        {
            // Reads the settings instance injected at construction rather than reloading per
            // store, so the value reflects whatever scope the container resolved.
            return _goPaySettings.SkipInfo;
        }

        #endregion

    #region Methods
    
    /// <summary>
    /// Install the plugin
    /// </summary>
    public override async Task InstallAsync()
    {
        // Credentials start empty and test mode on, so the gateway cannot be used until
        // Identifier, Secret and GoID are configured; a numeric GoID is required later by
        // Int64.Parse.
        var settings = new GoPaySettings
        {
            Identifier = "",
            Secret = "",
            GoID = "",
            IsTest = true,
            MethodDescription = "Po dokončení objednávky budete přesměrování na stránku platební brány GoPay, kde si budete moci zvolit způsob platby.",
            SkipInfo = true,
        };

        // Settings are saved before locale resources and before the base install, so the plugin is
        // registered only after its settings exist.
        await _settingService.SaveSettingAsync(settings);
        await LocalizationHelper.AddOrUpdateLocalizationAsync<GoPayPlugin>(_localizationService, _languageService);
        await base.InstallAsync();
    }
    
    /// <summary>
    /// Gets a configuration page URL
    /// </summary>
    /// <returns>The URL to the configuration page</returns>
    public override string GetConfigurationPageUrl()
    {
        return $"{_webHelper.GetStoreLocation()}Admin/GoPay/Configure";
    }

    /// <summary>
    /// Update the plugin
    /// </summary>
    /// <param name="currentVersion">Current version of the plugin</param>
    /// <param name="targetVersion">New version of the plugin</param>
    public override async Task UpdateAsync(string currentVersion, string targetVersion)
    {
        // Update only refreshes locale resources; existing settings are kept as they are.
        await LocalizationHelper.AddOrUpdateLocalizationAsync<GoPayPlugin>(_localizationService, _languageService);
        await base.UpdateAsync(currentVersion, targetVersion);
    }

    /// <summary>
    /// Uninstall the plugin
    /// </summary>
    public override async Task UninstallAsync()
    {
        // Removes both settings and every resource under the plugin's key prefix; reinstalling
        // restores the defaults from InstallAsync.
        await _settingService.DeleteSettingAsync<GoPaySettings>();
        await _localizationService.DeleteLocaleResourcesAsync("Plugins.Payments.GoPay");
        await base.UninstallAsync();
    }


    /// <summary>
    /// Process a payment
    /// </summary>
    /// <param name="processPaymentRequest">Payment info required for an order processing</param>
    /// <returns>Process payment result</returns>
    public Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest)
    {
        // Returns an empty result without errors; the actual payment happens in
        // PostProcessPaymentAsync after the order is placed, as this is a redirection method.
        return Task.FromResult(new ProcessPaymentResult());
    }
    
    /// <summary>
    /// Post process payment (used by payment gateways that require redirecting to a third-party URL)
    /// </summary>
    /// <param name="postProcessPaymentRequest">Payment info required for an order processing</param>
    public async Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest)
    {
        // Creates the gateway payment and redirects the shopper; failures are only logged there,
        // so the order stays placed with no redirect.
        await _processPaymentService.ProcessGoPayPayment(postProcessPaymentRequest);
    }

    /// <summary>
    /// Returns a value indicating whether payment method should be hidden during checkout
    /// </summary>
    /// <param name="cart">Shopping cart</param>
    /// <returns>Result</returns>
    public Task<bool> HidePaymentMethodAsync(IList<ShoppingCartItem> cart)
    {
        // The method is never hidden, whatever the cart holds.
        return Task.FromResult(false);
    }

    /// <summary>
    /// Gets additional handling fee
    /// </summary>
    /// <param name="cart">Shopping cart</param>
    /// <returns>Additional handling fee</returns>
    public Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart)
    {
        return Task.FromResult(decimal.Zero);
    }

    /// <summary>
    /// Capture payment
    /// </summary>
    /// <param name="capturePaymentRequest">Capture payment request</param>
    /// <returns>Capture payment result</returns>
    public Task<CapturePaymentResult> CaptureAsync(CapturePaymentRequest capturePaymentRequest)
    {
        var result = new CapturePaymentResult();
        // Matches SupportCapture being false; refund, void and recurring calls below follow the
        // same pattern.
        result.AddError("Capture method not supported");
        return Task.FromResult(result);
    }

    /// <summary>
    /// Refunds a payment
    /// </summary>
    /// <param name="refundPaymentRequest">Request</param>
    /// <returns>Result</returns>
    public Task<RefundPaymentResult> RefundAsync(RefundPaymentRequest refundPaymentRequest)
    {
        var result = new RefundPaymentResult();
        result.AddError("Refund method not supported");
        return Task.FromResult(result);
    }

    /// <summary>
    /// Voids a payment
    /// </summary>
    /// <param name="voidPaymentRequest">Request</param>
    /// <returns>Result</returns>
    public Task<VoidPaymentResult> VoidAsync(VoidPaymentRequest voidPaymentRequest)
    {
        var result = new VoidPaymentResult();
        result.AddError("Void method not supported");
        return Task.FromResult(result);
    }

    /// <summary>
    /// Process recurring payment
    /// </summary>
    /// <param name="processPaymentRequest">Payment info required for an order processing</param>
    /// <returns>Process payment result</returns>
    public Task<ProcessPaymentResult> ProcessRecurringPaymentAsync(ProcessPaymentRequest processPaymentRequest)
    {
        var result = new ProcessPaymentResult();
        result.AddError("Recurring method not supported");
        return Task.FromResult(result);
    }

    /// <summary>
    /// Cancels a recurring payment
    /// </summary>
    /// <param name="cancelPaymentRequest">Request</param>
    /// <returns>Result</returns>
    public Task<CancelRecurringPaymentResult> CancelRecurringPaymentAsync(CancelRecurringPaymentRequest cancelPaymentRequest)
    {
        var result = new CancelRecurringPaymentResult();
        result.AddError("Cancelling recurring orders not supported");
        return Task.FromResult(result);
    }

    /// <summary>
    /// Gets a value indicating whether customers can complete a payment after order is placed but not completed (for redirection payment methods)
    /// </summary>
    /// <param name="order">Order</param>
    /// <returns>Result</returns>
    public Task<bool> CanRePostProcessPaymentAsync(Order order)
    {
        // A null order throws; any real order may always retry the redirect to the gateway.
        if (order == null)
            throw new ArgumentNullException(nameof(order));

        return Task.FromResult(true);
    }

    /// <summary>
    /// Validate payment form
    /// </summary>
    /// <param name="form">The parsed form values</param>
    /// <returns>A list of validating errors</returns>
    public Task<IList<string>> ValidatePaymentFormAsync(IFormCollection form)
    {
        // No payment form fields are collected, so there is nothing to validate.
        return Task.FromResult<IList<string>>(new List<string>());
    }

    /// <summary>
    /// Get payment information
    /// </summary>
    /// <param name="form">The parsed form values</param>
    /// <returns>Payment info holder</returns>
    public Task<ProcessPaymentRequest> GetPaymentInfoAsync(IFormCollection form)
    {
        return Task.FromResult(new ProcessPaymentRequest());
    }

    /// <summary>
    /// Gets a type of a view component for displaying plugin in public store
    /// </summary>
    /// <returns>View component type</returns>
    public Type GetPublicViewComponent()
    {
        // View shown when the shopper selects this method at checkout.
        return typeof(GoPayViewComponent);
    }

    /// <summary>
    /// Gets a payment method description that will be displayed on checkout pages in the public store
    /// </summary>
    /// <returns>Payment method description</returns>
    public Task<string> GetPaymentMethodDescriptionAsync()
    {
        // Text shown at checkout; defaults to the Czech text set at install.
        return Task.FromResult(_goPaySettings.MethodDescription);
    }

    /// <summary>
    /// The widget renders only at the bottom of the checkout-completed page, which is also the
    /// gateway ReturnUrl.
    /// </summary>
    public Task<IList<string>> GetWidgetZonesAsync()
    {
        return Task.FromResult<IList<string>>(new List<string>
        {
            PublicWidgetZones.CheckoutCompletedBottom
        });
    }

    /// <summary>
    /// The same component is returned for every zone, because only one zone is registered.
    /// </summary>
    public Type GetWidgetViewComponent(string widgetZone)
    {
        return typeof(PaymentStateViewComponent);
    }

    #endregion
    
}
