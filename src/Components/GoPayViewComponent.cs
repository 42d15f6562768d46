/*
 * Renders the plugin's GoPay checkout view at a fixed app-relative path, passing no model to it.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Web.Framework.Components;

namespace Fendalia.Plugin.Payments.GoPay.Components
{
    public class GoPayViewComponent : NopViewComponent
    {
        public IViewComponentResult Invoke()
        {
            return View("~/Plugins/Fendalia.Plugin.Payments.GoPay/Views/GoPayCheckoutView.cshtml");
        }
    }
}
