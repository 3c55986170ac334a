/*
 * Feeds the SDK's ResourceService its theme choice by reading DarkMode from the stored
 * TestSdkConfig through the injected configuration service.
 */
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    public class ExampleResourceService : ResourceService
    {
        private readonly BaseConfigurationService<Models.TestSdkConfig> _config;

        public ExampleResourceService(BaseConfigurationService<Models.TestSdkConfig> config)
        {
            _config = config;
            Load();
        }

        protected override bool IsDarkTheme => _config.Get().DarkMode;
    }
}
