/*
 * Holds the GoPay client credentials, the test-mode flag and the checkout text. Install saves the
 * defaults, and HandlerController loads them for the current store.
 */
using Nop.Core.Configuration;

namespace Fendalia.Plugin.Payments.GoPay.Infrastructure.Settings
{
    public class GoPaySettings :
        ISettings
    {
        public string Identifier { get; set; }
        public string Secret { get; set; }
        public string GoID { get; set; }
        public bool IsTest { get; set; }
        public string MethodDescription { get; set; }
        public bool SkipInfo { get; set; }
        public string InfoText { get; set; }
    }
}
