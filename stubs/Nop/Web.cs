// Stand-in for the nopCommerce host's web framework (Nop.Web.Framework, Nop.Web): only the types the
// GoPay plugin and the example host use. The host's sign-in, layouts and factories are not rebuilt.
using System.ComponentModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Menu;
using Nop.Web.Framework.Models;

namespace Nop.Web.Framework
{
    public static class AreaNames
    {
        public const string ADMIN = "Admin";
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BasePluginController : Controller
    {
    }
}

namespace Nop.Web.Framework.Components
{
    public abstract class NopViewComponent : ViewComponent
    {
    }
}

namespace Nop.Web.Framework.Infrastructure
{
    public static class PublicWidgetZones
    {
        public static string CheckoutCompletedBottom => "checkout_completed_bottom";
    }
}

namespace Nop.Web.Framework.Models
{
    public record BaseNopModel
    {
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>Names a model property by a locale resource key; the display name is the key.</summary>
    public class NopResourceDisplayNameAttribute : DisplayNameAttribute
    {
        public NopResourceDisplayNameAttribute(string resourceKey) : base(resourceKey)
        {
        }
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>Marks admin-only controllers; the host's sign-in is not rebuilt, so it checks nothing.</summary>
    public class AuthorizeAdminAttribute : Attribute
    {
    }
}

namespace Nop.Web.Framework.Mvc.Routing
{
    public interface IRouteProvider
    {
        void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder);

        int Priority { get; }
    }

    public abstract class BaseRouteProvider
    {
    }
}

namespace Nop.Web.Framework.Menu
{
    public class AdminMenuItem
    {
        public string SystemName { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public string IconClass { get; set; }

        public IList<AdminMenuItem> ChildNodes { get; } = new List<AdminMenuItem>();
    }
}

namespace Nop.Web.Framework.Events
{
    /// <summary>Raised once the admin menu is built, so plugins can add their items.</summary>
    public class AdminMenuCreatedEvent
    {
        public AdminMenuCreatedEvent(AdminMenuItem rootMenuItem)
        {
            RootMenuItem = rootMenuItem;
        }

        public AdminMenuItem RootMenuItem { get; }
    }
}

namespace Nop.Web.Models.Order
{
    public record OrderDetailsModel : BaseNopModel
    {
        public string PaymentMethodStatus { get; set; }
    }
}

namespace Nop.Web.Factories
{
    /// <summary>Injected into the plugin's view component, not called.</summary>
    public interface IOrderModelFactory
    {
    }
}
