/*
 * Plugs KeyboardConfig into the shared BaseConfigurationService by naming its two XML files, a
 * base file and a regular one. It supplies an empty KeyboardConfig as the default, so every string
 * in the default starts out null.
 */
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services.Configs
{
    public sealed class KeyboardConfigurationService : BaseConfigurationService<KeyboardConfig>
    {
        public KeyboardConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger) : base(integrationService, appCache, logger)
        {
        }

        protected override string BaseConfigFileName => "base.keyboard_config.xml";
        protected override string ConfigFileName => "keyboard_config.xml";

        protected override KeyboardConfig GetDefaultConfig()
        {
            return new KeyboardConfig();
        }
    }
}
