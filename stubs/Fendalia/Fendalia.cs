// Stand-in for the maker's two helper libraries (Fendalia.Nop.Utils, Fendalia.Nop.MenuTemplate), which
// are not served: written from the GoPay plugin's calls alone.
using System.Text.Json;
using Nop.Services.Events;
using Nop.Services.Localization;
using Nop.Web.Framework;
using Nop.Web.Framework.Events;
using Nop.Web.Framework.Menu;

namespace Fendalia.Nop.Utils
{
    public static class LocalizationHelper
    {
        /// <summary>
        /// Adds or updates, for each language, the resources of the data file "Localization.json"
        /// (resource name to text) embedded in the plugin assembly of <typeparamref name="T"/>.
        /// </summary>
        public static async Task AddOrUpdateLocalizationAsync<T>(ILocalizationService localizationService, ILanguageService languageService)
        {
            await using var stream = typeof(T).Assembly.GetManifestResourceStream("Localization.json");
            var resources = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(stream);

            foreach (var language in await languageService.GetAllLanguagesAsync())
                await localizationService.AddOrUpdateLocaleResourceAsync(resources, language.Id);
        }
    }
}

namespace Fendalia.Nop.MenuTemplate.Templates
{
    /// <summary>Adds a plugin's item, linking to its configuration action, to the admin menu.</summary>
    public abstract class BaseFendaliaMenuConsumer : IConsumer<AdminMenuCreatedEvent>
    {
        protected abstract string PluginSystemName { get; }

        protected abstract string PluginTitle { get; }

        protected abstract string ConfigureController { get; }

        protected abstract string ConfigureAction { get; }

        protected abstract string IconClassName { get; }

        public Task HandleEventAsync(AdminMenuCreatedEvent eventMessage)
        {
            eventMessage.RootMenuItem.ChildNodes.Add(new AdminMenuItem
            {
                SystemName = PluginSystemName,
                Title = PluginTitle,
                Url = $"/{AreaNames.ADMIN}/{ConfigureController}/{ConfigureAction}",
                IconClass = IconClassName
            });

            return Task.CompletedTask;
        }
    }
}
