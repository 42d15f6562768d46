// Stand-in for the nopCommerce host's service contracts (Nop.Services): only what the GoPay plugin
// and the example host call. Working in-memory bodies are in InMemory.cs.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Http;
using Nop.Core.Configuration;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Orders;

namespace Nop.Services.Plugins
{
    public abstract class BasePlugin
    {
        public virtual string GetConfigurationPageUrl() => null;

        public virtual Task InstallAsync() => Task.CompletedTask;

        public virtual Task UpdateAsync(string currentVersion, string targetVersion) => Task.CompletedTask;

        public virtual Task UninstallAsync() => Task.CompletedTask;
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin
    {
        Task<IList<string>> GetWidgetZonesAsync();

        Type GetWidgetViewComponent(string widgetZone);
    }
}

namespace Nop.Services.Payments
{
    public enum RecurringPaymentType
    {
        NotSupported = 0
    }

    public enum PaymentMethodType
    {
        Redirection = 15
    }

    /// <summary>
    /// Empty here; the host's request carries the order total, customer, store and more, so nothing
    /// a plugin sets on it or reads from it exists in this stub.
    /// </summary>
    public class ProcessPaymentRequest
    {
    }

    public class PostProcessPaymentRequest
    {
        public Order Order { get; set; }
    }

    public class CapturePaymentRequest
    {
    }

    public class RefundPaymentRequest
    {
    }

    public class VoidPaymentRequest
    {
    }

    public class CancelRecurringPaymentRequest
    {
    }

    /// <summary>Errors gathered by a payment operation; no error means success.</summary>
    public abstract class PaymentResult
    {
        public IList<string> Errors { get; } = new List<string>();

        public bool Success => !Errors.Any();

        public void AddError(string error) => Errors.Add(error);
    }

    public class ProcessPaymentResult : PaymentResult
    {
    }

    public class CapturePaymentResult : PaymentResult
    {
    }

    public class RefundPaymentResult : PaymentResult
    {
    }

    public class VoidPaymentResult : PaymentResult
    {
    }

    public class CancelRecurringPaymentResult : PaymentResult
    {
    }

    /// <summary>
    /// The host's interface also declares SupportCapture, SupportRefund, SupportPartiallyRefund,
    /// SupportVoid, RecurringPaymentType and PaymentMethodType; this one does not, so an
    /// implementing class is not held to them.
    /// </summary>
    public interface IPaymentMethod
    {
        bool SkipPaymentInfo { get; }

        Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest);

        Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest);

        Task<bool> HidePaymentMethodAsync(IList<ShoppingCartItem> cart);

        Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart);

        Task<CapturePaymentResult> CaptureAsync(CapturePaymentRequest capturePaymentRequest);

        Task<RefundPaymentResult> RefundAsync(RefundPaymentRequest refundPaymentRequest);

        Task<VoidPaymentResult> VoidAsync(VoidPaymentRequest voidPaymentRequest);

        Task<ProcessPaymentResult> ProcessRecurringPaymentAsync(ProcessPaymentRequest processPaymentRequest);

        Task<CancelRecurringPaymentResult> CancelRecurringPaymentAsync(CancelRecurringPaymentRequest cancelPaymentRequest);

        Task<bool> CanRePostProcessPaymentAsync(Order order);

        Task<IList<string>> ValidatePaymentFormAsync(IFormCollection form);

        Task<ProcessPaymentRequest> GetPaymentInfoAsync(IFormCollection form);

        Type GetPublicViewComponent();

        Task<string> GetPaymentMethodDescriptionAsync();
    }
}

namespace Nop.Services.Configuration
{
    /// <summary>Settings are kept per store id; store 0 holds the values shared by all stores.</summary>
    public interface ISettingService
    {
        Task<ISettings> LoadSettingAsync(Type type, int storeId = 0);

        Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new();

        Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new();

        Task DeleteSettingAsync<T>() where T : ISettings, new();

        Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0)
            where T : ISettings, new();

        Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector,
            bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new();

        Task ClearCacheAsync();
    }
}

namespace Nop.Services.Localization
{
    public interface ILocalizationService
    {
        Task<string> GetResourceAsync(string resourceKey);

        Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue) where TEnum : struct;

        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int languageId);

        Task DeleteLocaleResourcesAsync(string resourceNamePrefix);
    }

    public interface ILanguageService
    {
        Task<IList<Language>> GetAllLanguagesAsync();
    }
}

namespace Nop.Services.Orders
{
    public interface IOrderService
    {
        Task<Order> GetOrderByIdAsync(int orderId);

        Task InsertOrderAsync(Order order);

        /// <summary>Orders of a customer, newest first.</summary>
        Task<IList<Order>> SearchOrdersAsync(int customerId = 0);
    }

    public interface IOrderProcessingService
    {
        Task MarkOrderAsPaidAsync(Order order);

        bool CanCancelOrder(Order order);

        /// <summary>Cancels the order; the host also returns its stock, adds notes and raises the cancel events.</summary>
        Task CancelOrderAsync(Order order, bool notifyCustomer);
    }

    /// <summary>Injected into the plugin's service, not called.</summary>
    public interface IOrderTotalCalculationService
    {
    }

    /// <summary>Injected into the plugin's service, not called.</summary>
    public interface IShoppingCartService
    {
    }
}

namespace Nop.Services.Messages
{
    public interface INotificationService
    {
        void SuccessNotification(string message);
    }
}

namespace Nop.Services.Logging
{
    public interface ILogger
    {
        void Error(string message);
    }
}

namespace Nop.Services.Security
{
    /// <summary>Injected into the plugin's classes, not called.</summary>
    public interface IPermissionService
    {
    }
}

namespace Nop.Services.Events
{
    public interface IConsumer<T>
    {
        Task HandleEventAsync(T eventMessage);
    }
}
