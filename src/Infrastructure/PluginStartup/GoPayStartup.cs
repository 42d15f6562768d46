using Nop.Core.Infrastructure;
using Nop.Web.Framework.Mvc.Routing;

using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Fendalia.Plugin.Payments.GoPay.Services.Implementations;

namespace Fendalia.Plugin.Payments.GoPay.Infrastructure.PluginStartup;

/// <summary>
/// Order 9998 sorts this startup after lower-ordered INopStartup implementations, so core
/// registrations already exist.
/// </summary>
public class GoPayStartup : INopStartup
{
    /// <summary>
    /// Order of this startup configuration implementation
    /// </summary>
    public int Order => 9998;
    public void Configure(IApplicationBuilder application)
    {
    }
    /// <summary>
    /// Add and configure any of the middleware
    /// </summary>
    /// <param name="services">Collection of service descriptors</param>
    /// <param name="configuration">Configuration of the application</param>
    public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
    {
        services.AddControllers();
        services.AddSingleton<IRouteProvider, RouteProvider>();
        // Scoped, one instance per request, registered as the concrete class that GoPayPlugin and
        // other consumers request.
        services.AddScoped<ProcessPaymentService>();
    }
}
