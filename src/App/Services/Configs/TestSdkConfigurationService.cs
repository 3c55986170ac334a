/*
 * Plugs TestSdkConfig into BaseConfigurationService with its own base and regular XML file names.
 * Its default config turns DarkMode on, whereas a bare TestSdkConfig would leave the flag false.
 */
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services.Configs
{
    public sealed class TestSdkConfigurationService : BaseConfigurationService<TestSdkConfig>
    {
        public TestSdkConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger) : base(integrationService, appCache, logger)
        {
        }

        protected override string BaseConfigFileName => "base.iiko_sdk_v8_config.xml";
        protected override string ConfigFileName => "iiko_sdk_v8_config.xml";

        protected override TestSdkConfig GetDefaultConfig()
        {
            return new TestSdkConfig
            {
                DarkMode = true
            };
        }
    }
}
