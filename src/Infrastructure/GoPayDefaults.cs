using System.Reflection;

namespace Fendalia.Plugin.Payments.GoPay.Infrastructure;

/// <summary>
/// PluginSystemName is the executing assembly's name, so renaming the assembly changes the system
/// name the menu consumer registers.
/// </summary>
public class GoPayDefaults
{
    /// <summary>
    /// Gets a plugin system name
    /// </summary>
    public static string PluginSystemName => Assembly.GetExecutingAssembly().GetName().Name;

    /// <summary>
    /// Gets the path to the main directory with plugin files on the site
    /// </summary>
    public static string PluginPath => "/Plugins/Fendalia.Plugin.Payments.GoPay/";

    /// <summary>
    /// Gets a type of the service
    /// </summary>
    public static string GoPayServiceType => "Fendalia.Plugin.Payments.GoPay.Services.GoPayTask";

    /// <summary>
    /// Gets a name of the service
    /// </summary>
    public static string GoPayServiceName => "GoPay scheduled task";
}
