/*
 * Supplies the base menu consumer with the GoPay admin menu entry: the plugin system name, a
 * localized title, the GoPay controller's Configure action as its target, and an icon class.
 */
using Fendalia.Nop.MenuTemplate.Templates;
using Nop.Services.Localization;

namespace Fendalia.Plugin.Payments.GoPay.Events;

public class MenuItemEventConsumer: BaseFendaliaMenuConsumer
{

    #region Fields

    private readonly ILocalizationService _localizationService;
    
    #endregion
    
    public MenuItemEventConsumer(ILocalizationService localizationService)
    {
        _localizationService = localizationService;
    }

    protected override string PluginSystemName => GoPayDefaults.PluginSystemName;
    
    /// <summary>
    /// Blocks on the async resource lookup each time the title is read.
    /// </summary>
    protected override string PluginTitle => _localizationService.GetResourceAsync("Plugins.Payments.GoPay.Menu.Title").Result;
    
    protected override string ConfigureController => "GoPay";

    protected override string ConfigureAction => "Configure";
    
    protected override string IconClassName => "fas fa-mobile-alt";
    
}
