/*
 * Backs the plugin's admin configuration page and holds a helper that turns a URL-encoded
 * key=value response into a PaymentResponse. The GET Configure loads GoPaySettings for the active
 * store scope into a ConfigurationModel and, for a specific store, flags which values are
 * overridden there. The POST Configure copies the posted model into those settings, saves each one
 * per store, clears the settings cache once, and then re-renders through the GET action.
 */
using Microsoft.AspNetCore.Localization.Routing;
using Microsoft.AspNetCore.Mvc;
using Nop.Services.Configuration;
using Nop.Services.Messages;
using Nop.Services.Security;
using Nop.Services.Localization;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using GoPay;
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Services.Payments;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Mvc.Filters;
using Fendalia.Plugin.Payments.GoPay.Models;

namespace Fendalia.Plugin.Payments.GoPay.Controllers
{
    /// <summary>
    /// Every action here requires an administrator in the admin area, and unsafe requests such as
    /// the POST Configure must carry a valid antiforgery token.
    /// </summary>
    [AuthorizeAdmin]
    [Area(AreaNames.ADMIN)]
    [AutoValidateAntiforgeryToken]
    public class GoPayController : BasePluginController
    {
        #region Fields

        private readonly ILocalizationService _localizationService;
        private readonly INotificationService _notificationService;
        private readonly IPermissionService _permissionService;
        private readonly ISettingService _settingService;
        private readonly IStoreContext _storeContext;

        #endregion

        #region Ctor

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

        #endregion

        public async Task<IActionResult> Configure()
        {
            //prepare model
            var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
            // Scope 0 loads the all-stores settings; a store id loads that store's values and
            // falls back to the shared ones where no store value exists.
            var goPaySettings = await _settingService.LoadSettingAsync<GoPaySettings>(storeScope);

            var model = new ConfigurationModel
            {
                Identifier = goPaySettings.Identifier,
                ActiveStoreScopeConfiguration = storeScope,
                Secret = goPaySettings.Secret,
                GoID = goPaySettings.GoID,
                IsTest = goPaySettings.IsTest,
                MethodDescription = goPaySettings.MethodDescription,
                SkipInfo = goPaySettings.SkipInfo,
            };

            // Override flags only mean something for a specific store; with scope 0 they keep
            // their default of false.
            if (storeScope > 0)
            {
                model.Identifier_OverrideForStore = await _settingService.SettingExistsAsync(goPaySettings, x => x.Identifier, storeScope);
                model.Secret_OverrideForStore = await _settingService.SettingExistsAsync(goPaySettings, x => x.Secret, storeScope);
                model.GoID_OverrideForStore = await _settingService.SettingExistsAsync(goPaySettings , x=> x.GoID, storeScope);
                model.IsTest_OverrideForStore = await _settingService.SettingExistsAsync(goPaySettings, x => x.IsTest, storeScope);
                model.MethodDescription_OverrideForStore = await _settingService.SettingExistsAsync(goPaySettings, x => x.MethodDescription, storeScope);
                model.SkipInfo_OverrideForStore = await _settingService.SettingExistsAsync(goPaySettings, x => x.SkipInfo, storeScope);



            }
            // Prefixing "~" turns the plugin path into an app-relative view path.
            return View("~" + GoPayDefaults.PluginPath + "Views/Configure.cshtml", model);
        }

        [HttpPost]
        public async Task<IActionResult> Configure(ConfigurationModel model)
        {
            // On invalid input the form is rebuilt from the stored settings by the GET action, so
            // the posted values are not shown again.
            if (!ModelState.IsValid)
                return await Configure();

            //load settings for a chosen store scope
            var storeScope = await _storeContext.GetActiveStoreScopeConfigurationAsync();
            var goPaySettings = await _settingService.LoadSettingAsync<GoPaySettings>(storeScope);

            //save settings
            goPaySettings.Identifier = model.Identifier;
            goPaySettings.Secret = model.Secret;
            goPaySettings.GoID = model.GoID;
            goPaySettings.IsTest = model.IsTest;
            goPaySettings.MethodDescription = model.MethodDescription;
            goPaySettings.SkipInfo = model.SkipInfo;

            /* We do not clear cache after each setting update.
             * This behavior can increase performance because cached settings will not be cleared 
             * and loaded from database after each update */

            await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.Identifier, model.Identifier_OverrideForStore, storeScope, false);
            // Each save passes false so the cache is not cleared yet. With a store scope, an
            // unticked override removes that store's value so the shared value applies again,
            // while scope 0 writes the shared value.
            await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.Secret, model.Secret_OverrideForStore, storeScope, false);
            await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.GoID, model.GoID_OverrideForStore, storeScope, false);
            await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.IsTest, model.IsTest_OverrideForStore, storeScope, false);
            await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.MethodDescription, model.MethodDescription_OverrideForStore, storeScope, false);
            await _settingService.SaveSettingOverridablePerStoreAsync(goPaySettings, x => x.SkipInfo, model.SkipInfo_OverrideForStore, storeScope, false);

            // One cache clear after all six saves lets the next load see the new values.
            await _settingService.ClearCacheAsync();

            _notificationService.SuccessNotification(await _localizationService.GetResourceAsync("Admin.Plugins.Saved"));

            // Re-running the GET action reloads the settings that were just saved rather than
            // echoing the posted model.
            return await Configure();
        }

        /// <summary>
        /// Splits the text on '&amp;' into pairs and each pair on '=', filling only the known keys.
        /// For example "code=0&amp;transId=55&amp;redirect=a%2Fb" gives Code 0, TransId "55" and
        /// Redirect "a/b". A null input throws before any parsing.
        /// </summary>
        public async Task<PaymentResponse> ParseResponseAsync(string responseContent)
        {
            var response = new PaymentResponse();
            var parameters = responseContent.Split('&');

            foreach (var param in parameters)
            {
                // A value containing '=' splits into more than two parts and that pair is dropped;
                // unknown keys are ignored.
                var keyValue = param.Split('=');
                if (keyValue.Length == 2)
                {
                    var key = keyValue[0];
                    var value = keyValue[1];

                    switch (key)
                    {
                        case "code":
                            // int.Parse throws on a non-numeric or empty code, which ends the
                            // whole parse with an exception.
                            response.Code = int.Parse(value);
                            break;
                        case "message":
                            response.Message = value;
                            break;
                        case "transId":
                            response.TransId = value;
                            break;
                        case "redirect":
                            // Only redirect is percent-decoded; message and transId keep their raw
                            // encoded text.
                            response.Redirect = Uri.UnescapeDataString(value);
                            break;
                    }
                }
            }
            // The work is synchronous, so the result is wrapped in an already completed task.
            return await Task.FromResult(response);

        }

        /// <summary>
        /// Holds the four fields read by ParseResponseAsync; any field absent from the input keeps
        /// its default of 0 or null.
        /// </summary>
        public class PaymentResponse
        {
            public int Code { get; set; }
            public string Message { get; set; }
            public string TransId { get; set; }
            public string Redirect { get; set; }
        }
    }
}
