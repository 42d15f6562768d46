using Fendalia.Plugin.Payments.GoPay.Controllers;
using Fendalia.Plugin.Payments.GoPay.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;
using Nop.Web.Framework.Mvc.Routing;

namespace Fendalia.Plugin.Payments.GoPay.Infrastructure;

/// <summary>
/// The high order value makes this startup run after most other configurations.
/// </summary>
public class GoPayStartup : INopStartup
{
    /// <summary>
    /// Gets order of this startup configuration implementation
    /// </summary>
    public int Order => 9998;

    /// <summary>
    /// Add and configure any of the middleware
    /// </summary>
    /// <param name="application">Builder for configuring an application's request pipeline</param>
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
          
            // Controllers are registered so the plugin's admin controller can be reached.
            services.AddControllers();
           
            
            // register custom route provider
            services.AddSingleton<IRouteProvider, RouteProvider>();
            
            // Scoped so each request gets its own instance with the current HTTP and work context.
            services.AddScoped<ProcessPaymentService>();
            // ProcessPaymentService takes the admin controller from the container.
            services.AddScoped<GoPayController>();
            
        }
}
