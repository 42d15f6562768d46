// Stand-in for the nopCommerce host's services: small in-memory versions of what the GoPay plugin calls,
// registered by the example host in place of the host's database-backed services.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Core.Domain.Stores;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Security;
using Nop.Web.Factories;

namespace Nop.Services.InMemory;

/// <summary>Keeps each setting as text under "{class}.{property}" per store; a store falls back to store 0.</summary>
public class InMemorySettingService : ISettingService
{
    private readonly ConcurrentDictionary<(string Key, int StoreId), string> _values = new();

    private static string GetKey<T, TPropType>(Expression<Func<T, TPropType>> keySelector) =>
        typeof(T).Name + "." + ((MemberExpression)keySelector.Body).Member.Name;

    private void SetValue(string key, int storeId, object value) =>
        _values[(key, storeId)] = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";

    public Task<ISettings> LoadSettingAsync(Type type, int storeId = 0)
    {
        var settings = (ISettings)Activator.CreateInstance(type);
        foreach (var property in type.GetProperties().Where(p => p.CanWrite))
        {
            var key = type.Name + "." + property.Name;
            // Unlike the host, which skips a stored value its type converter cannot read, this
            // stub converts every value it finds and so throws on one it cannot parse.
            if (_values.TryGetValue((key, storeId), out var value) || _values.TryGetValue((key, 0), out value))
                property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
        }

        return Task.FromResult(settings);
    }

    public async Task<T> LoadSettingAsync<T>(int storeId = 0) where T : ISettings, new() =>
        (T)await LoadSettingAsync(typeof(T), storeId);

    public Task SaveSettingAsync<T>(T settings, int storeId = 0) where T : ISettings, new()
    {
        // All public properties are written, read-only ones included; the host's service saves
        // only properties that can be both read and written.
        foreach (var property in typeof(T).GetProperties())
            SetValue(typeof(T).Name + "." + property.Name, storeId, property.GetValue(settings));

        return Task.CompletedTask;
    }

    public Task DeleteSettingAsync<T>() where T : ISettings, new()
    {
        foreach (var key in _values.Keys.Where(k => k.Key.StartsWith(typeof(T).Name + ".")))
            _values.TryRemove(key, out _);

        return Task.CompletedTask;
    }

    public Task<bool> SettingExistsAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector, int storeId = 0)
        where T : ISettings, new() =>
        Task.FromResult(_values.ContainsKey((GetKey(keySelector), storeId)));

    public Task SaveSettingOverridablePerStoreAsync<T, TPropType>(T settings, Expression<Func<T, TPropType>> keySelector,
        bool overrideForStore, int storeId = 0, bool clearCache = true) where T : ISettings, new()
    {
        if (overrideForStore || storeId == 0)
            SetValue(GetKey(keySelector), storeId, keySelector.Compile()(settings));
        else
            _values.TryRemove((GetKey(keySelector), storeId), out _);

        return Task.CompletedTask;
    }

    /// <summary>The values are read straight from memory, so there is no cache to clear.</summary>
    public Task ClearCacheAsync() => Task.CompletedTask;
}

/// <summary>Locale resources of one language, en-US.</summary>
public class InMemoryLocalizationService : ILocalizationService, ILanguageService
{
    private readonly Language _language = new() { Id = 1 };
    private readonly ConcurrentDictionary<(int LanguageId, string Name), string> _resources = new();

    public Task<string> GetResourceAsync(string resourceKey) =>
        Task.FromResult(_resources.TryGetValue((_language.Id, resourceKey), out var value) ? value : resourceKey);

    /// <summary>
    /// Returns the enum member's name as it stands; the host first looks the value up among its
    /// locale resources.
    /// </summary>
    public Task<string> GetLocalizedEnumAsync<TEnum>(TEnum enumValue) where TEnum : struct =>
        Task.FromResult(enumValue.ToString());

    public Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int languageId)
    {
        foreach (var (name, value) in resources)
            _resources[(languageId, name)] = value;

        return Task.CompletedTask;
    }

    public Task DeleteLocaleResourcesAsync(string resourceNamePrefix)
    {
        foreach (var key in _resources.Keys.Where(k => k.Name.StartsWith(resourceNamePrefix)))
            _resources.TryRemove(key, out _);

        return Task.CompletedTask;
    }

    public Task<IList<Language>> GetAllLanguagesAsync() => Task.FromResult<IList<Language>>(new List<Language> { _language });
}

/// <summary>One store at the given address; the store location is that address.</summary>
public class InMemoryStoreContext : IStoreContext, IWebHelper
{
    private readonly Store _store;

    public InMemoryStoreContext(string storeUrl)
    {
        _store = new Store { Id = 1, Url = storeUrl };
    }

    /// <summary>The store whose settings the admin edits; 0 means all stores.</summary>
    public int ActiveStoreScopeConfiguration { get; set; }

    public Store GetCurrentStore() => _store;

    public Task<int> GetActiveStoreScopeConfigurationAsync() => Task.FromResult(ActiveStoreScopeConfiguration);

    public string GetStoreLocation() => _store.Url;
}

/// <summary>One customer, paying in CZK.</summary>
public class InMemoryWorkContext : IWorkContext
{
    private readonly Customer _customer;

    public InMemoryWorkContext(string customerEmail)
    {
        _customer = new Customer { Id = 1, Email = customerEmail };
    }

    public Task<Customer> GetCurrentCustomerAsync() => Task.FromResult(_customer);
}

public class InMemoryOrderService : IOrderService, IOrderProcessingService
{
    private readonly ConcurrentDictionary<int, Order> _orders = new();
    private int _lastId;

    public Task<Order> GetOrderByIdAsync(int orderId) => Task.FromResult(_orders.GetValueOrDefault(orderId));

    public Task InsertOrderAsync(Order order)
    {
        order.Id = Interlocked.Increment(ref _lastId);
        _orders[order.Id] = order;
        return Task.CompletedTask;
    }

    public Task<IList<Order>> SearchOrdersAsync(int customerId = 0) =>
        Task.FromResult<IList<Order>>(_orders.Values
            .Where(o => customerId == 0 || o.CustomerId == customerId)
            .OrderByDescending(o => o.Id).ToList());

    public Task MarkOrderAsPaidAsync(Order order)
    {
        order.PaymentStatus = PaymentStatus.Paid;
        return Task.CompletedTask;
    }

    public bool CanCancelOrder(Order order) => order.OrderStatusId != (int)OrderStatus.Cancelled;

    /// <summary>Sets the order status alone: this host keeps no stock, notes or events.</summary>
    public Task CancelOrderAsync(Order order, bool notifyCustomer)
    {
        if (!CanCancelOrder(order))
            throw new InvalidOperationException("Cannot do cancel for order.");

        order.OrderStatusId = (int)OrderStatus.Cancelled;
        return Task.CompletedTask;
    }
}

public class InMemoryNotificationService : INotificationService
{
    public ConcurrentQueue<string> Messages { get; } = new();

    public void SuccessNotification(string message) => Messages.Enqueue(message);
}

public class InMemoryLogger : ILogger
{
    public ConcurrentQueue<string> Errors { get; } = new();

    public void Error(string message)
    {
        Errors.Enqueue(message);
        Console.Error.WriteLine(message);
    }
}

/// <summary>The host services that the plugin takes but never calls.</summary>
public class InjectedOnlyServices : IPermissionService, IOrderTotalCalculationService, IShoppingCartService, IOrderModelFactory
{
}
