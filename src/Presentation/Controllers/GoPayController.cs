/*
 * Runs the admin configuration page for the GoPay settings and parses the gateway's key=value
 * response text. The GET action loads the settings for the active store scope and, when a single
 * store is chosen, marks which fields hold a value stored for that store. The POST action copies
 * the posted values onto the loaded settings and saves each one with its override flag. It then
 * clears the settings cache once and re-renders through the GET action. ProcessPaymentService
 * takes this controller as a dependency.
 */
using System;
using System.Threading.Tasks;
using Fendalia.Plugin.Payments.GoPay.Presentation.Models;
using Fendalia.Plugin.Payments.GoPay.Infrastructure;
using Fendalia.Plugin.Payments.GoPay.Infrastructure.Settings;
using Nop.Core;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Web.Framework.Controllers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Nop.Web.Framework.Mvc.Filters;

namespace Fendalia.Plugin.Payments.GoPay.Presentation.Controllers;

/// <summary>
/// Area and AuthorizeAdmin put the controller in the admin area and limit it to admin users, and
/// AutoValidateAntiforgeryToken requires an antiforgery token on every POST.
/// </summary>
[Area("Admin")]
[AuthorizeAdmin]
[AutoValidateAntiforgeryToken]
public class GoPayController : BasePluginController
{
    private readonly ILocalizationService _localizationService;
    private readonly INotificationService _notificationService;
    private readonly IPermissionService _permissionService;
    private readonly ISettingService _settingService;
    private readonly IStoreContext _storeContext;


    public GoPayController(ILocalizationService localizationService,
        INotificationService notificationService,
        IPermissionService permissionService,
        ISettingService settingService,
        IStoreContext storeContext)
    {
        _localizationService = localizationService;
        _notificationService = notificationService;
        _permissionService = permissionService;
        _settingService = settingService;
        _storeContext = storeContext;
    }

    public async Task<IActionResult> Configure()
    {
        // A scope of 0 is the shared, all-stores configuration, and a positive value is one
        // store's id.
        var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();

        // For a store scope this returns that store's values where they exist and the shared
        // values elsewhere.
        var goPaySettings = await _settingService.LoadSettingAsync<GoPaySettings>(storeScope);

        var model = new ConfigurationModel
        {
            Identifier = goPaySettings.Identifier,
            ActiveStoreScopeConfiguration = storeScope,
            Secret = goPaySettings.Secret,
            GoID = goPaySettings.GoID,
            IsTest = goPaySettings.IsTest,
            MethodDescription = goPaySettings.MethodDescription,
            SkipInfo = goPaySettings.SkipInfo
        };

        // Override flags only mean something for a single store, so with scope 0 they keep their
        // default false.
        if (storeScope > 0)
        {
            // Each flag is true only when a row exists for that property under this store, so a
            // store with its own Secret but a shared GoID shows true for Secret and false for
            // GoID.
            model.Identifier_OverrideForStore =
                await _settingService.SettingExistsAsync(goPaySettings, x => x.Identifier, storeScope);
            model.Secret_OverrideForStore =
                await _settingService.SettingExistsAsync(goPaySettings, x => x.Secret, storeScope);
            model.GoID_OverrideForStore =
                await _settingService.SettingExistsAsync(goPaySettings, x => x.GoID, storeScope);
            model.IsTest_OverrideForStore =
                await _settingService.SettingExistsAsync(goPaySettings, x => x.IsTest, storeScope);
            model.MethodDescription_OverrideForStore =
                await _settingService.SettingExistsAsync(goPaySettings, x => x.MethodDescription, storeScope);
            model.SkipInfo_OverrideForStore =
                await _settingService.SettingExistsAsync(goPaySettings, x => x.SkipInfo, storeScope);
        }

        return View($"~{GoPayDefaults.PluginPath}Presentation/Views/Admin/Configure.cshtml", model);
    }

    [HttpPost]
    public async Task<IActionResult> Configure(ConfigurationModel model)
    {
        // The GET action builds a fresh model from the stored settings, so the posted values are
        // not passed back as the model and only ModelState carries them and their errors.
        if (!ModelState.IsValid)
            return await Configure();

        // The scope is read again from the store context rather than taken from
        // model.ActiveStoreScopeConfiguration.
        var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();

        var goPaySettings = await _settingService.LoadSettingAsync<GoPaySettings>(storeScope);

        goPaySettings.Identifier = model.Identifier;
        goPaySettings.Secret = model.Secret;
        goPaySettings.GoID = model.GoID;
        goPaySettings.IsTest = model.IsTest;
        goPaySettings.MethodDescription = model.MethodDescription;
        goPaySettings.SkipInfo = model.SkipInfo;
        
        // When the flag is true or the scope is 0, the value is saved for that scope, otherwise
        // the store's own row is deleted so the shared value applies; the final false skips the
        // per-call cache clear.
        await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.Identifier,
            model.Identifier_OverrideForStore, storeScope, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.Secret,
            model.Secret_OverrideForStore, storeScope, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.GoID,
            model.GoID_OverrideForStore, storeScope, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.IsTest,
            model.IsTest_OverrideForStore, storeScope, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.MethodDescription,
            model.MethodDescription_OverrideForStore, storeScope, false);
        await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.SkipInfo,
            model.SkipInfo_OverrideForStore, storeScope, false);


        // One cache clear after all six saves replaces the six clears that the false arguments
        // skipped, so later loads see the new values.
        await _settingService.ClearCacheAsync();

        _notificationService.SuccessNotification(await _localizationService.GetResourceAsync("Admin.Plugins.Saved"));

        // Re-rendering through GET shows the values as stored and recomputes the override flags.
        return await Configure();
    }

    public class PaymentResponse
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public string TransId { get; set; }
        public string Redirect { get; set; }
    }

    /// <summary>
    /// Splits on '&amp;' and then '=' and keeps only pairs with exactly two parts, so a value that
    /// contains '=' or a part with no '=' is dropped, and unknown or differently cased keys are
    /// ignored. For example "code=0&amp;transId=42&amp;redirect=a%2Fb" gives Code 0, TransId "42"
    /// and Redirect "a/b". Only redirect is unescaped and message stays as sent. A non-numeric code
    /// makes int.Parse throw, null input throws, and an empty string yields a response with Code 0
    /// and null strings.
    /// </summary>
    public async Task<PaymentResponse> ParseResponseAsync(string responseContent)
    {
        var parameters = responseContent.Split('&');
        var response = new PaymentResponse();

        foreach (var parameter in parameters)
        {
            var keyValue = parameter.Split('=');
            if (keyValue.Length == 2)
            {
                var key = keyValue[0];
                var value = keyValue[1];

                switch (key)
                {
                    case "code":
                        response.Code = int.Parse(value);
                        break;
                    case "message":
                        response.Message = value;
                        break;
                    case "transId":
                        response.TransId = value;
                        break;
                    case "redirect":
                        response.Redirect = Uri.UnescapeDataString(value);
                        break;
                }
            }
        }

        // All the work is synchronous, so the finished result is only wrapped in a completed task.
        return await Task.FromResult(response);
    }
}
