/*
 * Carries the GoPay settings between the configuration view and the controller, with an
 * _OverrideForStore flag beside each setting that the controller fills on GET and uses on POST to
 * choose between saving a store value and removing it.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace Fendalia.Plugin.Payments.GoPay.Presentation.Models;

public record ConfigurationModel : BaseNopModel
{
    #region Properties

    /// <summary>
    /// Set by the GET action to the active store scope, where 0 is the shared configuration.
    /// </summary>
    public int ActiveStoreScopeConfiguration { get; set; }

    /// <summary>
    /// The label text comes from this locale resource key.
    /// </summary>
    [NopResourceDisplayName("Plugins.Payments.GoPay.Fields.Identifier")]
    public string Identifier { get; set; }

    /// <summary>
    /// True saves Identifier for the selected store, and false on save removes any store-specific
    /// value so the shared one applies.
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
