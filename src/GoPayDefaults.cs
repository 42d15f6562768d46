using System.Reflection;

namespace Fendalia.Plugin.Payments.GoPay;

/// <summary>
/// Holds fixed names and paths for the plugin; the system name comes from the assembly name, so
/// renaming the assembly changes it.
/// </summary>
public class GoPayDefaults
{
    /// <summary>
    /// Gets a system name of the plugin
    /// </summary>
    public static string PluginSystemName => Assembly.GetExecutingAssembly().GetName().Name;
    
    /// <summary>
    /// Gets a plugin path
    /// </summary>
    public static string PluginPath => "/Plugins/Fendalia.Plugin.Payments.GoPay/";
    
    /// <summary>
    /// Gets a service type of the task that processes payments
    /// </summary>
    public static string GoPayServiceType => "Fendalia.Plugin.Payments.GoPay.Services.GoPayTask";

    /// <summary>
    /// Gets a service name of the task that processes payments
    /// </summary>
    public static string GoPayServiceName => "GoPay scheduled task";
}
