/*
 * Shows the payment status of an order from the current customer. It takes the first order from a
 * search by customer id, loads it again by id and gets the localized text of its PaymentStatus.
 * That text goes to the PaymentState view inside an OrderDetailsModel. When no order is found,
 * nothing is rendered.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Fendalia.Plugin.Payments.GoPay.Infrastructure;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Web.Factories;
using Nop.Web.Framework.Components;
using Nop.Web.Framework.Controllers;
using Nop.Web.Models.Order;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;

namespace Fendalia.Plugin.Payments.GoPay.Presentation.ViewComponents;

public class PaymentStateViewComponent : NopViewComponent
{
    protected readonly IOrderService _orderService;
    protected readonly IWorkContext _workContext;
    protected readonly IOrderModelFactory _orderModelFactory;
    protected readonly ILocalizationService _localizationService;

    public PaymentStateViewComponent(IOrderService orderService,
        IWorkContext workContext,
        IOrderModelFactory orderModelFactory,
        ILocalizationService localizationService)
    {
        this._orderService = orderService;
        this._workContext = workContext;
        this._orderModelFactory = orderModelFactory;
        this._localizationService = localizationService;
    }

    /// <summary>
    /// Takes the first order returned by the search for the current customer; 0 when the customer
    /// has none.
    /// </summary>
    public async Task<int> GetCurrentOrderId()
    {
        var customer = await _workContext.GetCurrentCustomerAsync();
        var orders = await _orderService.SearchOrdersAsync(customerId: customer.Id);
        return orders.FirstOrDefault()?.Id ?? 0;
    }
    
    public async Task<IViewComponentResult> InvokeAsync()
    {
        var orderId = await GetCurrentOrderId();
        // An id of 0 comes from GetCurrentOrderId when the customer has no orders, and loading it
        // yields null, which leads to the empty branch below.
        var order = await _orderService.GetOrderByIdAsync(orderId);
        // Empty content makes the component render nothing on the page.
        if (order == null)
            return Content(string.Empty);
        // This is the display text from the locale resources, not the enum name itself.
        var paymentMethodStatus = await _localizationService.GetLocalizedEnumAsync(order.PaymentStatus);
        
        try
        {
            // Parsing succeeds only when the localized text matches an enum member name, ignoring
            // case, and then sets the same status again; any other text, such as a translated
            // label, throws.
            order.PaymentStatus = Enum.Parse<PaymentStatus>(paymentMethodStatus, ignoreCase: true);
        }
        catch (Exception)
        {
            // Falls back to Pending. This change is made on the loaded order object only, and
            // nothing here saves it.
            order.PaymentStatus = PaymentStatus.Pending;
        }
        
        // Only PaymentMethodStatus is set, and every other OrderDetailsModel property keeps its
        // default.
        var model =  new OrderDetailsModel()
        {
            PaymentMethodStatus = paymentMethodStatus,
        };
        
        return View("~/Plugins/Fendalia.Plugin.Payments.GoPay/Presentation/Views/Public/PaymentState.cshtml", model);
    }
}
