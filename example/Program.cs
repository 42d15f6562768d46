// The example host: does the nopCommerce shop's part for the GoPay plugin and nothing more. It registers
// the in-memory host services, runs the plugin's startups and route providers, and serves the host's
// plugin, menu and checkout actions.
using Fendalia.Plugin.Payments.GoPay;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Infrastructure;
using Nop.Services.Cms;
using Nop.Services.Configuration;
using Nop.Services.Events;
using Nop.Services.InMemory;
using Nop.Services.Localization;
using ILogger = Nop.Services.Logging.ILogger;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Services.Security;
using Nop.Web.Factories;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Menu;
using Nop.Web.Framework.Mvc.Routing;

// The content root is the build output folder, so content is looked up beside the built assembly
// whatever the working directory is.
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var services = builder.Services;
var pluginAssembly = typeof(GoPayPlugin).Assembly;
// Only concrete classes are kept, since every later use either instantiates them or registers them
// as implementations.
var pluginTypes = pluginAssembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract).ToList();
// Each startup is built with its parameterless constructor and sorted by Order ascending; this one
// list drives both ConfigureServices and Configure below, so both run in the same order.
var startups = pluginTypes.Where(typeof(INopStartup).IsAssignableFrom)
    .Select(t => (INopStartup)Activator.CreateInstance(t)).OrderBy(s => s.Order).ToList();

// One store object backs both IStoreContext and IWebHelper, so the store location the plugin gets
// is the configured Store:Url.
var storeContext = new InMemoryStoreContext(builder.Configuration["Store:Url"]);
services.AddSingleton<IStoreContext>(storeContext);
services.AddSingleton<IWebHelper>(storeContext);
services.AddSingleton<IWorkContext>(new InMemoryWorkContext(builder.Configuration["Customer:Email"]));
services.AddSingleton<ISettingService, InMemorySettingService>();
var localizationService = new InMemoryLocalizationService();
services.AddSingleton<ILocalizationService>(localizationService);
services.AddSingleton<ILanguageService>(localizationService);
// One instance serves both order interfaces, so an order stored by the checkout is the very object
// later marked paid or cancelled.
var orderService = new InMemoryOrderService();
services.AddSingleton<IOrderService>(orderService);
services.AddSingleton<IOrderProcessingService>(orderService);
services.AddSingleton<INotificationService, InMemoryNotificationService>();
services.AddSingleton<ILogger, InMemoryLogger>();
var injectedOnly = new InjectedOnlyServices();
services.AddSingleton<IPermissionService>(injectedOnly);
services.AddSingleton<IOrderTotalCalculationService>(injectedOnly);
services.AddSingleton<IShoppingCartService>(injectedOnly);
services.AddSingleton<IOrderModelFactory>(injectedOnly);
services.AddHttpContextAccessor();

// As the host does: settings are loaded per request for the current store, consumers and the plugin
// are created from the container.
foreach (var settingsType in pluginTypes.Where(typeof(ISettings).IsAssignableFrom))
    services.AddScoped(settingsType, provider => provider.GetRequiredService<ISettingService>()
        .LoadSettingAsync(settingsType, provider.GetRequiredService<IStoreContext>().GetCurrentStore().Id).Result);
// Every plugin class is registered, scoped, under each closed IConsumer<T> it implements; the
// /Admin/Menu endpoint below resolves them all as an IEnumerable.
foreach (var type in pluginTypes)
foreach (var consumer in type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IConsumer<>)))
    services.AddScoped(consumer, type);
// Single throws at startup unless the plugin assembly holds exactly one concrete BasePlugin
// subclass.
services.AddScoped(typeof(BasePlugin), pluginTypes.Single(typeof(BasePlugin).IsAssignableFrom));
// Both interfaces resolve to the request's one plugin instance; the cast throws if the plugin does
// not implement the interface.
services.AddScoped(provider => (IPaymentMethod)provider.GetRequiredService<BasePlugin>());
services.AddScoped(provider => (IWidgetPlugin)provider.GetRequiredService<BasePlugin>());

// AddApplicationPart lets MVC find the plugin assembly's controllers and view components.
services.AddControllersWithViews().AddApplicationPart(pluginAssembly).AddRazorRuntimeCompilation();
// Startups add their services after the host's, so where one registers the same interface again, a
// single-service resolve returns the startup's registration.
foreach (var startup in startups)
    startup.ConfigureServices(services, builder.Configuration);

var app = builder.Build();
foreach (var startup in startups)
    startup.Configure(app);

// Controllers that declare an area are reached by area, controller and action in the path;
// attribute-routed ones, such as CheckoutController, are reached by MapControllers.
app.MapControllerRoute("areas", "{area:exists}/{controller}/{action}/{id?}");
app.MapControllers();
foreach (var routeProvider in app.Services.GetServices<IRouteProvider>().OrderByDescending(p => p.Priority))
    routeProvider.RegisterRoutes(app);

// These endpoints take the scoped plugin from the container and call its lifecycle methods
// directly; Update binds both version strings from the query string.
app.MapPost("/Admin/Plugin/Install", async (BasePlugin plugin) =>
{
    await plugin.InstallAsync();
    return Results.Ok();
});
app.MapPost("/Admin/Plugin/Update", async (BasePlugin plugin, string currentVersion, string targetVersion) =>
{
    await plugin.UpdateAsync(currentVersion, targetVersion);
    return Results.Ok();
});
app.MapPost("/Admin/Plugin/Uninstall", async (BasePlugin plugin) =>
{
    await plugin.UninstallAsync();
    return Results.Ok();
});
// Builds a fresh root item on each request, lets every registered menu consumer add to it, and
// returns only its children as JSON.
app.MapGet("/Admin/Menu", async (IEnumerable<IConsumer<AdminMenuCreatedEvent>> consumers) =>
{
    var menuCreated = new AdminMenuCreatedEvent(new AdminMenuItem { SystemName = "Home", Title = "Administration", Url = "/Admin" });
    foreach (var consumer in consumers)
        await consumer.HandleEventAsync(menuCreated);

    return menuCreated.RootMenuItem.ChildNodes;
});

app.Run();
