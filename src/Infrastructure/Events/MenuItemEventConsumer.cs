/*
 * Overrides the abstract members of the base menu consumer with this plugin's values: its assembly
 * system name, a localized title, the GoPay controller and Configure action of the settings page,
 * and an icon CSS class.
 */
using Fendalia.Nop.MenuTemplate.Templates;
using Nop.Services.Localization;
using Fendalia.Plugin.Payments.GoPay.Infrastructure;

namespace Fendalia.Plugin.Payments.GoPay.Infrastructure.Events;
/// <summary>
/// Списки событий, обрабатываемые плагином
/// </summary>
public class MenuItemEventConsumer : BaseFendaliaMenuConsumer
{
    private readonly ILocalizationService _localizationService;

    /// <summary>
    /// Конструктор
    /// </summary>
    public MenuItemEventConsumer(ILocalizationService localizationService)
    {
        _localizationService = localizationService;
    }

    protected override string PluginSystemName => GoPayDefaults.PluginSystemName;

    /// <summary>
    /// The overridden member is a synchronous string, so the asynchronous resource lookup is
    /// blocked on with .Result, and the title is looked up again on every read.
    /// </summary>
    protected override string PluginTitle => _localizationService.GetResourceAsync("Plugins.Payments.GoPay.Menu.Title").Result;


    protected override string ConfigureController => "GoPay";

    protected override string ConfigureAction => "Configure";

    protected override string IconClassName => "fas fa-mobile-alt";
}
