/*
 * Renders the public GoPay checkout view from a fixed plugin path with no model.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Components;

namespace Fendalia.Plugin.Payments.GoPay.Presentation.ViewComponents;

public class GoPayViewComponent : NopViewComponent
{
    public IViewComponentResult Invoke()
    {
        return View("~/Plugins/Fendalia.Plugin.Payments.GoPay/Presentation/Views/Public/GoPayCheckoutView.cshtml");
    }
}
