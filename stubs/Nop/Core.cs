// Stand-in for the nopCommerce host's core types (Nop.Core): only what the GoPay plugin uses.
// The host is not served by any registry; its real types are not rebuilt here.
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Stores;

namespace Nop.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public interface IWebHelper
    {
        string GetStoreLocation();
    }

    public interface IStoreContext
    {
        Store GetCurrentStore();

        Task<int> GetActiveStoreScopeConfigurationAsync();
    }

    public interface IWorkContext
    {
        Task<Customer> GetCurrentCustomerAsync();
    }
}

namespace Nop.Core.Configuration
{
    /// <summary>Marks a settings class that the host loads and saves through ISettingService.</summary>
    public interface ISettings
    {
    }
}

namespace Nop.Core.Infrastructure
{
    public interface INopStartup
    {
        void ConfigureServices(IServiceCollection services, IConfiguration configuration);

        void Configure(IApplicationBuilder application);

        int Order { get; }
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
        public string Email { get; set; }
    }
}

namespace Nop.Core.Domain.Localization
{
    public class Language : BaseEntity
    {
    }
}

namespace Nop.Core.Domain.Stores
{
    public class Store : BaseEntity
    {
        public string Url { get; set; }
    }
}

namespace Nop.Core.Domain.Orders
{
    public class Order : BaseEntity
    {
        public int CustomerId { get; set; }

        public int OrderStatusId { get; set; }

        public int PaymentStatusId { get; set; }

        public decimal OrderTotal { get; set; }

        public PaymentStatus PaymentStatus
        {
            get => (PaymentStatus)PaymentStatusId;
            set => PaymentStatusId = (int)value;
        }
    }

    public class ShoppingCartItem
    {
    }

    /// <summary>
    /// Only two statuses are defined here; nopCommerce also has Processing (20) and Complete (30).
    /// </summary>
    public enum OrderStatus
    {
        Pending = 10,
        Cancelled = 40
    }
}

namespace Nop.Core.Domain.Payments
{
    /// <summary>
    /// Only two statuses are defined here; nopCommerce also has Authorized, PartiallyRefunded,
    /// Refunded and Voided.
    /// </summary>
    public enum PaymentStatus
    {
        Pending = 10,
        Paid = 30
    }
}
