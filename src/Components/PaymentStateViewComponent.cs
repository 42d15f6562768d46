using Fendalia.Plugin.Payments.GoPay.Controllers;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Security;
using Nop.Web.Factories;
using Nop.Web.Framework.Components;
using Nop.Web.Models.Order;

namespace Fendalia.Plugin.Payments.GoPay.Components;

public class PaymentStateViewComponent : NopViewComponent
{
    #region Fields

    protected readonly IOrderService _orderService;
    protected readonly IWorkContext _workContext;
    protected readonly IOrderModelFactory _orderModelFactory;
    protected readonly ILocalizationService _localizationService;

    #endregion

    #region Ctor
    public PaymentStateViewComponent
        (
          IOrderService orderService,
          IWorkContext workContext,
          IOrderModelFactory orderModelFactory,
          ILocalizationService localizationService
        )
    {
        _orderService = orderService;
        _workContext = workContext;
        _orderModelFactory = orderModelFactory;
        _localizationService = localizationService;
    }
    #endregion
    /// <summary>
    /// Takes the first order returned by the order search for the current customer; 0 when the
    /// customer has no orders.
    /// </summary>
    public async Task<int> GetCurrentOrderId()
    {
        var customerId = (await _workContext.GetCurrentCustomerAsync()).Id;

        var orderId = (await _orderService.SearchOrdersAsync(customerId: customerId)).FirstOrDefault()?.Id ?? 0;

        return orderId;

    }
    public async Task<IViewComponentResult> InvokeAsync()
    {
        var currentOrderId = await GetCurrentOrderId();
        var order = await _orderService.GetOrderByIdAsync(currentOrderId);
        if (order == null)
            return Content(string.Empty);
        var paymentMethodStatus = await _localizationService.GetLocalizedEnumAsync(order.PaymentStatus);
        try
        {
            // Parsing works only when the localized text matches an enum name (case-insensitive);
            // otherwise the status falls back to Pending.
            // Only the in-memory order is changed here; nothing is saved.
            order.PaymentStatus = Enum.Parse<PaymentStatus>(paymentMethodStatus, true);
        }
        catch (Exception)
        {
            order.PaymentStatus = PaymentStatus.Pending;
        }

        // The view receives only the localized status text.
        var model = new OrderDetailsModel
        {
            PaymentMethodStatus = paymentMethodStatus,
        };
        return View("~/Plugins/Fendalia.Plugin.Payments.GoPay/Views/PaymentState.cshtml", model);
    }

}
