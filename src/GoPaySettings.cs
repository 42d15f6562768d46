/*
 * Holds the plugin's store-scoped settings, loaded through the setting service: gateway
 * credentials, GoID, test-mode flag and checkout display options.
 */
using Nop.Core.Configuration;

namespace Fendalia.Plugin.Payments.GoPay;

public class GoPaySettings : ISettings
{
    
    public string Identifier { get; set; }
    
    public string Secret { get; set; }

    public string GoID { get; set; }
    
    public bool IsTest { get; set; }
    
    public string MethodDescription { get; set; }
    
    public bool SkipInfo { get; set; }
    
    public string InfoText { get; set; }
    
}
