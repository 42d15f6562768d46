/*
 * Plays the shop's part in a checkout for whichever IPaymentMethod and IWidgetPlugin the container
 * supplies. The index view is given the payment method, and the completed view is given the widget
 * plugin. PlaceOrder validates the posted form, processes the payment, stores a pending order for
 * the current customer and then passes that order to PostProcessPaymentAsync. If either of the
 * first two steps reports errors, it returns 400 before any order exists.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Services.Cms;
using Nop.Services.Orders;
using Nop.Services.Payments;

namespace Example;

/// <summary>The host's checkout: offers the payment method, places the order and shows the completed page.</summary>
[Route("checkout")]
public class CheckoutController : Controller
{
    private readonly IPaymentMethod _paymentMethod;
    private readonly IWidgetPlugin _widgetPlugin;
    private readonly IOrderService _orderService;
    private readonly IWorkContext _workContext;

    public CheckoutController(IPaymentMethod paymentMethod, IWidgetPlugin widgetPlugin, IOrderService orderService, IWorkContext workContext)
    {
        _paymentMethod = paymentMethod;
        _widgetPlugin = widgetPlugin;
        _orderService = orderService;
        _workContext = workContext;
    }

    [HttpGet]
    public IActionResult Index() => View(_paymentMethod);

    [HttpPost]
    public async Task<IActionResult> PlaceOrder(decimal[] price, decimal shipping)
    {
        var errors = await _paymentMethod.ValidatePaymentFormAsync(Request.Form);
        if (errors.Any())
            return BadRequest(errors);
        var result = await _paymentMethod.ProcessPaymentAsync(await _paymentMethod.GetPaymentInfoAsync(Request.Form));
        if (!result.Success)
            return BadRequest(result.Errors);

        var customer = await _workContext.GetCurrentCustomerAsync();
        // The total is the sum of all posted price values plus shipping: prices 100.45 and 50 with
        // shipping 49.50 give 199.95, and with no price values the total is the shipping alone.
        var order = new Order { CustomerId = customer.Id, OrderStatusId = (int)OrderStatus.Pending, PaymentStatus = PaymentStatus.Pending, OrderTotal = price.Sum() + shipping };
        await _orderService.InsertOrderAsync(order);

        await _paymentMethod.PostProcessPaymentAsync(new PostProcessPaymentRequest { Order = order });

        // The plugin redirects the shopper to the gateway itself; otherwise the order is done here.
        return Response.Headers.Location.Count > 0 ? new EmptyResult() : Redirect("/checkout/completed");
    }

    [HttpGet("completed")]
    public IActionResult Completed() => View(_widgetPlugin);
}
