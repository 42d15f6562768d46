/*
 * Carries the GoPay settings between the admin configuration form and the controller. Each field
 * gets its label from a resource key under Plugins.Payments.GoPay.Fields. Each field also has a
 * matching _OverrideForStore flag, following nopCommerce's multi-store settings pattern, where the
 * flag marks a value saved for one store rather than for all stores.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace Fendalia.Plugin.Payments.GoPay.Models;

/// <summary>
/// Represents plugin configuration model
/// </summary>
public record ConfigurationModel : BaseNopModel
    {
        #region Properties
        
        /// <summary>
        /// Holds the store scope that the override flags below refer to.
        /// </summary>
        public int ActiveStoreScopeConfiguration { get; set; }
        
        [NopResourceDisplayName("Plugins.Payments.GoPay.Fields.Identifier")]
        public string Identifier { get; set; }
        /// <summary>
        /// Each _OverrideForStore flag belongs to the field directly above it and is matched to it
        /// by name.
        /// </summary>
        public bool Identifier_OverrideForStore { get; set; }
        
        [NopResourceDisplayName("Plugins.Payments.GoPay.Fields.Secret")]
        public string Secret { get; set; }
        public bool Secret_OverrideForStore { get; set; }
        
        [NopResourceDisplayName("Plugins.Payments.GoPay.Fields.GoID")]
        public string GoID { get; set; }
        public bool GoID_OverrideForStore { get; set; }
        
        [NopResourceDisplayName("Plugins.Payments.GoPay.Fields.IsTest")]
        public bool IsTest { get; set; }
        public bool IsTest_OverrideForStore { get; set; }
        
        [NopResourceDisplayName("Plugins.Payments.GoPay.Fields.MethodDescription")]
        public string MethodDescription { get; set; }
        public bool MethodDescription_OverrideForStore { get; set; }
        
        [NopResourceDisplayName("Plugins.Payments.GoPay.Fields.SkipInfo")]
        public bool SkipInfo { get; set; }
        public bool SkipInfo_OverrideForStore { get; set; }
        
        [NopResourceDisplayName("Plugins.Payments.GoPay.Fields.InfoText")]
        public bool InfoText { get; set; }
        public bool InfoText_OverrideForStore { get; set; }

        #endregion
        
    }
