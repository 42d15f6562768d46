/*
 * Registers GoPay with nopCommerce as a redirection payment method and as a widget.
 * ProcessPaymentAsync returns an empty result so the order can be placed, and
 * PostProcessPaymentAsync then passes the request to ProcessPaymentService. InstallAsync saves
 * default settings and adds localization resources, UpdateAsync refreshes those resources, and
 * UninstallAsync deletes the settings and every resource under the "Plugins.Payments.GoPay"
 * prefix. Capture, refund, void and recurring operations return a result carrying an error, and
 * their Support flags are false. The widget part renders PaymentStateViewComponent in the single
 * zone at the bottom of the checkout-completed page.
 */
using Nop.Core;
using Nop.Services.Cms;
using System.Threading.Tasks;
using Fendalia.Nop.Utils;
using Microsoft.AspNetCore.Http;
using Nop.Core.Domain.Orders;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Payments;
using Nop.Web.Framework.Infrastructure;
using Nop.Services.Plugins;
using Fendalia.Plugin.Payments.GoPay.Infrastructure.Settings;
using Fendalia.Plugin.Payments.GoPay.Presentation.ViewComponents;
using Fendalia.Plugin.Payments.GoPay.Services.Implementations;
using System;
using System.Collections.Generic;

namespace Fendalia.Plugin.Payments.GoPay.Infrastructure.PluginStartup;

public class GoPayPlugin : BasePlugin, IWidgetPlugin, IPaymentMethod
{
    private readonly ISettingService _settingService;
    private readonly ILocalizationService _localizationService;
    private readonly IWebHelper _webHelper;
    private readonly IStoreContext _storeContext;
    /// <summary>
    /// SkipInfo and MethodDescription are read from this injected instance rather than being loaded
    /// per store through _settingService, as HandlerController does.
    /// </summary>
    private readonly GoPaySettings _goPaySettings;
    private readonly ProcessPaymentService _processPaymentService;
    private readonly ILanguageService _languageService;

    #region Methods
    public GoPayPlugin(ISettingService settingService,
        ILocalizationService localizationService, IWebHelper webHelper, IStoreContext storeContext,
        GoPaySettings goPaySettings, ProcessPaymentService processPaymentService, ILanguageService languageService)
    {
        _settingService = settingService;
        _localizationService = localizationService;
        _webHelper = webHelper;
        _storeContext = storeContext;
        _goPaySettings = goPaySettings;
        _processPaymentService = processPaymentService;
        _languageService = languageService;
    }

    /// <summary>
    /// Backs SkipPaymentInfo. The install default is true, so checkout skips the payment-info step
    /// unless an admin turns it off.
    /// </summary>
    public bool SkipPaymentInfoCheck()
    {
        return _goPaySettings.SkipInfo;
    }

    /// <summary>
    /// Install plugin
    /// </summary>
    public override async Task InstallAsync()
    {
        //settings
        var goPaySettings = new GoPaySettings()
        {
            Identifier = "",
            Secret = "",
            GoID = "",
            IsTest = true,
            MethodDescription = "Po dokončení objednávky budete přesměrování na stránku platební brány GoPay, kde si budete moci zvolit způsob platby.",
            SkipInfo = true
        };
        // The credentials are saved blank with IsTest true, so a fresh install makes
        // HandlerController talk to the sandbox gateway until real values are configured.
        await _settingService.SaveSettingAsync(goPaySettings);
        // The same helper call runs in UpdateAsync, so resources added in later versions also
        // reach installs that already exist.
        await LocalizationHelper.AddOrUpdateLocalizationAsync<GoPayPlugin>(_localizationService, _languageService);

        // The base call runs last, after the plugin's own settings and resources exist.
        await base.InstallAsync();
    }

    public override string GetConfigurationPageUrl()
    {
        // Appends the admin route to the store's base location, matching the GoPay controller and
        // Configure action that the menu consumer points to.
        return _webHelper.GetStoreLocation() + "Admin/GoPay/Configure";
    }

    /// <summary>
    /// Update method
    /// </summary>
    public override async Task UpdateAsync(string currentVersion, string targetVersion)
    {
        await LocalizationHelper.AddOrUpdateLocalizationAsync<GoPayPlugin>(_localizationService, _languageService);
        await base.UpdateAsync(currentVersion, targetVersion);
    }

    /// <summary>
    /// Uninstall plugin
    /// </summary>
    public override async Task UninstallAsync()
    {
        await _settingService.DeleteSettingAsync<GoPaySettings>();
        // Removes every resource whose name starts with this prefix, including the menu title key
        // used by MenuItemEventConsumer.
        await _localizationService.DeleteLocaleResourcesAsync("Plugins.Payments.GoPay");
        await base.UninstallAsync();
    }

    public Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest)
    {
        // A result with no errors lets order placement succeed. The real payment happens after the
        // redirect done in PostProcessPaymentAsync.
        var result = new ProcessPaymentResult();
        return Task.FromResult(result);
    }

    public async Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest)
    {
        // ProcessPaymentService is resolved from the scoped registration added in GoPayStartup.
        await _processPaymentService.ProcessGoPayPayment(postProcessPaymentRequest);
    }

    public Task<bool> HidePaymentMethodAsync(IList<ShoppingCartItem> cart)
    {
        // The method is never hidden and never adds a fee, whatever the cart contains.
        return Task.FromResult(false);
    }

    public Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart)
    {
        return Task.FromResult(decimal.Zero);
    }

    public Task<CapturePaymentResult> CaptureAsync(CapturePaymentRequest capturePaymentRequest)
    {
        var result = new CapturePaymentResult();
        // Unsupported operations return one error instead of throwing, consistent with the false
        // Support flags below.
        result.AddError("Capture method not supported");
        return Task.FromResult(result);
    }

    public Task<RefundPaymentResult> RefundAsync(RefundPaymentRequest refundPaymentRequest)
    {
        var result = new RefundPaymentResult();
        result.AddError("Refund method not supported");
        return Task.FromResult(result);
    }

    public Task<VoidPaymentResult> VoidAsync(VoidPaymentRequest voidPaymentRequest)
    {
        var result = new VoidPaymentResult();
        result.AddError("Void method not supported");
        return Task.FromResult(result);
    }

    public Task<ProcessPaymentResult> ProcessRecurringPaymentAsync(ProcessPaymentRequest processPaymentRequest)
    {
        var result = new ProcessPaymentResult();
        result.AddError("Recurring method not supported");
        return Task.FromResult(result);
    }

    public Task<CancelRecurringPaymentResult> CancelRecurringPaymentAsync(
        CancelRecurringPaymentRequest cancelPaymentRequest)
    {
        var result = new CancelRecurringPaymentResult();
        result.AddError("Cancelling recurring orders not supported");
        return Task.FromResult(result);
    }

    public Task<bool> CanRePostProcessPaymentAsync(Order order)
    {
        // A null order throws. Any other order may be post-processed again, letting the customer
        // repeat the redirect to the gateway.
        if (order == null)
        {
            throw new ArgumentNullException(nameof(order));
        }

        return Task.FromResult(true);
    }

    public Task<IList<string>> ValidatePaymentFormAsync(IFormCollection form)
    {
        // The payment form is neither validated nor read. An empty error list counts as valid, and
        // GetPaymentInfoAsync returns a blank request.
        return Task.FromResult<IList<string>>(new List<string>());
    }

    public Task<ProcessPaymentRequest> GetPaymentInfoAsync(IFormCollection form)
    {
        return Task.FromResult(new ProcessPaymentRequest());
    }

    public Type GetPublicViewComponent()
    {
        return typeof(GoPayViewComponent);
    }

    public Task<string> GetPaymentMethodDescriptionAsync()
    {
        return Task.FromResult(_goPaySettings.MethodDescription);
    }

    public Task<IList<string>> GetWidgetZonesAsync()
    {
        // Only this one zone is returned, and GetWidgetViewComponent ignores the zone name, always
        // returning PaymentStateViewComponent.
        return Task.FromResult<IList<string>>(new List<string> { PublicWidgetZones.CheckoutCompletedBottom });
    }

    public Type GetWidgetViewComponent(string widgetZone)
    {
        return typeof(PaymentStateViewComponent);
    }
    #endregion

    #region Properties
    public bool SupportCapture => false;

    public bool SupportPartiallyRefund => false;

    public bool SupportRefund => false;

    public bool SupportVoid => false;

    public RecurringPaymentType RecurringPaymentType => RecurringPaymentType.NotSupported;

    public PaymentMethodType PaymentMethodType => PaymentMethodType.Redirection;

    /// <summary>
    /// Evaluated on every read, so it follows the injected settings' SkipInfo value.
    /// </summary>
    public bool SkipPaymentInfo => SkipPaymentInfoCheck();

    public bool HideInWidgetList => false;
    #endregion
}
